/*
 * Calls RPS.AssinarRPS directly with the fixture's certificate serial, checking the signed XML,
 * the log text and the failure messages without the form or the SigningApi.
 */
using DLLNFE;

namespace AssinadorV2.Tests
{
    [Collection("Assinador")]
    public class RPSTests
    {
        readonly Fixture fixture;

        public RPSTests(Fixture fixture) => this.fixture = fixture;

        /// <summary>
        /// Each case gives the tag to sign and the parent expected to hold the Signature. COD goes
        /// under CODExporter and CODEH under the prefixed ns1:CertOrigin, and the escaped entities
        /// in the first case must survive signing.
        /// </summary>
        [Theory]
        [InlineData("COD", "<Certificate><COD id=\"c1\"><CertificateControlCode>CTRL1</CertificateControlCode><CODExporter><Name a=\"&lt;1&gt;\">N &amp; M</Name></CODExporter></COD></Certificate>", "CODExporter")]
        [InlineData("CODEH", "<ns1:Root xmlns:ns1=\"urn:cod\"><ns1:CertOrigin><CODEH id=\"c1\"><CertificateControlCode>CTRL1</CertificateControlCode></CODEH></ns1:CertOrigin></ns1:Root>", "ns1:CertOrigin")]
        public void AssinarRPS_SignsTheTagUnderItsParent(string tag, string xml, string parent)
        {
            IRPS rps = new RPS();
            Assert.True(rps.AssinarRPS(fixture.Certificate.SerialNumber, xml, tag, out var log, out var signed));
            Assert.Equal("Assinatura digital concluída.", log);
            // The control code gains a hyphen and the certificate's NotAfter in its default string
            // form, so CTRL1 becomes CTRL1-<NotAfter>.
            Assert.Contains($"<CertificateControlCode>CTRL1-{fixture.Certificate.NotAfter}</CertificateControlCode>", signed);
            Assert.Matches($"<{parent}[^>]*>.*<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\">.*<X509SubjectName>CN=Teste Assinador</X509SubjectName>.*</{parent}>", signed);
            Assert.True(fixture.SignatureChecks(signed));
        }

        [Fact]
        public void AssinarRPS_Errors()
        {
            var rps = new RPS();
            var xml = "<Certificate><COD id=\"c1\"><CertificateControlCode>C</CertificateControlCode><CODExporter/></COD></Certificate>";

            // A serial with no certificate in the store fails with the not-found message.
            Assert.False(rps.AssinarRPS("0123456789", xml, "COD", out var log, out var signed));
            Assert.Equal("Erro: Certificado não localizado", log);

            // Renaming CODExporter leaves COD without its parent, giving the root-tag error and an
            // empty output.
            Assert.False(rps.AssinarRPS(fixture.Certificate.SerialNumber, xml.Replace("CODExporter", "Other"), "COD", out log, out signed));
            Assert.Equal("Erro: Erro ao identificar tag raiz de assinatura", log);
            Assert.Equal("", signed);

            // Without the id attribute signing fails too; only the Erro: prefix is fixed.
            Assert.False(rps.AssinarRPS(fixture.Certificate.SerialNumber, xml.Replace(" id=\"c1\"", ""), "COD", out log, out signed));
            Assert.StartsWith("Erro: ", log);
        }
    }
}
