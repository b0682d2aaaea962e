/*
 * Shows the endless level's gold amount in a text field and plays a particle effect when gold is
 * gained. On Start it takes the currency from the EndlessLevelManager singleton, draws it once,
 * then redraws it on each currencyChanged event. OnDestroy removes both that handler and the
 * event-center listener.
 */
using TeldeVio;
using TMPro;
using Core.Economy;
using Core.Utilities;
using TowerDefense.Level;
using UnityEngine;
using UnityEngine.UI;

namespace TowerDefense.UI.HUD
{
    public class EndlessCurrencyUI : MonoBehaviour
    {
        public TextMeshProUGUI DisplayText;

        protected Currency currency;
        private ParticleSystem goldGetPs;

        void Start()
        {
            // The effect is found by a fixed child path, so if that hierarchy changes Find returns
            // null and this line throws.
            goldGetPs = transform.Find("CurrencyImage/Effect_UI_JinBi_HuoDe/Particle System (6)").GetComponent<ParticleSystem>();
            if (Singleton<EndlessLevelManager>.instanceExists)
            {
                currency = Singleton<EndlessLevelManager>.instance.Currency;
                UpdateDisplay();
                currency.currencyChanged += UpdateDisplay;
            }
            else
            {
                Debug.LogError("[UI] No EndlessLevelManager to get currency from");
            }
            EventCenter.Ins.Add((int)TeldeVio.EventType.playGetGoldNum, PlayGetGoldPS);
        }

        protected virtual void OnDestroy()
        {
            if (currency != null)
            {
                currency.currencyChanged -= UpdateDisplay;
            }
            EventCenter.Ins.Remove((int)TeldeVio.EventType.playGetGoldNum, PlayGetGoldPS);
        }

        protected void UpdateDisplay()
        {
            DisplayText.text = currency.currentCurrency.ToString();
        }

        public void PlayGetGoldPS()
        {
            goldGetPs.Play();
        }

        /// <summary>
        /// Inserts commas every three characters from the right, e.g. "1234567" gets commas at 4
        /// then 1, giving "1,234,567". Strings of three or fewer characters come back unchanged.
        /// </summary>
        protected string AddNumberSemi(string str)
        {
            for (int i = str.Length - 3; i > 0; i = i - 3)
            {
                str = str.Insert(i, ",");
            }
            return str;
        }
    }
}
