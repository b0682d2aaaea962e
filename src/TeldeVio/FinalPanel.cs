using System;
using UnityEngine;
using UnityEngine.UI;

namespace TeldeVio
{
    /// <summary>
    /// The results panel of a run: shows the reached level and wave ("成绩 N关 M波") and the score,
    /// and once shown plays its effect through the action it was given. Its back button leads to
    /// the main menu through the scene's settlement.
    /// </summary>
    public class FinalPanel : MonoBehaviour
    {
        public Text resultText;
        public Text scoreText;

        private Action m_PlayEffect;

        public void SetData(string text, int score)
        {
            resultText.text = text;
            scoreText.text = score.ToString();
        }

        public void SetPlayEffectAC(Action ac)
        {
            m_PlayEffect = ac;
        }

        /// <summary>
        /// The back button's listener. The panel is a prefab put under the UI camera's canvas, so it
        /// finds the settlement of that UI (kept inactive) instead of referencing it. A scene with no
        /// settlement (TestButton's) has nothing to return through, so the tap does nothing there.
        /// </summary>
        public void ReturnToMainMenu()
        {
            transform.root.GetComponentInChildren<EndlessSettlement>(true)?.ReturnToMainMenu();
        }

        /// <summary>
        /// Runs on the panel's first frame, after SetData and SetPlayEffectAC.
        /// </summary>
        private void Start()
        {
            if (m_PlayEffect != null)
            {
                m_PlayEffect();
            }
        }
    }
}
