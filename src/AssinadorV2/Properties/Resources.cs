namespace AssinadorPelvatiaSPV2.Properties
{
    /// <summary>
    /// Images embedded in the executable (Properties/logo.png is a blank placeholder).
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap logo => new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("AssinadorPelvatiaSPV2.Properties.logo.png"));
    }
}
