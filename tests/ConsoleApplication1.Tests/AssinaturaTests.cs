using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using Xunit;

namespace ConsoleApplication1.Tests
{
    [Collection("Ambiente")]
    public class AssinaturaTests
    {
        /// <summary>
        /// {0} fills both the Id and the Numero, so formatting with 1 and 2 gives InfRps elements
        /// rps1 and rps2.
        /// </summary>
        const string InfRps = "<InfRps Id=\"rps{0}\"><IdentificacaoRps><Numero>{0}</Numero><Serie>A</Serie><Tipo>1</Tipo></IdentificacaoRps>"
            + "<DataEmissao>2026-12-14T10:00:00</DataEmissao><NaturezaOperacao>1</NaturezaOperacao><OptanteSimplesNacional>2</OptanteSimplesNacional>"
            + "<IncentivadorCultural>2</IncentivadorCultural><Status>1</Status><Servico><Valores><ValorServicos>100.00</ValorServicos>"
            + "<IssRetido>2</IssRetido></Valores><ItemListaServico>01.01</ItemListaServico><Discriminacao>Software</Discriminacao>"
            + "<CodigoMunicipio>3106200</CodigoMunicipio></Servico><Prestador><Cnpj>12345678000199</Cnpj></Prestador></InfRps>";
        /// <summary>
        /// Together with its own Id, the batch carries three elements with an Id: lote1, rps1 and
        /// rps2. That is why the batch tests expect three signatures.
        /// </summary>
        static readonly string LoteRps = "<LoteRps Id=\"lote1\"><NumeroLote>1</NumeroLote><Cnpj>12345678000199</Cnpj><InscricaoMunicipal>0123456</InscricaoMunicipal>"
            + "<QuantidadeRps>2</QuantidadeRps><ListaRps><Rps>" + string.Format(InfRps, 1) + "</Rps><Rps>" + string.Format(InfRps, 2) + "</Rps></ListaRps></LoteRps>";
        /// <summary>
        /// Lote and Rps hold the same batch under different roots; the enviocompleto theory expects
        /// them to reach RecepcionarLoteRps and GerarNfse respectively.
        /// </summary>
        static readonly string Lote = "<EnviarLoteRpsEnvio xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" + LoteRps + "</EnviarLoteRpsEnvio>";
        static readonly string Rps = "<GerarNfseEnvio xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" + LoteRps + "</GerarNfseEnvio>";
        // SP signs these 86 characters of the RPS with RSA-SHA1
        const string LoteSP = "<PedidoEnvioLoteRPS><Cabecalho Versao=\"1\"/><RPS><ChaveRPS><InscricaoPrestador>{0}</InscricaoPrestador><SerieRPS>A</SerieRPS>"
            + "<NumeroRPS>1</NumeroRPS></ChaveRPS><DataEmissao>2026-12-14</DataEmissao><StatusRPS>N</StatusRPS><TributacaoRPS>T</TributacaoRPS>"
            + "<ValorServicos>100.00</ValorServicos><ValorDeducoes>0</ValorDeducoes><CodigoServico>1234</CodigoServico><ISSRetido>false</ISSRetido>"
            + "<CPFCNPJTomador><CNPJ>12345678000199</CNPJ></CPFCNPJTomador></RPS></PedidoEnvioLoteRPS>";
        /// <summary>
        /// The string is built from fixed-width fields. The 8-digit inscription comes first, then
        /// the series padded to 5 and the number padded to 12. ValorServicos follows in cents over
        /// 15 digits (100.00 gives 000000000010000), then zero deductions and code 01234. The
        /// tomador CNPJ ends it.
        /// </summary>
        const string StringSP = "12345678A    00000000000120261214TNN00000000001000000000000000000001234212345678000199";
        // Campinas sends the SHA-1 of these 94 characters as the RPS signature
        const string LoteCampinas = "<ns1:ReqEnvioLoteRPS xmlns:ns1=\"http://localhost:8080/WsNFe2/lote\"><Lote Id=\"lote1\"><RPS Id=\"rps1\">"
            + "<InscricaoMunicipalPrestador>{0}</InscricaoMunicipalPrestador><SerieRPS>NF</SerieRPS><NumeroRPS>7</NumeroRPS>"
            + "<DataEmissaoRPS>2026-12-14T10:00:00</DataEmissaoRPS><SituacaoRPS>N</SituacaoRPS><TipoRecolhimento>A</TipoRecolhimento>"
            + "<Tributacao>T</Tributacao><CodigoAtividade>412040000</CodigoAtividade><CPFCNPJTomador>12345678000199</CPFCNPJTomador>"
            + "<Itens><Item><ValorTotal>100.5</ValorTotal></Item></Itens></RPS></Lote></ns1:ReqEnvioLoteRPS>";
        /// <summary>
        /// Items minus deductions and the deductions come as two 15-digit cent fields. 100.5 with
        /// no deductions gives 000000000010050 and 000000000000000.
        /// </summary>
        const string StringCampinas = "00012345678NF   00000000000720261214T NN000000000010050000000000000000041204000012345678000199";
        /// <summary>
        /// The cancellation signs the 8-digit inscription followed by the NFe number padded to 12
        /// digits; 42 gives 12345678000000000042.
        /// </summary>
        const string CancelamentoSP = "<PedidoCancelamentoNFe><Cabecalho Versao=\"1\"/><Detalhe><ChaveNFe><InscricaoPrestador>12345678</InscricaoPrestador>"
            + "<NumeroNFe>{0}</NumeroNFe></ChaveNFe></Detalhe></PedidoCancelamentoNFe>";
        const string CancelamentoBH = "<CancelarNfseEnvio xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><Pedido><InfPedidoCancelamento Id=\"canc1\">"
            + "<IdentificacaoNfse><Numero>42</Numero></IdentificacaoNfse></InfPedidoCancelamento></Pedido></CancelarNfseEnvio>";

