namespace AssinadorV2
{
    /// <summary>
    /// Small window that shows a message in the given colour.
    /// </summary>
    public class ToastView : Form
    {
        private readonly Label lblMensagem = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };

        public ToastView()
        {
            Size = new Size(300, 100);
            ShowInTaskbar = false;
            Controls.Add(lblMensagem);
        }

        public void ShowMensagem(string mensagem, Color cor)
        {
            lblMensagem.Text = mensagem;
            lblMensagem.ForeColor = cor;
            Show();
        }
    }
}
