/*
 * Runs the program's PIN-prompting jobs and its config job in a background task while the test
 * thread answers the dialog by window title through Ambiente.Teclas. Afterwards each test checks
 * the reply and the ini left in the job folder. Confirming the PIN with the remember box ticked
 * stores it in the ini. Cancelling either dialog stops the run and leaves the ini exactly as it
 * was. A remembered PIN lets later runs with no display finish without prompting.
 */
using System.IO;
using System.Threading.Tasks;
using Ini;
using Xunit;

namespace ConsoleApplication1.Tests
{
    /// <summary>
    /// The PIN dialog of A3 certificates and the settings dialog, driven by keyboard on the X display.
    /// </summary>
    [Collection("Ambiente")]
    public class DialogoTests
    {
        /// <summary>
        /// Ini lines for an A3 certificate held through a CSP; the prompting tests start from them
        /// alone, and the remembered-PIN test appends to them.
        /// </summary>
        const string IniA3 = "tipoCSP=1\nnomeCSP=Token CSP";

        private readonly Ambiente ambiente;

        public DialogoTests(Ambiente ambiente)
        {
            this.ambiente = ambiente;
        }

        [Fact]
        public void A3PedeOPinEGuardaAEscolha()
        {
            string pasta = ambiente.Pasta(IniA3, Ambiente.SubjectA3);
            File.WriteAllText(Path.Combine(pasta, "dados.xml"), "<dados/>");
            // Runs in the background because the program blocks on the modal dialog until keys
            // arrive; reading Result before Teclas would wait forever, since nothing would answer
            // the dialog.
            Task<string> execucao = Task.Run(() => ambiente.Executa(pasta, "enviarps", ambiente.Url, "dados.xml", "dados.xml", "saida.xml"));
            // Types the PIN, tabs to the remember checkbox, ticks it with space, then confirms
            // with Return.
            ambiente.Teclas("Senha do certificado A3", "type 4321", "key Tab space Return");
            string saida = execucao.Result;

            IniFile ini = new IniFile(Ambiente.Ini(pasta));
            // The ini keeps the PIN in its encoded form, so the check is against that stored text
            // rather than the typed digits.
            Assert.Equal("049050051052", ini.IniReadValue("NFe", "senhaCertificado"));
            Assert.Equal("S", ini.IniReadValue("NFe", "lembrarSenha"));
            // The job still reaches the service after the prompt, as the operation named in the
            // reply shows.
            Assert.Equal("GerarNfse", Ambiente.Resposta(Path.Combine(pasta, "saida.xml"), saida).GetAttribute("operacao"));
        }

        [Fact]
        public void A3CanceladoParaAAssinatura()
        {
            string pasta = ambiente.Pasta(IniA3, Ambiente.SubjectA3);
            // Snapshot taken before the run, so the test can show that cancelling writes nothing
            // to the ini.
            string antes = File.ReadAllText(Ambiente.Ini(pasta));
            File.WriteAllText(Path.Combine(pasta, "lote.xml"), "<Lote Id=\"l1\"/>");
            Task<string> execucao = Task.Run(() => ambiente.Executa(pasta, "assina", "Lote", "lote.xml", "assinado.xml"));
            ambiente.Teclas("Senha do certificado A3", "type 4321", "key Escape");

            // Escape ends in the simplified cancellation error, and signing stops before any
            // output file is written.
            Assert.Contains("Erro Simplificado:\nOperação cancelada pelo usuário.", execucao.Result);
            Assert.False(File.Exists(Path.Combine(pasta, "assinado.xml")));
            Assert.Equal(antes, File.ReadAllText(Ambiente.Ini(pasta)));
        }

