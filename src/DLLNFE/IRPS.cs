using System.Runtime.InteropServices;

namespace DLLNFE
{
    /// <summary>
    /// The COM interface of the RPS signing, implemented by <see cref="RPS"/>.
    /// </summary>
    [ComVisible(true)]
    [Guid("C69E27AD-7623-4565-96C9-3CBA709ED24D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRPS
    {
        bool AssinarRPS(string serial, string _AXML, string _ATag, out string _ALog, out string _AXMLSigned);
    }
}
