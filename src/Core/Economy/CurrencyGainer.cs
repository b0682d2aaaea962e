using System;
using Core.Utilities;

namespace Core.Economy
{
    /// <summary>
    /// Gives constantCurrencyAddition gold every constantCurrencyGainRate seconds of ticked time.
    /// A serialized part of the level manager.
    /// </summary>
    [Serializable]
    public class CurrencyGainer
    {
        public int constantCurrencyAddition;

        public float constantCurrencyGainRate = 1;

        private Currency m_Currency;
        private RepeatingTimer m_GainTimer;

        public void Initialize(Currency currency)
        {
            m_Currency = currency;
            m_GainTimer = new RepeatingTimer(constantCurrencyGainRate, GainCurrency);
        }

        public void Tick(float deltaTime)
        {
            m_GainTimer.Tick(deltaTime);
        }

        private void GainCurrency()
        {
            m_Currency.AddCurrency(constantCurrencyAddition);
        }
    }
}
