/*
 * Drives the main form and the certificate picker end to end against the SigningApi. Each test
 * opens a Main on the fixture's UI thread, sets private fields and clicks buttons through
 * reflection, then waits on the log box. Signing requests are queued over HTTP to the API, and the
 * id it returns ties the log lines and the saved file to that request.
 */
using AssinadorPelvatiaSPV2.Authentication;
using Microsoft.AspNet.SignalR.Client;

namespace AssinadorV2.Tests
{
    [Collection("Assinador")]
    public class MainTests
    {
        const string CodXml = "<Certificate><COD id=\"cod1\"><CertificateControlCode>CTRL1</CertificateControlCode><CODExporter><Name>Exportação</Name></CODExporter></COD></Certificate>";
        readonly Fixture fixture;

        public MainTests(Fixture fixture) => this.fixture = fixture;

        /// <summary>
        /// Created on the fixture's thread, so the form's handle and every later Invoke belong to
        /// that thread.
        /// </summary>
        Main Open() => fixture.OnUi(() => { var main = new Main(); main.Show(); return main; });

        /// <summary>Picks the test's certificate, as SelCertificateView's OK does, and logs in as joao.</summary>
        Main LogIn()
        {
            var main = Open();
            main.Invoke(new Action(() =>
            {
                typeof(Main).GetField("FSerial", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(main, fixture.Certificate.SerialNumber);
                ((TextBox)Fixture.Field(main, "txtUsuario")).Text = "joao";
                ((TextBox)Fixture.Field(main, "txtSenha")).Text = "senha";
            }));
            Fixture.Click(main, "btnEnviar");
            // Returns only after the form logs that its connection is registered, so callers start
            // from a logged-in, connected form.
            Fixture.WaitForLog(main, "Conexão registrada no servidor.");
            return main;
        }

        string Queue(string xml, string tag)
        {
            using var http = new HttpClient();
            // The response body is the request's id, which appears in the log and names the file
            // saved in SignedDir; .Result blocks the test thread, not the UI thread.
            return http.PostAsync($"{fixture.BaseUrl}queue?user=joao&tag={tag}", new StringContent(xml)).Result.Content.ReadAsStringAsync().Result;
        }

        static HubConnection Connection(Main main) => (HubConnection)Fixture.Field(main, "_connection");

        [Fact]
        public void Start_ShowsTheLoginTab()
        {
            var main = Open();
            main.Invoke(new Action(() =>
            {
                Assert.Equal("Assinador PelvatiaSP", main.Text);
                Assert.NotNull(((PictureBox)Fixture.Field(main, "pictureBox1")).Image);
                Assert.Equal("Selecionar Certificado", ((Button)Fixture.Field(main, "btnSelecionarCertificado")).Text);
                Assert.Equal(0, ((TabControl)Fixture.Field(main, "tabControl1")).SelectedIndex);
                main.Close();
            }));
        }

        [Fact]
        public void SelectCertificate_ListsItAndKeepsTheChosenSerial()
        {
            var view = fixture.OnUi(() => { var v = new SelCertificateView(); v.Show(); return v; });
            view.Invoke(new Action(() =>
            {
                var grid = (DataGridView)Fixture.Field(view, "Grid");
                // Column 0 holds the serial and column 1 the subject's CN, here the name given to
                // openssl.
                var row = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == fixture.Certificate.SerialNumber);
                Assert.Equal("Teste Assinador", row.Cells[1].Value);
                row.Selected = true;
                ((Button)Fixture.Field(view, "btnOK")).PerformClick();
                // OK copies the selected row's serial into FSerial, the field LogIn writes
                // directly.
                Assert.Equal(fixture.Certificate.SerialNumber, view.FSerial);
                Assert.Equal(DialogResult.OK, view.DialogResult);
            }));
        }

        [Fact]
        public void LogIn_ConnectsToTheHubAndRegistersTheConnection()
        {
            var main = LogIn();
            var log = Fixture.WaitForLog(main, "Conexão registrada.");
            // The logged id must equal the live HubConnection's ConnectionId, read through
            // reflection.
            Assert.Contains("Conectado. Id: " + Connection(main).ConnectionId, log);
            main.Invoke(new Action(() =>
            {
                Assert.Equal(1, ((TabControl)Fixture.Field(main, "tabControl1")).SelectedIndex);
                Assert.False(((Button)Fixture.Field(main, "btnSelecionarCertificado")).Visible);
                main.Close();
            }));
        }

        [Fact]
        public void LogIn_RefusedGivesNoToken()
        {
            // The SigningApi was started with --users joao:senha, so a wrong password must yield
            // an empty token rather than an exception.
            Assert.Equal("", Authentication.Auth("joao", "errada"));
        }

        [Fact]
        public void SigningRequest_IsSignedAndSaved()
        {
            var main = LogIn();
            var id = Queue(CodXml, "COD");
            // Once Fim is logged, the earlier steps and the SigningApi's file are expected in
            // place; the file is checked against the certificate, not just for existence.
            var log = Fixture.WaitForLog(main, "Fim");
            Assert.Contains("Nova requisição recebida", log);
            Assert.Contains($"XML recebido ({id}). Assinando...", log);
            Assert.Contains("Assinatura digital concluída.", log);
            Assert.Contains("Xml assinado enviado e salvo com sucesso", log);
            Assert.True(fixture.SignatureChecks(File.ReadAllText(Path.Combine(fixture.SignedDir, id + ".xml"))));
            main.Invoke(new Action(main.Close));
        }

        [Fact]
        public void SigningRequest_ThatFailsIsLoggedAndTheNextOneIsSigned()
        {
            var main = LogIn();
            // This XML has no CODExporter, the parent a COD signature goes under, so signing
            // fails; the second request shows one failure does not stop later ones.
            var failed = Queue("<Certificate><COD id=\"x\"><CertificateControlCode>C</CertificateControlCode></COD></Certificate>", "COD");
            Fixture.WaitForLog(main, "Erro: Erro ao identificar tag raiz de assinatura");
            var signed = Queue(CodXml, "COD");
            Fixture.WaitForLog(main, "Xml assinado enviado e salvo com sucesso");
            // The failed id never gets a file, while the good one does.
            Assert.False(File.Exists(Path.Combine(fixture.SignedDir, failed + ".xml")));
            Assert.True(File.Exists(Path.Combine(fixture.SignedDir, signed + ".xml")));
            main.Invoke(new Action(main.Close));
        }

        [Fact]
        public void NewLogin_StopsTheConnectionAndClearsTheLog()
        {
            var main = LogIn();
            // Form.Invoke runs the click synchronously, so the checks below see its effects.
            Fixture.Click(main, "btnLogin");
            main.Invoke(new Action(() =>
            {
                Assert.Equal(ConnectionState.Disconnected, Connection(main).State);
                Assert.Equal("", ((TextBox)Fixture.Field(main, "txtLog")).Text);
                Assert.Equal(0, ((TabControl)Fixture.Field(main, "tabControl1")).SelectedIndex);
                main.Close();
            }));
        }

        [Fact]
        public void Close_StopsTheConnection()
        {
            var main = LogIn();
            // Captured before Close so its state can still be read after the form is gone.
            var connection = Connection(main);
            main.Invoke(new Action(main.Close));
            Assert.Equal(ConnectionState.Disconnected, connection.State);
        }
    }
}
