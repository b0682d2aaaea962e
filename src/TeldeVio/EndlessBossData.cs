namespace TeldeVio
{
    /// <summary>
    /// The endless_boss rows by id, kept in JsonDataCenter by the loader.
    /// </summary>
    public static class EndlessBossData
    {
        /// <summary>
        /// Null when there is no such boss.
        /// </summary>
        public static endless_boss GetDataById(int id)
        {
            return JsonDataCenter.GetById<endless_boss>(id);
        }
    }
}
