/*
 * Shapes of the JSON fetched from, and posted back to, the signing API.
 */
namespace AssinadorV2;

public class CertificateXMLResponse
{
    public string XML { get; set; }
    public string Tag { get; set; }
    public string CertificateDataId { get; set; }
}

public class XMLModel
{
    public string Id { get; set; }
    public string XMLSigned { get; set; }
}
