namespace TeldeVio
{
    /// <summary>
    /// The tutorial's lines in the order GuideCtrl shows them.
    /// </summary>
    public static class GuideConfig
    {
        public static string[] showWords;
    }
}
