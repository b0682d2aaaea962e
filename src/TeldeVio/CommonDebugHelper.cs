namespace TeldeVio
{
    /// <summary>
    /// Log helpers of the tutorial.
    /// </summary>
    public static class CommonDebugHelper
    {
        public static void Debug(string msg)
        {
            UnityEngine.Debug.Log(msg);
        }

        public static void DebugError(string msg)
        {
            UnityEngine.Debug.LogError(msg);
        }
    }
}
