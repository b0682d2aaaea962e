using Core.Utilities;
using UnityEngine;

namespace TowerDefense.Towers.Placement
{
    /// <summary>
    /// A grid that towers are placed on: cells in columns x (one a lane) and rows y, each free,
    /// taken or destroyed.
    /// </summary>
    public interface IPlacementArea
    {
        Transform transform { get; }

        /// <summary>
        /// The cell under a world point for a tower of the given size.
        /// </summary>
        IntVector2 WorldToGrid(Vector3 worldPosition, IntVector2 sizeOffset);

        /// <summary>
        /// The world point where a tower of the given size stands on a cell.
        /// </summary>
        Vector3 GridToWorld(IntVector2 gridPosition, IntVector2 sizeOffset);

        TowerFitStatus Fits(IntVector2 gridPos, IntVector2 size);

        void Occupy(IntVector2 gridPos, IntVector2 size);

        /// <summary>
        /// Frees the cells again (a tower sold or moved away).
        /// </summary>
        void Clear(IntVector2 gridPos, IntVector2 size);

        /// <summary>
        /// A free cell for a new tower; (-1, -1) when every cell is taken.
        /// </summary>
        IntVector2 getFreePos(int xdim, int ydim);

        /// <summary>
        /// A free, usable cell in the attack rows.
        /// </summary>
        bool isFreeAtackPos(int x, int y);

        /// <summary>
        /// A usable cell in the wait-buy rows, where bought gems wait.
        /// </summary>
        bool isWaitBuyGrid(int x, int y);

        void SetDestroyedGrid(int x, int y);
    }
}
