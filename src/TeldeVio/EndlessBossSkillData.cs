namespace TeldeVio
{
    /// <summary>
    /// The boss_skill rows by id, kept in JsonDataCenter by the loader.
    /// </summary>
    public static class EndlessBossSkillData
    {
        /// <summary>
        /// Null when there is no such skill.
        /// </summary>
        public static boss_skill GetDataById(int id)
        {
            return JsonDataCenter.GetById<boss_skill>(id);
        }
    }
}
