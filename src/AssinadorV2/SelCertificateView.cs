/*
 * Dialog that lists the user's and machine's personal certificates and returns the serial of the
 * chosen one. LoadCertificates fills the grid on load, and btnOK_Click copies the selected row's
 * serial into FSerial and closes with OK for the caller to read.
 */
using System.Security.Cryptography.X509Certificates;

namespace AssinadorV2
{
    public partial class SelCertificateView : Form
    {
        /// <summary>
        /// Stays empty unless OK is pressed with a row selected.
        /// </summary>
        public String FSerial = "";

        public SelCertificateView()
        {
            InitializeComponent();
        }

        public void LoadCertificates()
        {
            Grid.Rows.Clear();
            var stores = new[]
            {
            new X509Store(StoreName.My, StoreLocation.CurrentUser),
            new X509Store(StoreName.My, StoreLocation.LocalMachine)
            };

            foreach (var store in stores)
            {
                store.Open(OpenFlags.ReadOnly);
                foreach (X509Certificate2 cert in store.Certificates)
                {
                    // Lists only certificates that have a private key and have not yet expired.
                    if (cert.HasPrivateKey && cert.NotAfter >= DateTime.Now)
                    {
                        // Column 0 holds the serial that btnOK_Click reads back.
                        Grid.Rows.Add(new object[] { cert.SerialNumber, cert.GetNameInfo(X509NameType.SimpleName, false) });
                    }
                }
                store.Close();
            }
        }

        private void SelCertificateView_Load(object sender, EventArgs e)
        {
            LoadCertificates();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // With MultiSelect off, at most one row is selected, and index 0 is that row.
            if (Grid.SelectedRows.Count > 0)
            {
                // Obtém a linha selecionada
                FSerial = Grid.Rows[Grid.SelectedRows[0].Index].Cells[0].Value.ToString();
                DialogResult = DialogResult.OK;
            }
            else
            {
                MessageBox.Show("Selecione um item antes de realizar esta operação!");
            }
        }
    }
}
