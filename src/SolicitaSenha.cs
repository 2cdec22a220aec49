/*
 * Modal dialog that asks for the token PIN and whether to remember it. Pressing OK passes the
 * typed PIN to Assinatura.instance().setSenhaCertificado and the checkbox state to
 * Configuracao.instance().setLembrarSenha, then closes the dialog with DialogResult.OK. Cancel
 * closes it with DialogResult.Cancel and stores neither value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ConsoleApplication1.view
{
    /// <summary>
    /// Pede o PIN do token (certificado A3) e se ele deve ser lembrado.
    /// </summary>
    class SolicitaSenha : Form
    {
        private TextBox txtSenha = new TextBox();
        private CheckBox chkLembrarSenha = new CheckBox();

        public SolicitaSenha()
        {
            Text = "Senha do certificado A3";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(280, 110);

            Label lblSenha = new Label();
            lblSenha.Text = "PIN do token:";
            lblSenha.SetBounds(10, 13, 90, 20);
            txtSenha.PasswordChar = '*';
            txtSenha.SetBounds(100, 10, 170, 20);
            chkLembrarSenha.Text = "Lembrar senha";
            chkLembrarSenha.SetBounds(100, 40, 170, 20);

            Button btnOk = new Button();
            btnOk.Text = "OK";
            btnOk.SetBounds(110, 75, 75, 25);
            // OK has no DialogResult of its own, so the form stays open until btnOk_Click has
            // stored both values and set the result itself.
            btnOk.Click += new EventHandler(btnOk_Click);
            Button btnCancelar = new Button();
            btnCancelar.Text = "Cancelar";
            btnCancelar.SetBounds(195, 75, 75, 25);
            // Cancel has no click handler; its DialogResult alone closes the form, so the PIN and
            // the checkbox are left unsaved.
            btnCancelar.DialogResult = DialogResult.Cancel;

            Controls.AddRange(new Control[] { lblSenha, txtSenha, chkLembrarSenha, btnOk, btnCancelar });
            // Enter triggers the OK path and Escape triggers the Cancel path.
            AcceptButton = btnOk;
            CancelButton = btnCancelar;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            Assinatura.instance().setSenhaCertificado(txtSenha.Text);
            Configuracao.instance().setLembrarSenha(chkLembrarSenha.Checked);
            // Setting DialogResult is what closes the form when it is shown with ShowDialog.
            DialogResult = DialogResult.OK;
        }
    }
}
