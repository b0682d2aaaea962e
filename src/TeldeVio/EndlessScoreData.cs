namespace TeldeVio
{
    /// <summary>
    /// The score of the current run.
    /// </summary>
    public static class EndlessScoreData
    {
        public static int CurrentScore;

        /// <summary>
        /// The score as the HUD shows it, seven digits padded with zeros.
        /// </summary>
        public static string FormatScore
        {
            get
            {
                return CurrentScore.ToString().PadLeft(7, '0');
            }
        }
    }
}