        private readonly Ambiente ambiente;

        public AssinaturaTests(Ambiente ambiente)
        {
            this.ambiente = ambiente;
        }

        private static XmlDocument Carrega(string arquivo)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(arquivo);
            return doc;
        }

        /// <summary>
        /// Runs a web-service job on dados.xml; returns the reply and the data that reached the stand-in.
        /// </summary>
        private XmlDocument Envia(string ini, string job, string dados, out XmlElement resposta, string arquivo = "dados.xml")
        {
            resposta = ambiente.Chama(ini, job, "<cabecalho/>", dados, arquivo);
            XmlDocument enviado = new XmlDocument();
            enviado.LoadXml(resposta.LastChild.InnerText);
            return enviado;
        }

        private bool AssinadoPeloCertificado(string texto, string assinaturaBase64)
        {
            // Pasta writes SubjectA1 into the ini by default, so the program signs with this
            // certificate; its public key from the pfx checks the SHA-1 signature over the ASCII
            // bytes.
            RSACryptoServiceProvider chave = (RSACryptoServiceProvider)new X509Certificate2(ambiente.PfxA1, "1234").PublicKey.Key;
            return chave.VerifyData(Encoding.ASCII.GetBytes(texto), new SHA1CryptoServiceProvider(), Convert.FromBase64String(assinaturaBase64));
        }

        /// <summary>
        /// The test runs two cases. With InfRps named, each of the two Id-bearing InfRps gets a
        /// signature appended as the last child of its Rps. A Pedido without Id is signed whole,
        /// with an empty Reference URI and the Signature as the root's last child.
        /// </summary>
        [Fact]
        public void AssinaCadaElementoComIdOuODocumentoInteiro()
        {
            string pasta = ambiente.Pasta("");
            File.WriteAllText(Path.Combine(pasta, "lote.xml"), Lote);
            ambiente.Executa(pasta, "assina", "InfRps", "lote.xml", "assinado.xml");
            XmlDocument assinado = Carrega(Path.Combine(pasta, "assinado.xml"));
            Assert.Equal(2, Ambiente.AssinaturasValidas(assinado));
            Assert.All(assinado.GetElementsByTagName("Rps").Cast<XmlElement>(), rps => Assert.Equal("Signature", rps.LastChild.LocalName));

            File.WriteAllText(Path.Combine(pasta, "sem-id.xml"), "<Pedido><Numero>1</Numero></Pedido>");
            ambiente.Executa(pasta, "assina", "Pedido", "sem-id.xml", "sem-id-assinado.xml");
            XmlDocument semId = Carrega(Path.Combine(pasta, "sem-id-assinado.xml"));
            Assert.Equal(1, Ambiente.AssinaturasValidas(semId));
            Assert.Equal("Signature", semId.DocumentElement.LastChild.LocalName);
            Assert.Equal("", ((XmlElement)semId.GetElementsByTagName("Reference", "http://www.w3.org/2000/09/xmldsig#")[0]).GetAttribute("URI"));
        }

