/*
 * Runs every web-service job for each city setting against the test server at ambiente.Url. The
 * server describes each request it received in an XML reply, and the tests check its operation,
 * namespace, path, parameters and data. Verifica is the common path: it runs the job through
 * Ambiente.Chama and compares the reply with the Servicos entry for the expected service. Servicos
 * is keyed by service rather than by city, so a job may route one city to another city's service.
 * Cases with their own payloads, such as the SP queries that are signed first, check the sent
 * message themselves.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Xunit;

namespace ConsoleApplication1.Tests
{
    /// <summary>
    /// Each web-service job against the stand-in: the reply must come from the right service and
    /// operation and carry back the header and data that the program read from its files.
    /// </summary>
    [Collection("Ambiente")]
    public class ServicoTests
    {
        /// <summary>
        /// The exact header text expected back in the header parameter of the services that take
        /// one.
        /// </summary>
        const string Cabecalho = "<cabecalho versao=\"1\"><versaoDados>1</versaoDados></cabecalho>";
        /// <summary>
        /// Holds a line break and an escaped ampersand, so any reformatting or re-escaping on the
        /// way to the service makes the exact comparison fail.
        /// </summary>
        const string Dados = "<Pedido>\n  <Numero>42 &amp; 43</Numero>\n</Pedido>";

        // namespace, header parameter (null: the service takes no header) and data parameter of each service
        static readonly Dictionary<string, string[]> Servicos = new Dictionary<string, string[]>
        {
            { "BH", new[] { "http://ws.bhiss.pbh.gov.br", "nfseCabecMsg", "nfseDadosMsg" } },
            { "SP", new[] { "http://www.prefeitura.sp.gov.br/nfe", null, "MensagemXML" } },
            { "RJ", new[] { "http://notacarioca.rio.gov.br/", null, "inputXML" } },
            { "Campinas", new[] { "http://proces.wsnfe2.dsfnet.com.br", null, "mensagemXml" } },
            { "MOC", new[] { "http://tempuri.org/", null, "xmlEnvio" } },
            { "NL", new[] { "http://www.e-nfs.com.br", "Nfsecabecmsg", "Nfsedadosmsg" } },
        };

        private readonly Ambiente ambiente;

        public ServicoTests(Ambiente ambiente)
        {
            this.ambiente = ambiente;
        }

        /// <summary>
        /// Runs the job for the city (empty: no tipoNota in the ini, which means BH) and checks the reply.
        /// </summary>
        private XmlElement Verifica(string job, string cidade, string servico, string operacao, string dados = Dados)
        {
            // The production environment is fixed here, and an empty city leaves tipoNota blank.
            XmlElement resposta = ambiente.Chama("tipoNota=" + cidade + "\ntipoAmb=PRD", job, Cabecalho, dados);
            // Looked up by the expected service, not by the city, so the NFSE query for RJ is
            // checked against BH's entry.
            string[] servicoEsperado = Servicos[servico];
            Assert.Equal(operacao, resposta.GetAttribute("operacao"));
            Assert.Equal(servicoEsperado[0], resposta.GetAttribute("namespace"));
            Assert.Equal("/nfse", resposta.GetAttribute("url"));
            // Services without a header parameter have null in slot 1 and skip this check.
            if (servicoEsperado[1] != null) Assert.Equal(Cabecalho, Ambiente.Parametro(resposta, servicoEsperado[1]));
            if (servico == "SP") Assert.Equal("1", Ambiente.Parametro(resposta, "VersaoSchema"));
            // An exact parameter count, so no extra parameter goes unnoticed: BH gives 1 + 1 + 0 =
            // 2, SP gives 1 + 0 + 1 = 2 and RJ gives 1 + 0 + 0 = 1.
            Assert.Equal(1 + (servicoEsperado[1] != null ? 1 : 0) + (servico == "SP" ? 1 : 0), resposta.SelectNodes("Parametro").Count);
            // Custom payloads may be signed before sending, so only the default data is compared
            // here and callers inspect their own.
            if (dados == Dados) Assert.Equal(Dados, Ambiente.Parametro(resposta, servicoEsperado[2]));
            return resposta;
        }

        [Theory]
        [InlineData("", "BH", "GerarNfse")]
        [InlineData("SP", "SP", "EnvioRPS")]
        [InlineData("RJ", "RJ", "GerarNfse")]
        [InlineData("MOC", "MOC", "RecepcionarLoteRps")]
        [InlineData("NL", "NL", "A24_GerarNfse.Execute")]
        public void EnviaRps(string cidade, string servico, string operacao)
        {
            Verifica("enviarps", cidade, servico, operacao);
        }

        [Theory]
        [InlineData("BH", "BH", "RecepcionarLoteRps")]
        [InlineData("RJ", "RJ", "RecepcionarLoteRps")]
        [InlineData("SP", "SP", "EnvioLoteRPS")]
        [InlineData("Campinas", "Campinas", "enviar")]
        [InlineData("MOC", "MOC", "RecepcionarLoteRps")]
        [InlineData("NL", "NL", "A24_RecepcionarLoteRps.Execute")]
        public void EnviaLoteRps(string cidade, string servico, string operacao)
        {
            // Unlike EnviaRps, this job also has a Campinas row.
            Verifica("envialoterps", cidade, servico, operacao);
        }

        [Fact]
        public void EnviaLoteRpsSincronoSoParaNL()
        {
            // Only NL is expected to answer this job; the second run shows that BH with the same
            // job produces no reply file.
            Verifica("envialoterpssincrono", "NL", "NL", "A24_RecepcionarLoteRpsSincrono.Execute");

            string pasta = ambiente.Pasta("tipoNota=BH");
            File.WriteAllText(Path.Combine(pasta, "dados.xml"), Dados);
            // The printed output is not checked; the missing file is the evidence.
            ambiente.Executa(pasta, "envialoterpssincrono", ambiente.Url, "dados.xml", "dados.xml", "saida.xml");
            Assert.False(File.Exists(Path.Combine(pasta, "saida.xml")));
        }

        [Theory]
        [InlineData("BH", "BH", "ConsultarSituacaoLoteRps")]
        [InlineData("RJ", "RJ", "ConsultarSituacaoLoteRps")]
        [InlineData("MOC", "MOC", "ConsultarSituacaoLoteRps")]
        public void ConsultaSituacao(string cidade, string servico, string operacao)
        {
            Verifica("consultasituacao", cidade, servico, operacao);
        }

        [Fact]
        public void ConsultaSituacaoSPAssinaAntes()
        {
            // An SP status query on lot 7, which must arrive signed with its content kept.
            XmlElement resposta = Verifica("consultasituacao", "SP", "SP", "ConsultaInformacoesLote",
                "<p1:PedidoInformacoesLote xmlns:p1=\"http://www.prefeitura.sp.gov.br/nfe\"><Cabecalho Versao=\"1\"><NumeroLote>7</NumeroLote></Cabecalho></p1:PedidoInformacoesLote>");
            XmlDocument enviado = new XmlDocument();
            enviado.LoadXml(Ambiente.Parametro(resposta, "MensagemXML"));
            // Exactly one signature that validates, so it is neither missing nor applied twice.
            Assert.Equal(1, Ambiente.AssinaturasValidas(enviado));
            Assert.Equal("7", enviado.SelectSingleNode("//NumeroLote").InnerText);
        }

        [Theory]
        [InlineData("RJ")]
        [InlineData("NL")]
        public void ConsultaSituacaoNFSEPeloServicoDeBH(string cidade)
        {
            // Both cities are routed to BH's service for this query.
            Verifica("consultasituacaoNFSE", cidade, "BH", "ConsultarNfsePorRps");
        }

        [Fact]
        public void ConsultaSituacaoNFSEDeNL()
        {
            // The job name alone selects the NL service, even though the ini names BH.
            Verifica("consultasituacaoNFSE_NL", "BH", "NL", "A24_ConsultarNfsePorRps.Execute");
        }

        [Theory]
        [InlineData("BH", "BH", "ConsultarLoteRps")]
        [InlineData("RJ", "RJ", "ConsultarLoteRps")]
        [InlineData("Campinas", "Campinas", "consultarLote")]
        [InlineData("MOC", "MOC", "ConsultarLoteRps")]
        [InlineData("NL", "NL", "A24_ConsultarLoteRps.Execute")]
        public void ConsultaLote(string cidade, string servico, string operacao)
        {
            Verifica("consultalote", cidade, servico, operacao);
        }

        /// <summary>
        /// Both lot-query roots map to ConsultaLote and the NF-e query root maps to ConsultaNFe, so
        /// the root name chooses the SP operation.
        /// </summary>
        [Theory]
        [InlineData("p1:PedidoConsultaLote", "ConsultaLote")]
        [InlineData("p1:PedidoConsultaNFePeriodo", "ConsultaLote")]
        [InlineData("p1:PedidoConsultaNFe", "ConsultaNFe")]
        public void ConsultaLoteSPAssinaEEscolheAOperacao(string raiz, string operacao)
        {
            XmlElement resposta = Verifica("consultalote", "SP", "SP", operacao,
                "<" + raiz + " xmlns:p1=\"http://www.prefeitura.sp.gov.br/nfe\"><Cabecalho Versao=\"1\"/></" + raiz + ">");
            XmlDocument enviado = new XmlDocument();
            enviado.LoadXml(Ambiente.Parametro(resposta, "MensagemXML"));
            // The root keeps its prefixed name after signing.
            Assert.Equal(raiz, enviado.DocumentElement.Name);
            Assert.Equal(1, Ambiente.AssinaturasValidas(enviado));
            // signed once: only the root whose whole name matches
            string pasta = Path.GetDirectoryName(new System.Uri(resposta.OwnerDocument.BaseURI).LocalPath);
            Assert.False(File.Exists(Path.Combine(pasta, "dados.assinado.assinado.xml")));
        }

        [Theory]
        [InlineData("BH", "BH", "CancelarNfse")]
        [InlineData("RJ", "RJ", "CancelarNfse")]
        [InlineData("SP", "SP", "CancelamentoNFe")]
        [InlineData("Campinas", "Campinas", "cancelar")]
        [InlineData("MOC", "MOC", "CancelarNfse")]
        [InlineData("NL", "NL", "A24_CancelarNfse.Execute")]
        public void Cancela(string cidade, string servico, string operacao)
        {
            Verifica("cancela", cidade, servico, operacao);
        }

        /// <summary>
        /// Case is ignored for the accepted values, as the lower-case hom row shows; any other
        /// value stops the job before a reply is written.
        /// </summary>
        [Theory]
        [InlineData("hom", true)]
        [InlineData("PRD", true)]
        [InlineData("Teste", false)]
        public void CampinasSoComAmbienteHomOuPrd(string ambienteCampinas, bool aceito)
        {
            string pasta = ambiente.Pasta("tipoNota=Campinas\ntipoAmb=" + ambienteCampinas);
            File.WriteAllText(Path.Combine(pasta, "dados.xml"), Dados);
            string saida = ambiente.Executa(pasta, "envialoterps", ambiente.Url, "dados.xml", "dados.xml", "saida.xml");

            // Accepted environments produce the reply file; the rejected one must not.
            Assert.Equal(aceito, File.Exists(Path.Combine(pasta, "saida.xml")));
            if (!aceito) Assert.Contains("Erro Simplificado:\nNão foi encontrado um valor válido para o tipo ambiente!", saida);
        }

        [Fact]
        public void ProxyDoIni()
        {
            // the proxy's address, user and password, the password stored encoded
            string pasta = ambiente.Pasta("proxyURL=" + ambiente.Url.Replace("/nfse", "/") + "\nproxyUsuario=fulano\nproxySenha=111100101114103101115");
            File.WriteAllText(Path.Combine(pasta, "dados.xml"), Dados);
            // a host that is not local, so that the proxy is not bypassed; only the stand-in, as proxy, sees it
            string saida = ambiente.Executa(pasta, "enviarps", "http://nfse.exemplo.invalid/nfse", "dados.xml", "dados.xml", "saida.xml");

            XmlElement resposta = Ambiente.Resposta(Path.Combine(pasta, "saida.xml"), saida);
            // The proxy address is the test server's root, so the full target URL arriving there
            // shows the request went through it as a proxy.
            Assert.Equal("http://nfse.exemplo.invalid/nfse", resposta.GetAttribute("url"));
            // The credentials arrive as user and password joined by a colon, with the stored
            // password decoded.
            Assert.Equal("fulano:segredo", resposta.GetAttribute("proxy"));
            Assert.Equal("GerarNfse", resposta.GetAttribute("operacao"));
        }
    }
}
