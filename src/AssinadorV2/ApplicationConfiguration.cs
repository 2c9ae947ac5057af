namespace AssinadorV2
{
    /// <summary>
    /// .NET Framework has no generator for this class: it turns on visual styles before any form exists.
    /// </summary>
    internal static class ApplicationConfiguration
    {
        public static void Initialize()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
        }
    }
}
