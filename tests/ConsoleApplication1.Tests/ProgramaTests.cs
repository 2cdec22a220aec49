/*
 * Checks how the program handles bad command lines and a certificate subject that matches nothing,
 * and tests the IniFile class directly. A usage error must print its message and then the usage
 * text, and must never reach the fatal-error path. A failed certificate lookup must leave no
 * output file.
 */
using System.IO;
using Ini;
using Xunit;

namespace ConsoleApplication1.Tests
{
    [Collection("Ambiente")]
    public class ProgramaTests
    {
        private readonly Ambiente ambiente;

        public ProgramaTests(Ambiente ambiente)
        {
            this.ambiente = ambiente;
        }

        /// <summary>
        /// The first value is the expected message and the rest become the command line, so the
        /// first row runs with no arguments at all.
        /// </summary>
        [Theory]
        [InlineData("Operação não especificada")]
        [InlineData("Operação desconhecida: Config", "Config")]
        [InlineData("Argumentos insuficientes", "assina", "InfRps", "entrada.xml")]
        [InlineData("Argumentos insuficientes", "enviarps", "http://127.0.0.1:1/", "cab.xml", "dados.xml")]
        [InlineData("Funcionalidade não implementada.", "consultaCNPJ")]
        public void ErroDeUsoMostraAMensagemEOModoDeUsar(string mensagem, params string[] argumentos)
        {
            string saida = ambiente.Executa(ambiente.Pasta(""), argumentos);

            // The blank line after the message separates it from the usage text that follows.
            Assert.Contains(mensagem + "\n\n", saida);
            Assert.Contains("Modo de usar:", saida);
            Assert.DoesNotContain("Erro Fatal", saida);
        }

        [Fact]
        public void CertificadoAusenteParaAssinaturaEServicos()
        {
            // A subject that matches no certificate, so both signing and the service job fail at
            // the certificate lookup.
            string pasta = ambiente.Pasta("", "CN=Inexistente");
            File.WriteAllText(Path.Combine(pasta, "dados.xml"), "<Lote Id=\"l1\"/>");

            Assert.Contains("Erro Simplificado:\nCertificado Digital não encontrado", ambiente.Executa(pasta, "assina", "Lote", "dados.xml", "saida.xml"));
            Assert.Contains("Erro Simplificado:\nCertificado Digital não encontrado", ambiente.Executa(pasta, "envialoterps", ambiente.Url, "dados.xml", "dados.xml", "saida.xml"));
            // Neither failed run leaves an output file.
            Assert.False(File.Exists(Path.Combine(pasta, "saida.xml")));
        }

        [Fact]
        public void IniLeVazioQuandoFaltaEGravaMantendoORestante()
        {
            string arquivo = Path.Combine(Ambiente.NovaPasta(), "teste.ini");
            IniFile ini = new IniFile(arquivo);
            // Reading from a file that does not exist yet gives an empty string rather than an
            // error.
            Assert.Equal("", ini.IniReadValue("NFe", "tipoNota"));

            ini.IniWriteValue("NFe", "tipoNota", "SP");
            ini.IniWriteValue("Outra", "tipoNota", "RJ");
            ini.IniWriteValue("NFe", "pastaXSD", "xsd");
            // Section and key differ only in case from the first write, and the read below shows
            // they replace that entry rather than adding a second one.
            ini.IniWriteValue("nfe", "TIPONOTA", "MOC");

            Assert.Equal("MOC", ini.IniReadValue("NFe", "tipoNota"));
            Assert.Equal("xsd", ini.IniReadValue("NFe", "pastaXSD"));
            // The same key in another section keeps its own value.
            Assert.Equal("RJ", ini.IniReadValue("Outra", "tipoNota"));
            // A missing key and a missing section both read as empty.
            Assert.Equal("", ini.IniReadValue("NFe", "proxyURL"));
            Assert.Equal("", ini.IniReadValue("Nenhuma", "tipoNota"));
        }
    }
}
