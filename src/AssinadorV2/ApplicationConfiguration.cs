namespace AssinadorV2
{
    /// <summary>
    /// O .NET Framework não gera esta classe; aplica os estilos visuais antes de criar qualquer form.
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
