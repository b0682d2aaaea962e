using Core.Utilities;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace TowerDefense.UI.HUD
{
    /// <summary>
    /// A floating damage number on the screen canvas: it shows its text at a screen point, rises
    /// and goes back to its pool.
    /// </summary>
    public class TextMoveDoTween : MonoBehaviour
    {
        public TextMeshProUGUI text;

        /// <summary>
        /// Screen pixels the number rises; a crit rises half as far again.
        /// </summary>
        public float moveHeight = 60f;

        public float moveTime = 0.8f;

        private Sequence m_Sequence;

        /// <summary>
        /// Shows text at screen point (x, y), then rises over moveTime and is pooled.
        /// </summary>
        public void moveBloodText(float x, float y, string text, bool crit)
        {
            if (this.text != null)
            {
                this.text.text = text;
            }
            // A number taken back from the pool may still be rising from its last use.
            if (m_Sequence != null)
            {
                m_Sequence.Kill();
            }
            Vector3 start = new Vector3(x, y, 0f);
            transform.position = start;
            float height = crit ? moveHeight * 1.5f : moveHeight;
            m_Sequence = DOTween.Sequence();
            m_Sequence.Append(transform.DOMove(start + Vector3.up * height, moveTime));
            m_Sequence.AppendCallback(() =>
            {
                m_Sequence = null;
                Poolable.TryPool(gameObject);
            });
        }
    }
}