        [Fact]
        public void A3ComSenhaLembradaNaoPergunta()
        {
            // no display: showing the dialog would fail
            string pasta = ambiente.Pasta(IniA3 + "\nlembrarSenha=S\nsenhaCertificado=049050051052", Ambiente.SubjectA3);
            File.WriteAllText(Path.Combine(pasta, "dados.xml"), "<dados/>");
            string saida = ambiente.ExecutaSemTela(pasta, "enviarps", ambiente.Url, "dados.xml", "dados.xml", "saida.xml");

            // Besides finishing, the output must not contain the PIN prompt text.
            Assert.DoesNotContain("informe o PIN", saida);
            Assert.Equal("GerarNfse", Ambiente.Resposta(Path.Combine(pasta, "saida.xml"), saida).GetAttribute("operacao"));
        }

        [Fact]
        public void ConfigAbreComOsValoresEGravaNoOk()
        {
            // Starts with a city, an environment and an encoded proxy password, so the dialog
            // shows them and each edited field's new value can be told from the old one.
            string pasta = ambiente.Pasta("tipoNota=RJ\ntipoAmb=HOM\nproxySenha=099098097", Ambiente.SubjectA3);
            Task<string> execucao = Task.Run(() => ambiente.Executa(pasta, "config"));
            // certificate (the ini's), CSP (the stand-in's), PIN, remember, city (RJ -> Campinas),
            // environment (HOM -> PRD), proxy URL, user, password ("abc" -> "abc9")
            ambiente.Teclas("Configura", "key Tab Down Tab", "type 4321", "key Tab space Tab Down Tab Down Tab Tab Tab End", "type 9", "key Return");
            // Only waited on, because the result that matters is the ini, not the printed output.
            execucao.Wait();

            IniFile ini = new IniFile(Ambiente.Ini(pasta));
            Assert.Equal(Ambiente.SubjectA3, ini.IniReadValue("NFe", "nomeCertificado"));
            Assert.Equal("Stand-in CSP do token", ini.IniReadValue("NFe", "nomeCSP"));
            Assert.Equal("1", ini.IniReadValue("NFe", "tipoCSP"));
            Assert.Equal("049050051052", ini.IniReadValue("NFe", "senhaCertificado"));
            Assert.Equal("S", ini.IniReadValue("NFe", "lembrarSenha"));
            Assert.Equal("Campinas", ini.IniReadValue("NFe", "tipoNota"));
            // Only the prefix of the stored environment value is fixed by this test.
            Assert.StartsWith("PRD", ini.IniReadValue("NFe", "tipoAmb"));
            Assert.Equal("057099098097", ini.IniReadValue("NFe", "proxySenha"));
            // pastaXSD was absent from the starting ini, so saving writes it with a value of its
            // own.
            Assert.Equal("xsd", ini.IniReadValue("NFe", "pastaXSD"));

            // the next operation uses what was chosen, without asking the PIN (no display)
            File.WriteAllText(Path.Combine(pasta, "dados.xml"), "<dados/>");
            // A different job than the prompting tests, checked by its own operation name in the
            // reply.
            string saida = ambiente.ExecutaSemTela(pasta, "consultalote", ambiente.Url, "dados.xml", "dados.xml", "saida.xml");
            Assert.Equal("consultarLote", Ambiente.Resposta(Path.Combine(pasta, "saida.xml"), saida).GetAttribute("operacao"));
        }

        [Fact]
        public void ConfigCanceladoNaoGrava()
        {
            // No certificate subject is passed here, because the dialog is only navigated and then
            // dismissed.
            string pasta = ambiente.Pasta("tipoNota=RJ");
            string antes = File.ReadAllText(Ambiente.Ini(pasta));
            Task<string> execucao = Task.Run(() => ambiente.Executa(pasta, "config"));
            // Changes selections in several fields, then Escape discards all of them.
            ambiente.Teclas("Configura", "key Down Tab Tab Tab Tab Down", "key Escape");
            execucao.Wait();

            // Byte-for-byte equality: cancelling must not even rewrite the same values.
            Assert.Equal(antes, File.ReadAllText(Ambiente.Ini(pasta)));
        }
    }
}
