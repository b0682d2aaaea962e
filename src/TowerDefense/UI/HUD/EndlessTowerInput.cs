using Core.Input;
using TeldeVio;
using UnityEngine;

namespace TowerDefense.UI.HUD
{
    /// <summary>
    /// Turns the player's left mouse button (or finger) into tower drags on EndlessGameUI: a press
    /// on a tower picks it up, moving the pointer moves its ghost and lights the cells, letting go
    /// drops it (merge, move, swap, skill or back to its place). In the tutorial a drag is only
    /// possible while GameConfig.CanDragTower allows it.
    /// </summary>
    public class EndlessTowerInput : MonoBehaviour
    {
        private MouseButtonInfo m_Pointer;
        private bool m_Dragging;

        private void Update()
        {
            if (!EndlessGameUI.instanceExists)
            {
                return;
            }
            EndlessGameUI gameUI = EndlessGameUI.instance;
            Vector2 position = UnityEngine.Input.mousePosition;

            if (UnityEngine.Input.GetMouseButtonDown(0))
            {
                m_Pointer = new MouseButtonInfo
                {
                    mouseButtonId = 0,
                    currentPosition = position,
                    previousPosition = position,
                    delta = Vector2.zero
                };
                m_Dragging = false;
                if (GameConfig.IsNewbie && !GameConfig.CanDragTower)
                {
                    return;
                }
                gameUI.TrySelectTower(m_Pointer);
                m_Dragging = gameUI.state == EndlessGameUI.State.BuildingWithDrag;
                if (m_Dragging)
                {
                    gameUI.CheckAllCanPlace();
                }
            }

            if (!m_Dragging)
            {
                return;
            }
            // The drag may have been ended elsewhere (game over).
            if (!gameUI.isBuilding)
            {
                m_Dragging = false;
                return;
            }

            m_Pointer.previousPosition = m_Pointer.currentPosition;
            m_Pointer.currentPosition = position;
            m_Pointer.delta = position - m_Pointer.previousPosition;
            gameUI.TryMoveGhost(m_Pointer, false);

            if (UnityEngine.Input.GetMouseButton(0) && !UnityEngine.Input.GetMouseButtonUp(0))
            {
                gameUI.CheckTowerPlace(m_Pointer);
                return;
            }
            m_Dragging = false;
            gameUI.CloseCanPlaceRenderer();
            gameUI.onEndTowerDrag(m_Pointer);
        }
    }
}