        [Theory]
        [InlineData(true, "RecepcionarLoteRps")]
        [InlineData(false, "GerarNfse")]
        public void EnvioCompletoAssinaValidaEEnvia(bool lote, string operacao)
        {
            XmlElement resposta;
            XmlDocument enviado = Envia("", "enviocompleto", lote ? Lote : Rps, out resposta);

            Assert.Equal(operacao, resposta.GetAttribute("operacao"));
            // The header file was just <cabecalho/>, and it must arrive unchanged as the
            // nfseCabecMsg parameter.
            Assert.Equal("<cabecalho/>", Ambiente.Parametro(resposta, "nfseCabecMsg"));
            Assert.Equal(3, Ambiente.AssinaturasValidas(enviado));
            Assert.Equal("Signature", enviado.DocumentElement.LastChild.LocalName);
        }

        [Fact]
        public void EnvioCompletoInvalidoParaAntesDoEnvio()
        {
            string pasta = ambiente.Pasta("");
            // Dropping Cnpj leaves InscricaoMunicipal where the schema expects Cnpj. Validation
            // must report exactly that one error, and the program must write no output file.
            File.WriteAllText(Path.Combine(pasta, "lote.xml"), Lote.Replace("<Cnpj>12345678000199</Cnpj><Inscricao", "<Inscricao"));
            string saida = ambiente.Executa(pasta, "enviocompleto", ambiente.Url, "lote.xml", "lote.xml", "saida.xml");

            Assert.Contains("Erro Simplificado:\nValidacao de XSD: 1 Erro(s):\n----\n\t\t", saida);
            Assert.Contains("InscricaoMunicipal", saida);
            Assert.False(File.Exists(Path.Combine(pasta, "saida.xml")));
        }

        /// <summary>
        /// 100.00 and 100 must produce the same 86-character string, so the value field is in cents
        /// either way.
        /// </summary>
        [Theory]
        [InlineData("100.00")]
        [InlineData("100")]
        public void EnvioCompletoSPAssinaCadaRpsEOPedido(string valorServicos)
        {
            XmlElement resposta;
            XmlDocument enviado = Envia("tipoNota=SP", "enviocompleto", string.Format(LoteSP, "12345678").Replace("100.00", valorServicos), out resposta);

            Assert.Equal("EnvioLoteRPS", resposta.GetAttribute("operacao"));
            Assert.True(AssinadoPeloCertificado(StringSP, enviado.SelectSingleNode("//RPS/Assinatura").InnerText));
            Assert.Equal(1, Ambiente.AssinaturasValidas(enviado));
        }

