namespace AssinadorV2
{
    partial class Main
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            tabControl1 = new TabControl();
            tabPage1 = new TabPage();
            groupBox1 = new GroupBox();
            label2 = new Label();
            label1 = new Label();
            txtUsuario = new TextBox();
            txtSenha = new TextBox();
            btnEnviar = new Button();
            tabPage2 = new TabPage();
            txtLog = new TextBox();
            panel2 = new Panel();
            btnLogin = new Button();
            panel3 = new Panel();
            btnSelecionarCertificado = new Button();
            pictureBox1 = new PictureBox();
            backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            tabControl1.SuspendLayout();
            tabPage1.SuspendLayout();
            groupBox1.SuspendLayout();
            tabPage2.SuspendLayout();
            panel2.SuspendLayout();
            panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
            SuspendLayout();
            // 
            // tabControl1
            // 
            tabControl1.Controls.Add(tabPage1);
            tabControl1.Controls.Add(tabPage2);
            tabControl1.Dock = DockStyle.Bottom;
            tabControl1.ItemSize = new Size(72, 1);
            tabControl1.Location = new Point(0, 66);
            tabControl1.Margin = new Padding(2);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new Size(475, 216);
            tabControl1.TabIndex = 2;
            // 
            // tabPage1
            // 
            tabPage1.Controls.Add(groupBox1);
            tabPage1.Location = new Point(4, 5);
            tabPage1.Margin = new Padding(2);
            tabPage1.Name = "tabPage1";
            tabPage1.Padding = new Padding(2);
            tabPage1.Size = new Size(467, 207);
            tabPage1.TabIndex = 0;
            tabPage1.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(label2);
            groupBox1.Controls.Add(label1);
            groupBox1.Controls.Add(txtUsuario);
            groupBox1.Controls.Add(txtSenha);
            groupBox1.Controls.Add(btnEnviar);
            groupBox1.Location = new Point(5, 5);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(454, 194);
            groupBox1.TabIndex = 9;
            groupBox1.TabStop = false;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(155, 84);
            label2.Margin = new Padding(2, 0, 2, 0);
            label2.Name = "label2";
            label2.Size = new Size(39, 15);
            label2.TabIndex = 13;
            label2.Text = "Senha";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(155, 34);
            label1.Margin = new Padding(2, 0, 2, 0);
            label1.Name = "label1";
            label1.Size = new Size(47, 15);
            label1.TabIndex = 12;
            label1.Text = "Usuário";
            // 
            // txtUsuario
            // 
            txtUsuario.Location = new Point(155, 51);
            txtUsuario.Margin = new Padding(2);
            txtUsuario.Name = "txtUsuario";
            txtUsuario.Size = new Size(154, 23);
            txtUsuario.TabIndex = 0;
            // 
            // txtSenha
            // 
            txtSenha.Location = new Point(155, 101);
            txtSenha.Margin = new Padding(2);
            txtSenha.Name = "txtSenha";
            txtSenha.PasswordChar = '*';
            txtSenha.Size = new Size(154, 23);
            txtSenha.TabIndex = 10;
            // 
            // btnEnviar
            // 
            btnEnviar.BackColor = Color.Red;
            btnEnviar.Cursor = Cursors.Hand;
            btnEnviar.FlatStyle = FlatStyle.Flat;
            btnEnviar.ForeColor = SystemColors.Window;
            btnEnviar.Location = new Point(192, 138);
            btnEnviar.Margin = new Padding(2);
            btnEnviar.Name = "btnEnviar";
            btnEnviar.Size = new Size(78, 32);
            btnEnviar.TabIndex = 11;
            btnEnviar.Text = "Enviar";
            btnEnviar.UseVisualStyleBackColor = false;
            btnEnviar.Click += btnEnviar_Click;
            // 
            // tabPage2
            // 
            tabPage2.Controls.Add(txtLog);
            tabPage2.Controls.Add(panel2);
            tabPage2.Location = new Point(4, 5);
            tabPage2.Margin = new Padding(2);
            tabPage2.Name = "tabPage2";
            tabPage2.Padding = new Padding(2);
            tabPage2.Size = new Size(467, 207);
            tabPage2.TabIndex = 1;
            tabPage2.UseVisualStyleBackColor = true;
            // 
            // txtLog
            // 
            txtLog.Dock = DockStyle.Bottom;
            txtLog.Location = new Point(2, 12);
            txtLog.Margin = new Padding(2);
            txtLog.Multiline = true;
            txtLog.Name = "txtLog";
            txtLog.ReadOnly = true;
            txtLog.Size = new Size(463, 142);
            txtLog.TabIndex = 6;
            // 
            // panel2
            // 
            panel2.Controls.Add(btnLogin);
            panel2.Dock = DockStyle.Bottom;
            panel2.Location = new Point(2, 154);
            panel2.Name = "panel2";
            panel2.Size = new Size(463, 51);
            panel2.TabIndex = 5;
            // 
            // btnLogin
            // 
            btnLogin.BackColor = Color.Red;
            btnLogin.Cursor = Cursors.Hand;
            btnLogin.FlatStyle = FlatStyle.Flat;
            btnLogin.ForeColor = SystemColors.Window;
            btnLogin.Location = new Point(310, 10);
            btnLogin.Name = "btnLogin";
            btnLogin.Size = new Size(138, 30);
            btnLogin.TabIndex = 0;
            btnLogin.Text = "Novo Login";
            btnLogin.UseVisualStyleBackColor = false;
            btnLogin.Click += btnLogin_Click;
            // 
            // panel3
            // 
            panel3.BackColor = SystemColors.Window;
            panel3.Controls.Add(btnSelecionarCertificado);
            panel3.Controls.Add(pictureBox1);
            panel3.Dock = DockStyle.Top;
            panel3.ForeColor = SystemColors.Window;
            panel3.Location = new Point(0, 0);
            panel3.Name = "panel3";
            panel3.Size = new Size(475, 78);
            panel3.TabIndex = 3;
            // 
            // btnSelecionarCertificado
            // 
            btnSelecionarCertificado.BackColor = Color.Red;
            btnSelecionarCertificado.Cursor = Cursors.Hand;
            btnSelecionarCertificado.FlatStyle = FlatStyle.Flat;
            btnSelecionarCertificado.ForeColor = SystemColors.Window;
            btnSelecionarCertificado.Location = new Point(305, 28);
            btnSelecionarCertificado.Margin = new Padding(2);
            btnSelecionarCertificado.Name = "btnSelecionarCertificado";
            btnSelecionarCertificado.Size = new Size(158, 34);
            btnSelecionarCertificado.TabIndex = 15;
            btnSelecionarCertificado.Text = "Selecionar Certificado";
            btnSelecionarCertificado.UseVisualStyleBackColor = false;
            btnSelecionarCertificado.Click += btnSelecionarCertificado_Click;
            // 
            // pictureBox1
            // 
            pictureBox1.Image = AssinadorPelvatiaSPV2.Properties.Resources.logo;
            pictureBox1.Location = new Point(13, 13);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(163, 50);
            pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
            pictureBox1.TabIndex = 0;
            pictureBox1.TabStop = false;
            // 
            // Main
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.Window;
            ClientSize = new Size(475, 282);
            Controls.Add(panel3);
            Controls.Add(tabControl1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Margin = new Padding(2);
            MaximizeBox = false;
            Name = "Main";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Assinador PelvatiaSP";
            FormClosed += Main_FormClosed;
            Load += Main_Load;
            Shown += Main_Shown;
            tabControl1.ResumeLayout(false);
            tabPage1.ResumeLayout(false);
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            tabPage2.ResumeLayout(false);
            tabPage2.PerformLayout();
            panel2.ResumeLayout(false);
            panel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
            ResumeLayout(false);
        }

        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private TextBox txtLog;
        private Panel panel2;
        private Button btnLogin;
        private Panel panel3;
        private PictureBox pictureBox1;
        private GroupBox groupBox1;
        private Label label2;
        private Label label1;
        private TextBox txtUsuario;
        private TextBox txtSenha;
        private Button btnEnviar;
        private Button btnSelecionarCertificado;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
    }
}
