/*
 * Sets up the environment shared by both test classes. It creates a self-signed RSA certificate
 * and imports it, with its key, into the current user's My store. It starts the SigningApi process
 * on a free loopback port and puts that URL in ASSINADOR_API_URL. It also runs a message-loop
 * thread that owns every form the tests create, while the helpers reach private controls through
 * reflection and marshal onto that thread with Invoke.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AssinadorV2.Tests
{
    /// <summary>
    /// xUnit builds one Fixture for every class marked [Collection("Assinador")] and disposes it
    /// after the last of them; with parallelization off, tests never overlap on the store, the
    /// environment variable or the UI thread.
    /// </summary>
    [CollectionDefinition("Assinador")]
    public class AssinadorCollection : ICollectionFixture<Fixture> { }

    /// <summary>
    /// A certificate of the test's own, made with openssl and put into Mono's store with certmgr; the
    /// signing API's stand-in (stubs/SigningApi) started on a free port, with ASSINADOR_API_URL
    /// pointing at it; and one UI thread on which every form is made.
    /// </summary>
    public class Fixture : IDisposable
    {
        public readonly X509Certificate2 Certificate;
        /// <summary>
        /// Unique per fixture and passed to the SigningApi as --out; tests look there for a signed
        /// request as its queue id plus .xml.
        /// </summary>
        public readonly string SignedDir = Path.Combine(Path.GetTempPath(), "assinador-signed-" + Guid.NewGuid().ToString("N"));
        public readonly string BaseUrl;
        readonly Process stub;
        readonly Form host;

        public Fixture()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "assinador-cert-" + Guid.NewGuid().ToString("N"))).FullName;
            Run("openssl", $"req -x509 -newkey rsa:2048 -nodes -keyout {dir}/key.pem -out {dir}/cert.pem -days 30 -subj \"/CN=Teste Assinador\" -addext keyUsage=digitalSignature");
            Run("openssl", $"pkcs12 -export -legacy -in {dir}/cert.pem -inkey {dir}/key.pem -out {dir}/cert.pfx -passout pass:teste");
            Run("certmgr", $"-add -c -p teste My {dir}/cert.pfx");
            Run("certmgr", $"-importKey -c -p teste My {dir}/cert.pfx");
            // Loaded from the PEM alone, so this object has no private key; tests use it for the
            // serial, subject and NotAfter and to verify signatures, while signing uses the key
            // imported into the store.
            Certificate = new X509Certificate2($"{dir}/cert.pem");

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Port 0 lets the OS pick a free port; the listener is stopped at once so the
            // SigningApi can bind that port.
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            BaseUrl = $"http://127.0.0.1:{port}/";
            Environment.SetEnvironmentVariable("ASSINADOR_API_URL", BaseUrl);
            var root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
            stub = Process.Start(new ProcessStartInfo("dotnet", $"{root}/stubs/SigningApi/bin/Debug/net10.0/SigningApi.dll --urls {BaseUrl} --users joao:senha --out {SignedDir}")
            { UseShellExecute = false, RedirectStandardOutput = true });
            // Blocks until the server reports it is listening, so no test reaches it too early.
            while (!stub.StandardOutput.ReadLine().Contains("Application started")) { }
            // Keeps draining the output so the process never stalls on a full pipe.
            Task.Run(() => stub.StandardOutput.ReadToEnd());

            var ready = new ManualResetEventSlim();
            Form form = null;
            var ui = new Thread(() =>
            {
                form = new Form { ShowInTaskbar = false };
                // Load fires once the form's handle exists; only then can host.Invoke marshal
                // calls onto this thread.
                form.Load += (s, e) => ready.Set();
                Application.Run(form);
            });
            // Windows Forms needs a single-threaded apartment; the background flag lets the
            // process end without closing the form.
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            ready.Wait();
            host = form;
        }

        static void Run(string file, string arguments)
        {
            var process = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            // stdout is read asynchronously while stderr is read to the end, so a process filling
            // either pipe cannot deadlock the wait.
            var output = process.StandardOutput.ReadToEndAsync();
            var error = process.StandardError.ReadToEnd();
            process.WaitForExit();
            Assert.True(process.ExitCode == 0, $"{file} {arguments}: {output.Result}{error}");
        }

        /// <summary>Runs <paramref name="action"/> on the UI thread and returns its result.</summary>
        public T OnUi<T>(Func<T> action) => (T)host.Invoke(action);

        public static object Field(object owner, string name) =>
            owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

        public static void Click(Form form, string button) => form.Invoke(new Action(() => ((Button)Field(form, button)).PerformClick()));

        /// <summary>Waits until the log of <paramref name="main"/> holds <paramref name="text"/>, and returns the log.</summary>
        public static string WaitForLog(Form main, string text)
        {
            var log = "";
            // Polls every 100 ms for at most 300 tries, about 30 seconds, reading the log box on
            // the form's own thread; on timeout Assert.Contains fails and shows the last log seen.
            for (var i = 0; i < 300 && !log.Contains(text); i++)
            {
                Thread.Sleep(100);
                log = (string)main.Invoke(new Func<string>(() => ((TextBox)Field(main, "txtLog")).Text));
            }
            Assert.Contains(text, log);
            return log;
        }

        /// <summary>True when the Signature in <paramref name="xml"/> checks against the test's certificate.</summary>
        public bool SignatureChecks(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            var signedXml = new SignedXml(doc);
            signedXml.LoadXml((XmlElement)doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
            // Passing true checks only the signature value against the certificate's public key,
            // so the self-signed certificate's trust is not evaluated.
            return signedXml.CheckSignature(Certificate, true);
        }

        public void Dispose()
        {
            stub.Kill();
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Remove(Certificate);
            store.Close();
        }
    }
}
