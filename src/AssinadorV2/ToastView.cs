namespace AssinadorV2
{
    /// <summary>
    /// Janela pequena que mostra uma mensagem na cor informada e se fecha sozinha.
    /// </summary>
    public class ToastView : Form
    {
        private readonly Label lblMensagem = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, ForeColor = Color.White };
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 4000 };

        public ToastView()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(300, 60);
            Location = new Point(Screen.PrimaryScreen.WorkingArea.Right - Width - 10, Screen.PrimaryScreen.WorkingArea.Bottom - Height - 10);
            Controls.Add(lblMensagem);
            timer.Tick += (s, e) => Close();
        }

        public void ShowMensagem(string mensagem, Color cor)
        {
            lblMensagem.Text = mensagem;
            BackColor = cor;
            timer.Start();
            Show();
        }
    }
}
