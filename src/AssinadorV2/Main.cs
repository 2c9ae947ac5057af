/*
 * Main window of a signing client. Once a certificate is chosen and the user logs in, it opens a
 * SignalR connection to the API's SigningHub and signs XML on request. Each SigningRequestCreated
 * notification makes the handler fetch the pending XML over HTTP with the login token, decode it,
 * sign it through RPS with the chosen certificate serial, and post the result back. FToken and
 * FSerial are shared state filled by the login and certificate buttons, and both must be set
 * before RegisterHub runs. Hub callbacks and the disconnect timer run off the UI thread, so all
 * log output goes through AppendLog, which marshals to the form.
 */
using AssinadorPelvatiaSPV2.Authentication;
using Microsoft.AspNet.SignalR.Client;
using System;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Text.Json;
using System.Xml;
using DLLNFE;
using AssinadorPelvatiaSPV2;
using System.Security.Cryptography.X509Certificates;
using RestSharp;

namespace AssinadorV2
{
    public partial class Main : Form
    {

        /// <summary>
        /// Replaced by a new HubConnection on every successful login; it stays null until the first
        /// one.
        /// </summary>
        HubConnection _connection;
        IHubProxy _hub;

        /// <summary>
        /// Write-only property: each assignment shows a ToastView with the current FToastColor, so
        /// set the colour before assigning the text.
        /// </summary>
        String FToast
        {
            set
            {
                _FToast = value;
                ToastView t = new ToastView();
                t.ShowMensagem(_FToast, FToastColor);
            }
        }

        /// <summary>
        /// Bearer token returned by Authentication.Auth; every HTTP call below sends it in the
        /// Authorization header.
        /// </summary>
        String FToken = String.Empty;
        String FUser = String.Empty;
        /// <summary>
        /// Serial number picked in SelCertificateView; it is empty until a certificate is confirmed
        /// and is passed to AssinarRPS to choose the signing certificate.
        /// </summary>
        String FSerial = String.Empty;
        String _BaseURL = Authentication.BaseURL;
        String _FToast;
        Color FToastColor = Color.DimGray;


        public Main()
        {
            InitializeComponent();
        }

        private async void Main_Load(object sender, EventArgs e)
        {

        }

        private async Task RegisterHub()
        {
            try
            {
                _connection = new HubConnection(_BaseURL);
                _hub = _connection.CreateHubProxy("SigningHub");


                // The hub calls this on a SignalR thread, not the UI thread. Each notification
                // fetches, signs and returns one XML through blocking .Result calls.
                _hub.On<string>("SigningRequestCreated", requestId =>
                {
                    try
                    {
                        AppendLog("Início");
                        AppendLog("Nova requisição recebida");

                        // Restores and raises the window from the hub thread so the user sees the
                        // new request being processed.
                        this.Invoke((MethodInvoker)(() =>
                        {
                            this.Show();
                            this.WindowState = FormWindowState.Normal;
                            this.BringToFront();
                            this.Activate();
                        }));

                        // Recupera o XML
                        var response = GetXml().Result;
                        // Strips quote characters from both ends of the response body before it is
                        // parsed as a CertificateXMLResponse.
                        var result = response.TrimStart('"').TrimEnd('"');
                        var resultado = JsonSerializer.Deserialize<CertificateXMLResponse>(result);

                        // The XML field carries Base64 of UTF-8 text; for example, "PGE+" decodes
                        // to "<a>".
                        byte[] bytearray = Convert.FromBase64String(resultado.XML);
                        string originalText = Encoding.UTF8.GetString(bytearray);

                        AppendLog("XML recebido (" + resultado.CertificateDataId + "). Assinando...");

                        RPS rps = new RPS();

                        String Msg;
                        String NewXML;
                        // Msg is logged whatever the outcome. NewXML is posted back only when
                        // AssinarRPS returns true.
                        bool signed = rps.AssinarRPS(FSerial, originalText, resultado.Tag, out Msg, out NewXML);
                        AppendLog(Msg);
                        if (signed)
                        {
                            // Assina e envia
                            var ret = SendSignedXml(resultado.CertificateDataId, NewXML).Result;
                            AppendLog(ret);
                        }
                        AppendLog("Fim");
                        AppendLog("####################################");

                    }
                    catch (Exception ex)
                    {
                        // Any failure in fetching, parsing, decoding or signing ends only this
                        // request; the connection stays open for the next notification.
                        AppendLog("Erro ao processar requisição:" + ex.Message);
                        AppendLog("####################################");
                    }

                });

                // Handlers must be registered before Start, which is why the On call comes first.
                await _connection.Start();

                // Desconecta a conexão após 8 horas (limite do certificado)
                var connection = _connection;
                _ = Task.Run(async () =>
                {
                    // The timer starts only after the connection is up and stops only this
                    // connection, not one that a later login opens. If the user stopped it
                    // earlier, the Connected check skips a second Stop.
                    await Task.Delay(TimeSpan.FromHours(8)); // Desconecta após 8 horas (limite do certificado de assinatura)

                    if (connection.State == ConnectionState.Connected)
                    {
                        AppendLog("Atingido o tempo limite de conexão de 8 horas. Faça novamente o login.");
                        AppendLog("####################################");
                        connection.Stop();
                        connection.Dispose();
                    }

                });

                // ConnectionId is only available after Start completes.
                var connectionId = _connection.ConnectionId;
                AppendLog("####################################");
                AppendLog("Conectado. Id: " + connectionId);

                // Envia o connectionId para o backend (API).
                await RegisterConnectionId(FToken, connectionId);
            }
            catch (Exception ex)
            {
                // Failures from Start or from the registration POST are only logged. The form
                // stays on the log tab with the certificate button hidden, and Novo Login is the
                // way back.
                AppendLog("Erro ao registrar conexão: " + ex.Message);
            }
        }

