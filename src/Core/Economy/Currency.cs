using System;

namespace Core.Economy
{
    /// <summary>
    /// The player's gold: added to, spent when affordable, and announced on every change.
    /// </summary>
    public class Currency
    {
        public int currentCurrency { get; protected set; }

        public event Action currencyChanged;

        public Currency(int startingCurrency)
        {
            currentCurrency = startingCurrency;
        }

        /// <summary>
        /// Adds increment, which may be negative.
        /// </summary>
        public void AddCurrency(int increment)
        {
            currentCurrency += increment;
            if (currencyChanged != null)
            {
                currencyChanged();
            }
        }

        public bool CanAfford(int cost)
        {
            return currentCurrency >= cost;
        }

        /// <summary>
        /// Takes cost and returns true if affordable; otherwise changes nothing and returns false.
        /// </summary>
        public bool TryPurchase(int cost)
        {
            if (!CanAfford(cost))
            {
                return false;
            }
            AddCurrency(-cost);
            return true;
        }
    }
}
