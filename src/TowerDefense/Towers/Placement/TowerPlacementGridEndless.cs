using Core.Utilities;
using TowerDefense.UI.HUD;
using UnityEngine;

namespace TowerDefense.Towers.Placement
{
    /// <summary>
    /// The endless mode's tower grid: one column a lane, the rows below AttackRowStart are the
    /// wait-buy rows where bought gems wait, the rows from it up are the attack rows. Cell (0, 0)
    /// starts at this object's position; columns run along its x axis, rows along its z axis
    /// (towards the lanes' starts); the object's collider (on the placement layer) covers them all.
    /// Each cell gets a copy of placementTile, which shows its state and the drag previews.
    /// </summary>
    public class TowerPlacementGridEndless : MonoBehaviour, IPlacementArea
    {
        /// <summary>
        /// The first attack row; EndlessGameUI puts a tower placed from this row up in attack mode.
        /// </summary>
        public const int AttackRowStart = 2;

        /// <summary>
        /// The price of opening a cell; set back to 200 when a run ends.
        /// </summary>
        public static int GRID_OPENCASH = 200;

        public PlacementTile placementTile;

        /// <summary>
        /// Columns (lanes) and rows.
        /// </summary>
        public IntVector2 dimensions = new IntVector2(5, 4);

        /// <summary>
        /// The side of a cell in world units.
        /// </summary>
        public float gridSize = 1f;

        private bool[,] m_Occupied;
        private bool[,] m_Destroyed;
        private PlacementTile[,] m_Tiles;

        protected virtual void Awake()
        {
            m_Occupied = new bool[dimensions.x, dimensions.y];
            m_Destroyed = new bool[dimensions.x, dimensions.y];
            m_Tiles = new PlacementTile[dimensions.x, dimensions.y];

            if (placementTile == null)
            {
                return;
            }
            IntVector2 one = new IntVector2(1, 1);
            for (int x = 0; x < dimensions.x; x++)
            {
                for (int y = 0; y < dimensions.y; y++)
                {
                    PlacementTile tile = Instantiate(placementTile, transform);
                    tile.transform.position = GridToWorld(new IntVector2(x, y), one);
                    tile.transform.localRotation = Quaternion.identity;
                    m_Tiles[x, y] = tile;
                }
            }
        }

        protected virtual void Start()
        {
            RefreshTiles();
        }

        public IntVector2 WorldToGrid(Vector3 worldPosition, IntVector2 sizeOffset)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (worldPosition - transform.position);
            // A tower bigger than a cell is centred on the point, so its first cell lies half its
            // extra size back.
            int x = Mathf.FloorToInt(local.x / gridSize - (sizeOffset.x - 1) * 0.5f);
            int y = Mathf.FloorToInt(local.z / gridSize - (sizeOffset.y - 1) * 0.5f);
            x = Mathf.Clamp(x, 0, Mathf.Max(0, dimensions.x - sizeOffset.x));
            y = Mathf.Clamp(y, 0, Mathf.Max(0, dimensions.y - sizeOffset.y));
            return new IntVector2(x, y);
        }

        public Vector3 GridToWorld(IntVector2 gridPosition, IntVector2 sizeOffset)
        {
            Vector3 local = new Vector3((gridPosition.x + sizeOffset.x * 0.5f) * gridSize, 0f,
                (gridPosition.y + sizeOffset.y * 0.5f) * gridSize);
            return transform.position + transform.rotation * local;
        }

        public TowerFitStatus Fits(IntVector2 gridPos, IntVector2 size)
        {
            if (gridPos.x < 0 || gridPos.y < 0 || gridPos.x + size.x > dimensions.x || gridPos.y + size.y > dimensions.y)
            {
                return TowerFitStatus.OutOfBounds;
            }
            for (int x = gridPos.x; x < gridPos.x + size.x; x++)
            {
                for (int y = gridPos.y; y < gridPos.y + size.y; y++)
                {
                    if (m_Occupied[x, y] || m_Destroyed[x, y])
                    {
                        return TowerFitStatus.Overlaps;
                    }
                }
            }
            return TowerFitStatus.Fits;
        }

        public void Occupy(IntVector2 gridPos, IntVector2 size)
        {
            SetOccupied(gridPos, size, true);
        }

        public void Clear(IntVector2 gridPos, IntVector2 size)
        {
            SetOccupied(gridPos, size, false);
        }

