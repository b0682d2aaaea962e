using System.Collections.Generic;

namespace TowerDefense.Towers.Data
{
    /// <summary>
    /// The tower prefabs a level may build, in order: the gem towers first, then the feature towers.
    /// </summary>
    public class TowerLibrary : List<Tower>
    {
    }
}