        [Theory]
        [InlineData("<Itens><Item><ValorTotal>100.5</ValorTotal></Item></Itens>", "000000000010050000000000000000")]
        [InlineData("<Itens><Item><ValorTotal>100</ValorTotal></Item><Item><ValorTotal>20.5</ValorTotal></Item></Itens><Deducoes>"
            + "<Deducao><ValorDeduzir>10</ValorDeduzir></Deducao><Deducao><ValorDeduzir>10</ValorDeduzir></Deducao></Deducoes>", "000000000010050000000000002000")]
        public void EnvioCompletoCampinasUsaOHashDoRps(string itens, string valores)
        {
            XmlElement resposta;
            string lote = string.Format(LoteCampinas, "12345678").Replace("<Itens><Item><ValorTotal>100.5</ValorTotal></Item></Itens>", itens);
            XmlDocument enviado = Envia("tipoNota=Campinas\ntipoAmb=PRD", "enviocompleto", lote, out resposta);

            Assert.Equal("enviar", resposta.GetAttribute("operacao"));
            string texto = StringCampinas.Replace("000000000010050000000000000000", valores);
            // The expected Assinatura is the lower-case hex SHA-1 of the ASCII string, with the
            // separators that BitConverter adds removed.
            string hash = BitConverter.ToString(new SHA1CryptoServiceProvider().ComputeHash(Encoding.ASCII.GetBytes(texto))).Replace("-", "").ToLower();
            Assert.Equal(hash, enviado.SelectSingleNode("//RPS/Assinatura").InnerText);
            Assert.Equal(1, Ambiente.AssinaturasValidas(enviado));
        }

        /// <summary>
        /// Each case makes one fixed-width field longer than its width. SP inscription 9 instead of
        /// 8 digits, Campinas 12 instead of 11, cancellation inscription 13 instead of 8. The built
        /// string then misses 86, 94 or 20 characters, the program stops with that error and writes
        /// no output.
        /// </summary>
        [Theory]
        [InlineData("SP", "enviocompleto", LoteSP, "123456789", "difere de 86")]
        [InlineData("Campinas", "enviocompleto", LoteCampinas, "123456789012", "difere de 94")]
        [InlineData("SP", "cancelamentocompleto", CancelamentoSP, "1234567890123", "difere de 20")]
        public void AssinaturaSPRecusaCampoForaDoTamanho(string cidade, string job, string modelo, string campo, string erro)
        {
            string pasta = ambiente.Pasta("tipoNota=" + cidade + "\ntipoAmb=PRD");
            File.WriteAllText(Path.Combine(pasta, "dados.xml"), string.Format(modelo, campo));
            string saida = ambiente.Executa(pasta, job, ambiente.Url, "dados.xml", "dados.xml", "saida.xml");

            Assert.Contains("Erro Simplificado:\nErro interno ao montar", saida);
            Assert.Contains(erro, saida);
            Assert.False(File.Exists(Path.Combine(pasta, "saida.xml")));
        }

        [Fact]
        public void TesteEnvioAssinaComoLote()
        {
            XmlElement resposta;
            XmlDocument enviado = Envia("tipoNota=RJ", "testeenvio", Lote, out resposta);

            Assert.Equal("TesteEnvioLoteRPS", resposta.GetAttribute("operacao"));
            // The RJ test job signs the data like a batch, giving the same three signatures as
            // Lote.
            Assert.Equal(3, Ambiente.AssinaturasValidas(enviado));
        }

        [Fact]
        public void CancelamentoCompletoSPEmDoisPassos()
        {
            XmlElement resposta;
            XmlDocument enviado = Envia("tipoNota=SP", "cancelamentocompleto", string.Format(CancelamentoSP, "42"), out resposta, "canc.XML");

            Assert.Equal("CancelamentoNFe", resposta.GetAttribute("operacao"));
            // The first step checks the RSA-SHA1 string signature in AssinaturaCancelamento. The
            // second checks the XML-DSig signature over the whole request.
            Assert.True(AssinadoPeloCertificado("12345678000000000042", enviado.SelectSingleNode("//Detalhe/AssinaturaCancelamento").InnerText));
            Assert.Equal(1, Ambiente.AssinaturasValidas(enviado));
        }

        [Fact]
        public void CancelamentoCompletoAssinaOPedido()
        {
            XmlElement resposta;
            XmlDocument enviado = Envia("", "cancelamentocompleto", CancelamentoBH, out resposta);

            Assert.Equal("CancelarNfse", resposta.GetAttribute("operacao"));
            Assert.Equal(1, Ambiente.AssinaturasValidas(enviado));
            // With the shipped ini's tipoNota, the request goes to CancelarNfse, and the signature
            // is appended inside Pedido after InfPedidoCancelamento.
            Assert.Equal("Signature", enviado.SelectSingleNode("//*[local-name()='Pedido']").LastChild.LocalName);
        }
    }
}