        private string EncodeBase64(string texto)
        {
            // UTF-8 text to Base64 and back, the same encoding used for the XML field of the
            // response.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(texto));
        }

        private string DecodeBase64(string base64)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }

        /// <summary>
        /// Posts {Token, ConnectionId} as JSON. The Bearer header uses the FToken field, which
        /// RegisterHub also passes as token. EnsureSuccessStatusCode throws on any non-2xx status,
        /// and RegisterHub's catch logs the error.
        /// </summary>
        private async Task RegisterConnectionId(string token, string connectionId)
        {
            using var http = new HttpClient();

            var payLoad = new { Token = token, ConnectionId = connectionId };

            http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", FToken);

            (await http.PostAsJsonAsync(_BaseURL + "/api/Certificate/RegisterConnection", payLoad)).EnsureSuccessStatusCode();
            AppendLog("Conexão registrada.");

            AppendLog("Conexão registrada no servidor.");
            AppendLog("####################################");

        }

        /// <summary>
        /// Returns the raw response body. GetStringAsync throws on a non-success status, and the
        /// hub handler's catch logs it.
        /// </summary>
        async Task<string> GetXml()
        {
            using var http = new HttpClient();
            http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", FToken);
            return await http.GetStringAsync(_BaseURL + "/api/Certificate/GetXML");
        }

        /// <summary>
        /// Only HTTP 200 counts as success. Any other status returns the response body as the
        /// message, and exceptions become an "Erro" string, so callers get text and no exception.
        /// </summary>
        async Task<string> SendSignedXml(string id, string xml)
        {
            try
            {
                using var http = new HttpClient();
                http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", FToken);

                var xmlModel = new XMLModel { XMLSigned = xml, Id = id };
                var json = JsonSerializer.Serialize(xmlModel);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                // Define o endpoint onde o xml assinado deve ser enviado.
                string sendEndpoint = _BaseURL + "/api/Certificate/SaveXML/";
                var response = await http.PostAsync(sendEndpoint, content);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    return "Xml assinado enviado e salvo com sucesso";
                return response.Content.ReadAsStringAsync().Result;
            }
            catch (Exception ex)
            {
                return "Erro: Erro ao salvar XML (" + ex.Message + ")";
            }
        }

        /// <summary>
        /// Invoke runs the append on the UI thread and waits for it, so the hub handler and the
        /// timer can both call this. Each line looks like "14:05:09 - Fim".
        /// </summary>
        private void AppendLog(string msg)
        {
            txtLog.Invoke(new Action(() =>
            {
                txtLog.AppendText($"{DateTime.Now:HH:mm:ss} - {msg}{Environment.NewLine}");
            }));
        }

        /// <summary>
        /// Order matters: a certificate must be chosen first, then the credentials are checked. A
        /// non-empty string from Auth is taken as the token.
        /// </summary>
        private async void btnEnviar_Click(object sender, EventArgs e)
        {
            // Verifica se algum certificado foi selecionado
            if (FSerial.Trim().Length < 1)
            {
                MessageBox.Show("Selecione um certificado antes de efetuar essa operação");
                return;
            }

            // Valida as credenciais informadas
            var auth = Authentication.Auth(txtUsuario.Text, txtSenha.Text);
            if (auth.Length > 0)
            {
                FToken = auth;
                // Se as credenciais estiverem corretar gerencia os componentes
                // Esconde a tela de login e mostra a tela de mensagens
                tabControl1.SelectedIndex = 1;

                // Oculta o botão de selecionar certificado
                btnSelecionarCertificado.Visible = false;

                // FToken is set above before this call, because RegisterHub and its HTTP calls
                // read it.
                await RegisterHub();
            }
            else
            {
                // Caso as credenciais estiverem incorretas, mostra uma mensagem de aviso
                MessageBox.Show("Usuário ou senha incorretos");
            }

        }

        private void btnSelecionarCertificado_Click(object sender, EventArgs e)
        {
            SelCertificateView frm = new SelCertificateView();
            if (frm.ShowDialog() == DialogResult.OK)
            {
                // FSerial changes only when the dialog closes with OK; cancelling keeps the
                // previous serial.
                FSerial = frm.FSerial;
            }
        }

        /// <summary>
        /// This button sits on the log tab, which is shown only after login. RegisterHub assigns
        /// _connection before anything else. btnSelecionarCertificado stays hidden, so the next
        /// login reuses FSerial.
        /// </summary>
        private void btnLogin_Click(object sender, EventArgs e)
        {
            // Limpa os dados para fazer novamente o login
            _connection.Stop();
            _connection.Dispose();
            txtLog.Clear();
            // Returns to the login tab. The next Enviar click builds a fresh connection in
            // RegisterHub.
            tabControl1.SelectedIndex = 0;
        }

        private void Main_Shown(object sender, EventArgs e)
        {
            txtUsuario.Focus();
        }

        private void Main_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The null check covers closing the form before any login created a connection.
            if (_connection != null)
            {
                _connection.Stop();
                _connection.Dispose();
            }
        }
    }
}
