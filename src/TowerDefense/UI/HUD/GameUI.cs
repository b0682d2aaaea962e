using Core.Utilities;
using UnityEngine;

namespace TowerDefense.UI.HUD
{
    /// <summary>
    /// The versus mode's HUD, here only its floating damage numbers. Endless mode uses
    /// EndlessGameUI; the damage code asks for this one first.
    /// </summary>
    public class GameUI : Singleton<GameUI>
    {
        public TextMoveDoTween bloodText;
        public TextMoveDoTween bloodCrit;
        public TextMoveDoTween bloodPoison;

        protected Camera m_Camera;

        protected override void Awake()
        {
            base.Awake();
            m_Camera = GetComponent<Camera>();
        }

        /// <summary>
        /// Shows "-damage" over a world position; crit and poison pick their own text, below 1
        /// nothing shows.
        /// </summary>
        public void generateBloodText(Vector3 wpos, float val, bool crit = false, bool doubleHit = false, bool poison = false)
        {
            if (Mathf.FloorToInt(val) == 0)
            {
                return;
            }
            Vector3 screenPos = m_Camera.WorldToScreenPoint(wpos);
            TextMoveDoTween prefab = crit ? bloodCrit : (poison ? bloodPoison : bloodText);
            TextMoveDoTween tmd = Poolable.TryGetPoolable<TextMoveDoTween>(prefab.gameObject);
            tmd.transform.SetParent(GameObject.Find("MainUI").transform, true);
            string txt = (doubleHit ? "Dble!" : "") + (crit ? "Crt!" : "") + "-" + ((long)val).ToString();
            tmd.moveBloodText(screenPos.x, screenPos.y, txt, crit);
        }
    }
}
