namespace CorgiRaceKit
{
    /// <summary>
    /// The race chosen to load next, and the state of its loading.
    /// </summary>
    public static class RaceEnvironment
    {
        public static string SceneName = string.Empty;
        public static string AddSceneName = string.Empty;
        public static bool OpenOnline;
        public static bool isLoaded;
        public static bool isLoading;

        public static void Reset()
        {
            SceneName = string.Empty;
            AddSceneName = string.Empty;
            OpenOnline = false;
        }
    }
}
