namespace TowerDefense.Towers
{
    /// <summary>
    /// An in-scene upgrade of every tower of one name to a new level.
    /// </summary>
    public struct TowerLevelUp
    {
        public string towerName;
        public int newLvl;
    }
}
