using System;
using UnityEngine;
using UnityEngine.UI;

namespace TeldeVio
{
    /// <summary>
    /// Asks once whether the player likes the game. Either answer is stored in PlayerPrefs
    /// GemBattleFavorite (1 yes, 2 no), so the question is not asked again, closes the panel and
    /// calls the action given.
    /// </summary>
    public class FavoritePanelUI : MonoBehaviour
    {
        public Button yesButton;
        public Button noButton;

        private Action m_OnAnswered;

        private void Awake()
        {
            yesButton.onClick.AddListener(delegate { Answer(1); });
            noButton.onClick.AddListener(delegate { Answer(2); });
        }

        public void SetAC(Action ac)
        {
            m_OnAnswered = ac;
        }

        private void Answer(int answer)
        {
            PlayerPrefs.SetInt("GemBattleFavorite", answer);
            Destroy(gameObject);
            if (m_OnAnswered != null)
            {
                m_OnAnswered();
            }
        }
    }
}
