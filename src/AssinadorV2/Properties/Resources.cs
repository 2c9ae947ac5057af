namespace AssinadorPelvatiaSPV2.Properties
{
    /// <summary>
    /// Imagens embutidas no executável (Properties/logo.png é um espaço reservado em branco).
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap logo => new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("AssinadorPelvatiaSPV2.Properties.logo.png"));
    }
}
