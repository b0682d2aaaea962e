namespace TeldeVio
{
    /// <summary>
    /// Funnel steps sent to the analytics (GA_SDK_Manager.Statistics names 5 and 6 as the
    /// tutorial's).
    /// </summary>
    public enum StatisticsType
    {
        FirstGuideStart = 5,
        FirstGuideStart2 = 6,
    }
}
