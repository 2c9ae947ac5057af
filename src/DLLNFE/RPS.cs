/*
 * Signs parts of an XML document with an RSA certificate from the current user's personal
 * certificate store, and is exposed to COM through IRPS. AssinarRPS finds the certificate by a
 * normalized serial number and rejects it if it is missing or expired. It then decodes
 * entity-encoded input and appends the certificate's expiry to the CertificateControlCode text.
 * Next it builds an enveloped XML-DSig signature for each element with the requested tag and
 * appends it under a parent element chosen by that tag. The signed XML and a status message come
 * back through out parameters, and the bool reports success.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

namespace DLLNFE
{
    /// <summary>
    /// With ClassInterfaceType.None, COM clients reach this class only through the interfaces it
    /// implements, here IRPS.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("E60CF134-BDF5-458A-B097-C4AE72F45237")]
    public class RPS : IRPS
    {
        #region public methods
        /// <summary>
        /// Returns null for null input; otherwise keeps every char for which Char.IsControl is
        /// false, so "0A\t1B" becomes "0A1B".
        /// </summary>
        private string RemoveControlCharacters(string inString)
        {
            if (inString == null) return null;

            StringBuilder newString = new StringBuilder();
            foreach (char ch in inString)
            {
                if (!Char.IsControl(ch))
                {
                    newString.Append(ch);
                }
            }
            return newString.ToString();
        }

        /// <summary>
        /// Recebe 3 parametros (Serial do certificado, XML a ser assinado, e a tag que gostaria de assinar)
        /// Realiza a busca do certificado de acordo com o parametro recebido
        /// Realiza a leitura do XML informado
        /// Realiza a assinatura do documento e depois insere a assinatura no XML
        /// Apos todos os processos será retornado no metodo true (Assinatura realizada com sucesso) ou false (Não foi possivel realizar a assinatura, detalhes da mensagem no out _ALog)
        /// </summary>
        public bool AssinarRPS(string serial, string _AXML, string _ATag, out string _ALog, out string _AXMLSigned)
        {
            _AXMLSigned = "";
            X509Certificate2 certificate = new X509Certificate2();
            // OpenExistingOnly makes Open throw rather than create the store; because this sits
            // before the try block, such a failure reaches the caller as an exception instead of a
            // false result.
            X509Store store = new X509Store("MY", StoreLocation.CurrentUser);
            store.Open(OpenFlags.OpenExistingOnly);

            X509Certificate2Collection allCertificates = store.Certificates;
            // Keeps certificates valid at the current time; the true flag also keeps only those
            // that pass validation.
            X509Certificate2Collection validCertificates = allCertificates.Find(X509FindType.FindByTimeValid, DateTime.Now, true);
            X509Certificate2Collection signingCertificates = validCertificates.Find(X509FindType.FindByKeyUsage, X509KeyUsageFlags.DigitalSignature, true);

            bool isCertificateFinded = false;

            try
            {
                // An empty or whitespace serial skips matching and ends in "Certificado não
                // localizado"; a null serial throws here and is reported through the catch block.
                if (serial.Trim().Length > 0)
                {
                    // The three loops scan progressively narrower sets, and a later match
                    // overwrites an earlier one, so a certificate that is also time-valid and
                    // signing-capable wins over a plain match.
                    foreach(X509Certificate2 cert in allCertificates)
                    {
                        // Both sides drop every char that is not a word character or whitespace,
                        // so a caller's "0A:1B-2C" matches serial "0A1B2C"; the comparison is
                        // case-sensitive, so "0a1b2c" does not.
                        if (String.Equals(Regex.Replace(RemoveControlCharacters(cert.SerialNumber.Trim()), @"[^\w\d\s]", ""), Regex.Replace(serial, @"[^\w\d\s]", "")))
                        {
                            certificate = cert;
                            isCertificateFinded = true;
                        }
                    }
                    foreach (X509Certificate2 cert in validCertificates)
                    {
                        if (String.Equals(Regex.Replace(RemoveControlCharacters(cert.SerialNumber.Trim()), @"[^\w\d\s]", ""), Regex.Replace(serial, @"[^\w\d\s]", "")))
                        {
                            certificate = cert;
                            isCertificateFinded = true;
                        }
                    }
                    foreach (X509Certificate2 cert in signingCertificates)
                    {
                        if (String.Equals(Regex.Replace(RemoveControlCharacters(cert.SerialNumber.Trim()), @"[^\w\d\s]", ""), Regex.Replace(serial, @"[^\w\d\s]", "")))
                        {
                            certificate = cert;
                            isCertificateFinded = true;
                        }
                    }
                }
                // A match taken only from allCertificates still reaches the expiry test below,
                // which parses GetExpirationDateString's local-format text in the current culture
                // and compares it with now.
                if (isCertificateFinded == false)
                {
                    _ALog = "Erro: Certificado não localizado";
                    return false;
                }
                else if (DateTime.Parse(certificate.GetExpirationDateString()) <= DateTime.Now)
                {
                    _ALog = "Erro: Certificado selecionado expirou";
                    return false;
                }
                else
                {
                    store.Close();
                    //inicia o processo de assinatura

                    XmlDocument doc = new XmlDocument();
                    // Entity-encoded input such as "&lt;COD&gt;" is decoded before parsing. Input that
                    // is already markup is parsed as it is, so its own escapes such as "&amp;" stay.
                    string xml = _AXML.TrimStart().StartsWith("<") ? _AXML : System.Net.WebUtility.HtmlDecode(_AXML);
                    doc.LoadXml(xml);

                    // Matches the qualified name exactly, so a tag given as "COD" does not find a
                    // prefixed "x:COD".
                    var xmlList = doc.GetElementsByTagName(_ATag);

                    if (certificate.HasPrivateKey)
                    {
                        // GetRSAPrivateKey gives null for a non-RSA key; the fallback cast or
                        // property then throws, and the catch turns that into a false result.
                        RSA rsa = certificate.GetRSAPrivateKey();

                        if (rsa == null)
                        {
                            rsa = (RSA)certificate.PrivateKey;
                        }

                        //Se o código de controle ainda não tiver a validade do certificado, acrescenta-a
                        if (doc.GetElementsByTagName("CertificateControlCode").Item(0).InnerText.Split('-').Length <= 1)
                        {
                            // Text with no hyphen, such as "ABC123", becomes "ABC123-" followed by
                            // NotAfter in current-culture format; text that already has a hyphen
                            // is left as is. Without a CertificateControlCode element, Item(0) is
                            // null and the resulting exception is caught below.
                            doc.GetElementsByTagName("CertificateControlCode").Item(0).InnerText = doc.GetElementsByTagName("CertificateControlCode").Item(0).InnerText + "-" + certificate.NotAfter;
                        }

                        foreach (XmlElement item in xmlList)
                        {
                            // Each signed element needs a lowercase "id" attribute; if it is
                            // missing, this throws. The value becomes the "#id" reference that
                            // SignedXml resolves in the document.
                            string xmlId = item.Attributes.GetNamedItem("id").InnerText;
                            SignedXml signedXml = new SignedXml(item);

                            signedXml.SigningKey = rsa;

                            Reference reference = new Reference("#" + xmlId);

                            // The enveloped transform leaves any enclosing Signature element out
                            // of the digest.
                            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());

                            signedXml.AddReference(reference);

                            KeyInfo keyInfo = new KeyInfo();
                            KeyInfoX509Data keyInfoData = new KeyInfoX509Data(certificate);

                            // KeyInfo carries both the certificate and its subject name.
                            keyInfoData.AddSubjectName(certificate.SubjectName.Name);
                            keyInfo.AddClause(keyInfoData);

                            signedXml.KeyInfo = keyInfo;
                            signedXml.ComputeSignature();
                            //insere a sua assinatura no XML
                            XmlElement xmlSignatured = doc.CreateElement("Signature", "http://www.w3.org/2000/09/xmldsig#");
                            XmlElement xmlSignedInfo = signedXml.SignedInfo.GetXml();
                            XmlElement XmlKeyInfo = signedXml.KeyInfo.GetXml();

                            //atribui o valor da assinatura
                            XmlElement XmlSignatureValue = doc.CreateElement("SignatureValue", xmlSignatured.NamespaceURI);
                            string s = Convert.ToBase64String(signedXml.Signature.SignatureValue);
                            XmlText text = doc.CreateTextNode(s);
                            XmlSignatureValue.AppendChild(text);

                            // ImportNode copies the nodes that SignedXml built in its own document
                            // so they can be appended to doc.
                            xmlSignatured.AppendChild(doc.ImportNode(xmlSignedInfo, true));
                            xmlSignatured.AppendChild(XmlSignatureValue);
                            xmlSignatured.AppendChild(doc.ImportNode(XmlKeyInfo, true));

                            XmlNodeList nFatherTag = null;
                            // "COD" signatures go under the first CODExporter and "CODEH"
                            // signatures under the first "ns1:CertOrigin". Any other tag finds no
                            // parent and returns false, leaving _AXMLSigned empty. When several
                            // elements match, all their signatures go under that same first
                            // parent.
                            if (_ATag == "COD")
                            {
                                nFatherTag = doc.GetElementsByTagName("CODExporter");
                            }
                            else if (_ATag == "CODEH")
                            {
                                nFatherTag = doc.GetElementsByTagName("ns1:CertOrigin");
                            }
                            if (nFatherTag != null && nFatherTag.Count > 0)
                            {
                                nFatherTag[0].AppendChild(xmlSignatured);
                            }
                            else
                            {
                                _ALog = "Erro: Erro ao identificar tag raiz de assinatura";
                                return false;
                            }
                        }
                        // If no element had the requested tag, the loop does not run and the
                        // document is returned with only the control-code change, still reporting
                        // true.
                        _AXMLSigned = doc.OuterXml;
                        _ALog = "Assinatura digital concluída.";
                        return true;
                    }
                    else
                    {
                        _ALog = "Erro: Certificado sem chave privada.";
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception inside the try block lands here; execution then falls through to
                // return false, with _AXMLSigned still empty.
                _ALog = "Erro: " + e.Message;
            }
            return false;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Writes a blank line, then "[time date]" in current-culture long formats, a tab, the
        /// message and a separator line. Any exception from the writer is swallowed.
        /// </summary>
        private static void Log(string msg, TextWriter w)
        {
            try
            {
                w.Write(Environment.NewLine);
                w.Write("[{0} {1}]", DateTime.Now.ToLongTimeString(), DateTime.Now.ToLongDateString());
                w.Write("\t");
                w.WriteLine(" {0}", msg);
                w.WriteLine("-----------------------");
            }
            catch (Exception)
            {
            }

        }
        #endregion
    }
}