        /// <summary>
        /// The first free cell of the wait-buy rows, column by column along each row; when they are
        /// full, the first free cell of the attack rows.
        /// </summary>
        public IntVector2 getFreePos(int xdim, int ydim)
        {
            IntVector2 size = new IntVector2(xdim, ydim);
            for (int y = 0; y < dimensions.y; y++)
            {
                for (int x = 0; x < dimensions.x; x++)
                {
                    IntVector2 pos = new IntVector2(x, y);
                    if (Fits(pos, size) == TowerFitStatus.Fits)
                    {
                        return pos;
                    }
                }
            }
            return new IntVector2(-1, -1);
        }

        public bool isFreeAtackPos(int x, int y)
        {
            return InGrid(x, y) && y >= AttackRowStart && !m_Occupied[x, y] && !m_Destroyed[x, y];
        }

        public bool isWaitBuyGrid(int x, int y)
        {
            return InGrid(x, y) && y < AttackRowStart && !m_Destroyed[x, y];
        }

        public void SetDestroyedGrid(int x, int y)
        {
            if (!InGrid(x, y))
            {
                return;
            }
            m_Destroyed[x, y] = true;
            RefreshTile(x, y);
        }

        /// <summary>
        /// The run starts: every cell shows what it is (wait-buy, empty, filled or destroyed).
        /// </summary>
        public void startCoinGenMode()
        {
            RefreshTiles();
        }

        /// <summary>
        /// The drag preview on cell (x, y): with show, the can-place highlight and the shadow of the
        /// named gem tower; without, the blocked look. Every other cell's preview goes off.
        /// </summary>
        public void CheckCanPlaceUpdate(int x, int y, bool show, string towerName)
        {
            for (int i = 0; i < dimensions.x; i++)
            {
                for (int j = 0; j < dimensions.y; j++)
                {
                    PlacementTile tile = m_Tiles[i, j];
                    if (tile == null)
                    {
                        continue;
                    }
                    if (i != x || j != y)
                    {
                        tile.SetRender(false, "");
                        continue;
                    }
                    Material previewMat = show ? tile.canPlaceMat : tile.selectMat;
                    if (previewMat != null)
                    {
                        tile.canPlaceRenderer.sharedMaterial = previewMat;
                    }
                    tile.SetRender(true, show ? towerName : "");
                    if (!show && tile.towerVSRenderer.enabled)
                    {
                        tile.towerVSRenderer.enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Turns every cell's drag preview off.
        /// </summary>
        public void CloseCanPlace()
        {
            for (int i = 0; i < dimensions.x; i++)
            {
                for (int j = 0; j < dimensions.y; j++)
                {
                    if (m_Tiles[i, j] != null)
                    {
                        m_Tiles[i, j].SetRender(false, "");
                    }
                }
            }
        }

        /// <summary>
        /// The drag is over: no preview stays on any cell.
        /// </summary>
        public void CloseCanPlaceRenderer()
        {
            CloseCanPlace();
        }

        private bool InGrid(int x, int y)
        {
            return x >= 0 && y >= 0 && x < dimensions.x && y < dimensions.y;
        }

        private void SetOccupied(IntVector2 gridPos, IntVector2 size, bool occupied)
        {
            for (int x = gridPos.x; x < gridPos.x + size.x; x++)
            {
                for (int y = gridPos.y; y < gridPos.y + size.y; y++)
                {
                    if (InGrid(x, y))
                    {
                        m_Occupied[x, y] = occupied;
                        RefreshTile(x, y);
                    }
                }
            }
        }

        private void RefreshTiles()
        {
            for (int x = 0; x < dimensions.x; x++)
            {
                for (int y = 0; y < dimensions.y; y++)
                {
                    RefreshTile(x, y);
                }
            }
        }

        private void RefreshTile(int x, int y)
        {
            PlacementTile tile = m_Tiles[x, y];
            if (tile == null)
            {
                return;
            }
            if (m_Destroyed[x, y])
            {
                tile.SetTileType(PlacementGridType.EGridDestroyed);
            }
            else if (m_Occupied[x, y])
            {
                tile.SetState(PlacementTileState.Filled);
            }
            else if (y < AttackRowStart)
            {
                tile.SetTileType(PlacementGridType.EGridWaitBuy);
            }
            else
            {
                tile.SetState(PlacementTileState.Empty);
            }
        }
    }
}
