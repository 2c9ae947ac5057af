namespace AssinadorV2
{
    internal static class Program
    {
        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Applies project-level settings such as visual styles and DPI mode before any form
            // exists.
            ApplicationConfiguration.Initialize();
            Application.Run(new Main());
        }
    }
}
