using Core.Utilities;

namespace TowerDefense.UI.HUD
{
    /// <summary>
    /// Price of the next tower bought with the buy button: startPrice for the first, and
    /// priceIncrease more for each tower bought since.
    /// </summary>
    public class TowerPrice : Singleton<TowerPrice>
    {
        public int startPrice = 100;

        public int priceIncrease = 10;

        private int m_BuyCount;

        public int currentTowerPrice
        {
            get { return startPrice + m_BuyCount * priceIncrease; }
        }

        /// <summary>
        /// Raises the price after the player's purchase; the versus opponent's purchases
        /// (isOpponent) leave the player's price alone.
        /// </summary>
        public void onTowerBuySuccess(bool isOpponent)
        {
            if (!isOpponent)
            {
                m_BuyCount++;
            }
        }
    }
}
