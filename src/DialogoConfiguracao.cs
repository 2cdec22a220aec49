/*
 * Builds a fixed-size settings dialog, fills it from the Assinatura and Configuracao singletons,
 * and writes the values back to them on OK. The constructor stacks ten labelled fields with
 * adicionaCampo, one row per call in call order, adds the two buttons and then calls
 * carregaValores. Combo selections are made by matching stored values against the listed items.
 * Cancel carries only a DialogResult, so closing through it writes nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ConsoleApplication1.model;

namespace ConsoleApplication1
{
    /// <summary>
    /// Dialogo de configuracao: abre com os valores atuais do ini e os grava no OK;
    /// Cancelar nao grava nada.
    /// </summary>
    class DialogoConfiguracao : Form
    {
        private ComboBox cmbCertificado = new ComboBox();
        private ComboBox cmbCSP = new ComboBox();
        private TextBox txtSenha = new TextBox();
        private CheckBox chkLembrarSenha = new CheckBox();
        private ComboBox cmbTipoNota = new ComboBox();
        private ComboBox cmbAmbiente = new ComboBox();
        private TextBox txtProxyURL = new TextBox();
        private TextBox txtProxyUsuario = new TextBox();
        private TextBox txtProxySenha = new TextBox();
        private TextBox txtPastaXSD = new TextBox();
        /// <summary>
        /// Top of the next row in pixels. It starts at 10 and grows by 32 per field, so the ten
        /// rows start at 10, 42, ..., 298 and the last field ends at 318, above the buttons at 335.
        /// </summary>
        private int proximaLinha = 10;

        public DialogoConfiguracao()
        {
            Text = "Configuração";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            // The height of 370 fits the button row from 335 to 360. Another field would need this
            // size and both button positions moved down by 32.
            ClientSize = new Size(520, 370);

            adicionaCampo("Certificado:", cmbCertificado);
            adicionaCampo("CSP:", cmbCSP);
            adicionaCampo("Senha do certificado:", txtSenha);
            adicionaCampo("", chkLembrarSenha);
            adicionaCampo("Cidade:", cmbTipoNota);
            adicionaCampo("Ambiente:", cmbAmbiente);
            adicionaCampo("Proxy (URL):", txtProxyURL);
            adicionaCampo("Proxy (usuário):", txtProxyUsuario);
            adicionaCampo("Proxy (senha):", txtProxySenha);
            adicionaCampo("Pasta dos XSD's:", txtPastaXSD);
            txtSenha.PasswordChar = '*';
            txtProxySenha.PasswordChar = '*';
            chkLembrarSenha.Text = "Lembrar senha";

            Button btnOk = new Button();
            btnOk.Text = "OK";
            // 350 + 75 = 425, then a 10-pixel gap, then 435 + 75 = 510, which lines both buttons
            // up with the right edge of the fields (150 + 360).
            btnOk.SetBounds(350, 335, 75, 25);
            btnOk.Click += new EventHandler(btnOk_Click);
            Button btnCancelar = new Button();
            btnCancelar.Text = "Cancelar";
            btnCancelar.SetBounds(435, 335, 75, 25);
            // There is no click handler here: this DialogResult alone closes a modal dialog
            // without touching the settings.
            btnCancelar.DialogResult = DialogResult.Cancel;
            Controls.Add(btnOk);
            Controls.Add(btnCancelar);
            AcceptButton = btnOk;
            CancelButton = btnCancelar;

            carregaValores();
        }

        /// <summary>
        /// Places the label at x 10, width 140, 3 pixels below the row top so its text lines up
        /// with the field. Places the field at x 150, width 360, then moves proximaLinha to the
        /// next row.
        /// </summary>
        private void adicionaCampo(string rotulo, Control campo)
        {
            Label label = new Label();
            label.Text = rotulo;
            label.SetBounds(10, proximaLinha + 3, 140, 20);
            campo.SetBounds(150, proximaLinha, 360, 20);
            // DropDownList stops free typing, so SelectedItem is always a listed item or null.
            if (campo is ComboBox) ((ComboBox)campo).DropDownStyle = ComboBoxStyle.DropDownList;
            Controls.Add(label);
            Controls.Add(campo);
            proximaLinha += 32;
        }

        private void carregaValores()
        {
            Assinatura assinatura = Assinatura.instance();
            Configuracao configuracao = Configuracao.instance();

            foreach (string certificado in assinatura.obterListaRepositorios()) cmbCertificado.Items.Add(certificado);
            cmbCertificado.SelectedItem = assinatura.getNomeCertificado();

            // The items are the ProviderNameType objects themselves, shown through Name;
            // btnOk_Click reads the selection back with a cast.
            cmbCSP.DisplayMember = "Name";
            string nomeCSP = assinatura.getProvedorCSP();
            foreach (ProviderNameType csp in assinatura.obterListaCSPs())
            {
                cmbCSP.Items.Add(csp);
                // Matching is by name only; if two providers share a name, the later one stays
                // selected.
                if (csp.Name == nomeCSP) cmbCSP.SelectedItem = csp;
            }

            txtSenha.Text = assinatura.getSenhaCertificado();
            chkLembrarSenha.Checked = configuracao.getLembrarSenha();

            foreach (TipoNota tipo in Enum.GetValues(typeof(TipoNota))) cmbTipoNota.Items.Add(tipo);
            cmbTipoNota.SelectedItem = configuracao.getTipoNota();

            // getTipoAmbiente le as tres primeiras letras do valor gravado
            string tipoAmbiente = configuracao.getTipoAmbiente();
            // Each option starts with a three-letter code and a space, and the option whose prefix
            // equals the stored code plus a space is selected. For example, PRD picks the second
            // option; with no match nothing is selected.
            foreach (string ambiente in new string[] { "HOM - Homologação", "PRD - Produção" })
            {
                cmbAmbiente.Items.Add(ambiente);
                if (ambiente.StartsWith(tipoAmbiente + " ")) cmbAmbiente.SelectedItem = ambiente;
            }

            txtProxyURL.Text = configuracao.getProxyURL();
            txtProxyUsuario.Text = configuracao.getProxyUsuario();
            txtProxySenha.Text = configuracao.getProxySenha();
            txtPastaXSD.Text = configuracao.getPastaXSD();
        }

        /// <summary>
        /// The certificate and ambiente are written only when something is selected, so an
        /// unmatched stored value is kept rather than cleared. All other fields are always written,
        /// and setting DialogResult to OK at the end closes the modal dialog.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            Assinatura assinatura = Assinatura.instance();
            Configuracao configuracao = Configuracao.instance();

            if (cmbCertificado.SelectedItem != null) assinatura.setNomeCertificado((string)cmbCertificado.SelectedItem);
            ProviderNameType csp = cmbCSP.SelectedItem as ProviderNameType;
            if (csp != null)
            {
                configuracao.setNomeCSP(csp.Name);
                configuracao.setTipoCSP(csp.Type);
            }
            assinatura.setSenhaCertificado(txtSenha.Text);
            configuracao.setLembrarSenha(chkLembrarSenha.Checked);
            configuracao.setTipoNota((TipoNota)cmbTipoNota.SelectedItem);
            // The full option text is stored, e.g. "HOM - Homologação", and carregaValores matches
            // on its code.
            if (cmbAmbiente.SelectedItem != null) configuracao.setTipoAmbiente((string)cmbAmbiente.SelectedItem);
            configuracao.setProxyURL(txtProxyURL.Text);
            configuracao.setProxyUsuario(txtProxyUsuario.Text);
            configuracao.setProxySenha(txtProxySenha.Text);
            configuracao.setPastaXSD(txtPastaXSD.Text);

            DialogResult = DialogResult.OK;
        }
    }
}
