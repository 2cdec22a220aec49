using System;
using System.IO;
using System.Text.RegularExpressions;

namespace ConsoleApplication1
{
    /// <summary>
    /// Single entry point that picks the city service, signs files when needed, and moves each
    /// request and reply through files.
    /// </summary>
    class FachadaServicoNFSe
    {
        private static FachadaServicoNFSe _instance;

        private FachadaServicoNFSe(){}

        /// <summary>
        /// Lazily created singleton; the null check has no lock, so concurrent first calls could
        /// create two instances.
        /// </summary>
        public static FachadaServicoNFSe instance()
        {
            if (_instance == null)
            {
                _instance = new FachadaServicoNFSe();
            }

            return _instance;
        }

        /// <summary>
        /// Envia rps, versão síncrona.
        /// </summary>
        /// <param name="strUrl">endereco do webserver</param>
        /// <param name="arqCabecalho">arquivo Cabecalho a ser enviado</param>
        /// <param name="arqLote">arquivo Lote a ser enviado (template)</param>
        /// <param name="arqSaida">arquivo de retorno a ser gerado</param>
        public void enviarps(String strUrl, String arqCabecalho, String arqLote, String arqSaida)
        {
            // The city comes from the configuration. A city with no case here, such as Campinas,
            // falls through silently: nothing is sent and no output file is written.
            switch (Configuracao.instance().getTipoNota())
            {
                case TipoNota.BH:
                    processa(new EnvioRPS(), strUrl, arqCabecalho,
                            arqLote, arqSaida);
                    break;
                case TipoNota.SP:
                    processa(new EnvioRPS_SP(), strUrl, arqCabecalho,
                           arqLote, arqSaida);
                    break;
                case TipoNota.RJ:
                    processa(new EnvioRPS_RJ(), strUrl, arqCabecalho,
                            arqLote, arqSaida);
                    break;
                case TipoNota.MOC:
                    processa(new EnvioLoteRPSMOC(), strUrl, arqCabecalho,
                            arqLote, arqSaida);
                    break;
                case TipoNota.NL:
                    processa(new EnvioRPSNovaLima(), strUrl, arqCabecalho,
                            arqLote, arqSaida);
                    break;
            }

        }

        /// <summary>
        /// Envia lote de rps (assincrono).
        /// </summary>
        /// <param name="strUrl">endereco do webserver</param>
        /// <param name="arqCabecalho">arquivo Cabecalho a ser enviado</param>
        /// <param name="arqLote">arquivo Lote a ser enviado</param>
        /// <param name="arqSaida">arquivo de retorno a ser gerado</param>
        public void envialoterps(String strUrl, String arqCabecalho,
                                 String arqLote, String arqSaida)
        {
            // SP also lands here for single RPS files, because isArquivoLote recognises the SP lot
            // root. Unlisted cities do nothing.
            switch (Configuracao.instance().getTipoNota())
            {
                case TipoNota.BH:
                    processa(new EnvioLoteRPS(), strUrl, arqCabecalho,
                            arqLote, arqSaida);
                    break;
                case TipoNota.RJ:
                    processa(new EnvioLoteRPS_RJ(), strUrl, arqCabecalho,
                            arqLote, arqSaida);
                    break;
                case TipoNota.SP:
                    processa(new EnvioLoteRPS_SP(), strUrl, arqCabecalho,
                            arqLote, arqSaida);
                    break;
                case TipoNota.Campinas:
                    processa(new EnvioLoteRPSCampinas(), strUrl, arqCabecalho,
                            arqLote, arqSaida);
                    break;
                case TipoNota.MOC:
                    processa(new EnvioLoteRPSMOC(), strUrl, arqCabecalho,
                             arqLote, arqSaida);
                    break;
                case TipoNota.NL:
                    processa(new EnvioLoteRPSNL(), strUrl, arqCabecalho,
                             arqLote, arqSaida);
                    break;

            }
        }
        public void envialoterpssincrono(String strUrl, String arqCabecalho,
                             String arqLote, String arqSaida)
        {
            // Only NL has a synchronous batch send; for any other city this method does nothing.
            switch (Configuracao.instance().getTipoNota())
            {
                case TipoNota.NL:
                    processa(new EnvioLoteRPSSincronoNL(), strUrl, arqCabecalho,
                             arqLote, arqSaida);
                    break;
            }
        }
        private bool isNotaSaoPaulo()
        {
            return (Configuracao.instance().getTipoNota() == TipoNota.SP);
        }

        private bool isNotaCampinas()
        {
            return (Configuracao.instance().getTipoNota() == TipoNota.Campinas);
        }

        private bool isNotaMOC()
        {
            return (Configuracao.instance().getTipoNota() == TipoNota.MOC);
        }

        /// <summary>
        /// Faz a assinatura do XML e chama o envio
        /// </summary>
        /// <param name="strUrl">endereco do webservice</param>
        /// <param name="arqCabecalho">arquivo a ser assinado (Cabecalho)</param>
        /// <param name="arqLote">arquivo a ser assinado (RPS ou Lote de RPS)</param>
        /// <param name="arqSaida">arquivo de retorno</param>
        public void enviocompleto(String strUrl, String arqCabecalho,
                                  String arqLote, String arqSaida)
        {

            // The file is read once to decide whether it holds a batch or a single RPS. That
            // choice drives both the signature tags and the XSD schema name.
            if (isArquivoLote(arqLote))
            {
                String arqAssinadoLote = efetuaAssinatura(arqLote, true);
                // Validation runs against the signed file, and an invalid file throws before
                // anything is sent.
                new ValidaXSD().validaExcecao("lote", arqAssinadoLote);
                envialoterps(strUrl, arqCabecalho, arqAssinadoLote, arqSaida);
            }
            else
            {
                String arqAssinadoRPS = efetuaAssinatura(arqLote, false);
                new ValidaXSD().validaExcecao("rps", arqAssinadoRPS);
                enviarps(strUrl, arqCabecalho, arqAssinadoRPS, arqSaida);
            }
        }

        private bool isArquivoLote(String arqLote)
        {
            String sXML = leArquivo(arqLote);
            // These matches are plain substring checks. The ReqEnvioLoteRPS check requires a
            // namespace prefix and a trailing space, as in "<ns:ReqEnvioLoteRPS ".
            if (sXML.Contains("<EnviarLoteRpsEnvio") ||
                sXML.Contains("<PedidoEnvioLoteRPS") || sXML.Contains(":ReqEnvioLoteRPS "))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Faz a assinatura do XML e chama o teste do envio
        /// </summary>
        /// <param name="strUrl">endereco do webservice</param>
        /// <param name="arqCabecalho">arquivo a ser assinado (Cabecalho)</param>
        /// <param name="arqLote">arquivo a ser assinado (Lote de RPS) e enviado</param>
        /// <param name="arqSaida">arquivo de retorno</param>
        public void testeenvio(String strUrl, String arqCabecalho,
                               String arqLote, String arqSaida)
        {
            // Always signs as a batch, and the call always goes to the LoteNFe test service
            // whatever city is configured.
            String arqAssinadoLote = efetuaAssinatura(arqLote, true);
            processa(new TesteEnvioLote(), strUrl, arqCabecalho,
                    arqAssinadoLote, arqSaida);
        }

        /// <summary>
        /// Efetua consulta da situacao de um lote (assincrono)
        /// </summary>
        /// <param name="strUrl">endereco do webservice</param>
        /// <param name="arqCabecalho">arquivo a ser assinado (Cabecalho)</param>
        /// <param name="arqConsulta">arquivo a ser assinado (Consulta) e enviado</param>
        /// <param name="arqSaida">arquivo de retorno</param>
        public void consultaSituacao(String strUrl, String arqCabecalho,
                          String arqConsulta, String arqSaida)
        {
            // Only the SP request is signed here, on its p1-prefixed root. The other cities send
            // the file exactly as given, and NL and Campinas do nothing.
            switch (Configuracao.instance().getTipoNota())
            {
                case TipoNota.BH:
                    processa(new ConsultaSituacao(), strUrl, arqCabecalho,
                            arqConsulta, arqSaida);
                    break;
                case TipoNota.RJ:
                    processa(new ConsultaSituacao_RJ(), strUrl, arqCabecalho,
                            arqConsulta, arqSaida);
                    break;
                case TipoNota.SP:
                    // The signed copy replaces the input path, for example consulta.xml becomes
                    // consulta.assinado.xml.
                    arqConsulta = assinaXML("p1:PedidoInformacoesLote",
                            arqConsulta, ".assinado.xml");
                    processa(new ConsultaSituacao_SP(), strUrl, arqCabecalho,
                            arqConsulta, arqSaida);
                    break;
                case TipoNota.MOC:
                    processa(new ConsultaSituacaoMOC(), strUrl, arqCabecalho,
                            arqConsulta, arqSaida);
                    break;
            }
        }

        public void consultaSituacaoNFSE(String strUrl, String arqCabecalho,
                           String arqConsulta, String arqSaida)
        {
            // Always uses the NfseWSService client, whatever city is configured.
            processa(new ConsultaSituacaoNFSE(), strUrl, arqCabecalho,
                          arqConsulta, arqSaida);
        }

        public void consultaSituacaoNFSE_NL(String strUrl, String arqCabecalho,
                           String arqConsulta, String arqSaida)
        {
            processa(new ConsultaSituacaoNFSE_NL(), strUrl, arqCabecalho,
                          arqConsulta, arqSaida);
        }

        /// <summary>
        /// Efetua o cancelamento de notas
        /// </summary>
        /// <param name="strUrl">endereco do webservice</param>
        /// <param name="arqCabecalho">arquivo a ser assinado (Cabecalho)</param>
        /// <param name="arqCancelamento">arquivo a ser assinado (Cancelamento) e enviado</param>
        /// <param name="arqSaida">arquivo de retorno</param>
        public void cancelaNota(String strUrl, String arqCabecalho,
                          String arqCancelamento, String arqSaida)
        {

            // Sends the file unchanged; signing happens in cancelaCompletoNota. Cities with no
            // case do nothing.
            switch (Configuracao.instance().getTipoNota())
            {
                case TipoNota.BH:
                    processa(new CancelamentoNota(), strUrl, arqCabecalho,
                            arqCancelamento, arqSaida);
                    break;
                case TipoNota.RJ:
                    processa(new CancelamentoNota_RJ(), strUrl, arqCabecalho,
                             arqCancelamento, arqSaida);
                    break;
                case TipoNota.SP:
                    processa(new CancelamentoNota_SP(), strUrl, arqCabecalho,
                             arqCancelamento, arqSaida);
                    break;
                case TipoNota.Campinas:
                    processa(new CancelamentoNotaCampinas(), strUrl, arqCabecalho,
                             arqCancelamento, arqSaida);
                    break;
                case TipoNota.MOC:
                    processa(new CancelamentoNotaMOC(), strUrl, arqCabecalho,
                             arqCancelamento, arqSaida);
                    break;
                case TipoNota.NL:
                    processa(new CancelamentoNota_NL(), strUrl, arqCabecalho,
                             arqCancelamento, arqSaida);
                    break;
            }
        }

        /// <summary>
        /// Efetua a assinatura e chama o cancelamento de notas
        /// </summary>
        /// <param name="strUrl">endereco do webservice</param>
        /// <param name="arqCabecalho">arquivo a ser assinado (Cabecalho)</param>
        /// <param name="arqCancelamento">arquivo a ser assinado (Cancelamento) e enviado</param>
        /// <param name="arqSaida">arquivo de retorno</param>
        public void cancelaCompletoNota(String strUrl, String arqCabecalho,
                                        String arqCancelamento,
                                        String arqSaida)
        {
            // The ".xml" suffix is replaced case-insensitively, for example canc.XML becomes
            // canc.assinado.xml. A name without that suffix stays unchanged, so the output would
            // overwrite the input.
            String arqAssinado = Regex.Replace(arqCancelamento, "(?i)\\.xml$", ".assinado.xml");

            if (isNotaSaoPaulo())
            {
                // SP signs in two steps. First each Detalhe goes to an intermediate
                // .assinadocanc.xml file, then the whole PedidoCancelamentoNFe is signed from that
                // file into .assinado.xml.
                String arqAssinadoDetalhe = Regex.Replace(arqCancelamento, "(?i)\\.xml$", ".assinadocanc.xml");
                Assinatura.instance().assinaSP("Detalhe", arqCancelamento,
                                              arqAssinadoDetalhe);
                Assinatura.instance().assinaXML("PedidoCancelamentoNFe",
                                          arqAssinadoDetalhe, arqAssinado);
            }
            else if (isNotaCampinas())
            {
                    Assinatura.instance().assinaXML("Lote",
                                          arqCancelamento, arqAssinado);
            }
            else if (isNotaMOC())
            {
                Assinatura.instance().assinaXML("InfRps", 
                                                 arqCancelamento, arqAssinado);
            }
                
            else
            {
                // Every other city signs InfPedidoCancelamento, NL and RJ included.
                Assinatura.instance().assinaXML("InfPedidoCancelamento",
                                              arqCancelamento, arqAssinado);
            }
            cancelaNota(strUrl, arqCabecalho, arqAssinado, arqSaida);
        }

        /// <summary>
        /// Efetua o cancelamento de notas
        /// </summary>
        /// <param name="strUrl">endereco do webservice</param>
        /// <param name="arqCabecalho">arquivo a ser assinado (Cabecalho)</param>
        /// <param name="arqCancelamento">arquivo a ser assinado (Cancelamento) e enviado</param>
        /// <param name="arqSaida">arquivo de retorno</param>
        public void inutilizaNumeros(String strUrl, String arqCabecalho,
                          String arqCancelamento, String arqSaida)
        {
            // Uses the NfseWSService cancel operation for any city.
            processa(new InutilizacaoNumeros(), strUrl, arqCabecalho,
                    arqCancelamento, arqSaida);
        }

        /// <summary>
        /// Efetua consulta do lote de rps (assincrono)
        /// </summary>
        /// <param name="strUrl">endereco do webservice</param>
        /// <param name="arqCabecalho">arquivo a ser assinado (Cabecalho)</param>
        /// <param name="arqConsulta">arquivo a ser assinado (Consulta) e enviado</param>
        /// <param name="arqSaida">arquivo de retorno</param>
        public void consultaLote(String strUrl, String arqCabecalho,
                          String arqConsulta, String arqSaida)
        {
            switch (Configuracao.instance().getTipoNota())
            {
                case TipoNota.BH:
                    processa(new ConsultaLote(), strUrl, arqCabecalho,
                            arqConsulta, arqSaida);
                    break;
                case TipoNota.RJ:
                    processa(new ConsultaLote_RJ(), strUrl, arqCabecalho,
                            arqConsulta, arqSaida);
                    break;
                case TipoNota.SP:
                    // The root whose whole name matches is signed, and the path is updated to the
                    // signed file.
                    String sXML = leArquivo(arqConsulta);
                    foreach (String item in new String[] {
                              "p1:PedidoConsultaLote",
                              "p1:PedidoConsultaNFePeriodo",
                              "p1:PedidoConsultaNFe"})
                    {
                        if (Regex.IsMatch(sXML, "<" + item + "[\\s>]"))
                        {
                            arqConsulta = assinaXML(item, arqConsulta, ".assinado.xml");
                        }
                    }
                    processa(new ConsultaLote_SP(), strUrl, arqCabecalho,
                            arqConsulta, arqSaida);
                    break;
                case TipoNota.Campinas:
                    processa(new ConsultaLoteCampinas(), strUrl, arqCabecalho,
                            arqConsulta, arqSaida);
                    break;
                case TipoNota.MOC:
                    processa(new ConsultaLoteMOC(), strUrl, arqCabecalho,
                            arqConsulta, arqSaida);
                    break;
                case TipoNota.NL:
                    processa(new ConsultaLoteNL(), strUrl, arqCabecalho,
                            arqConsulta, arqSaida);
                    break;

            }
        }

        /// <summary>
        /// Chama servico de processamento intermediario
        /// </summary>
        /// <param name="servico">tipo do servico a ser invocado</param>
        /// <param name="strUrl">endereco do webservice</param>
        /// <param name="arqCabecalho">arquivo de Cabecalho</param>
        /// <param name="arqDados">arquivo de dados a ser invocado</param>
        /// <param name="arqSaida">arquivo de saida do XML</param>
        protected void processa(AbstractServicoNFSe servico, String strUrl,
                           String arqCabecalho, String arqDados, String arqSaida)
        {
            String sCabecalho = leArquivo(arqCabecalho);
            String sNFSeDados = leArquivo(arqDados);
            // The token is initialised before every call, so that it is ready when the client
            // certificate is used during the request.
            ConsoleApplication1.util.TokenUtil.inicializaToken();
            // Exceptions from the service propagate, and in that case no output file is written.
            String retorno = servico.chamaServico(strUrl, sCabecalho, sNFSeDados);

            // The output file is overwritten. A null reply writes an empty file.
            escreveArquivo(arqSaida, retorno);
        }

        /// <summary>
        /// Le o arquivo e gera a String equivalente.
        /// </summary>
        /// <param name="nome">endereco do arquivo a ser lido</param>
        protected String leArquivo(String nome)
        {
            // StreamReader detects the encoding from a byte-order mark and otherwise reads UTF-8.
            using (TextReader tr = new StreamReader(nome))
            {
                return tr.ReadToEnd();
            }
        }

        /// <summary>
        /// Gera um arquivo especificado a partir de uma string.
        /// </summary>
        /// <param name="nome">endereco do arquivo a ser gerado</param>
        /// <param name="texto">string a ser escrito no arquivo</param>
        protected void escreveArquivo(String nome, String texto)
        {
            // StreamWriter writes UTF-8 without a BOM and replaces any existing file. If Write
            // throws, the writer is not closed.
            TextWriter tw = new StreamWriter(nome);
            tw.Write(texto);
            tw.Close();
        }

        /// <summary>
        /// Only a final ".xml", in any case, is replaced. For example lote.xml with
        /// ".assinado-rps.xml" becomes lote.assinado-rps.xml.
        /// </summary>
        private String trocaSufixoXML(String nome, String novoSufixo)
        {
                return Regex.Replace(nome, "(?i)\\.xml$", novoSufixo);
        }
 
 
        /// <summary>
        /// Faz a assinatura do XML.
        /// </summary>
        /// <param name="tag">Tag a ser assinada</param>
        /// <param name="nome">arquivo XML a ser lido.</param>
        /// <param name="novoSufixo">sufixo com xml, exemplo .assinado.xml</param>
        /// <returns>nome do arquivo gerado.</returns>
        private String assinaXML(String tag, String nome, String novoSufixo)
        {
            String arqGerado = trocaSufixoXML(nome, novoSufixo);
            Assinatura.instance().assinaXML(tag, nome, arqGerado);
            return arqGerado;
        }

        /// <summary>
        /// Faz a assinatura dos XML.
        /// </summary>
        /// <param name="arqLote">lote de RPS, ou apenas RPS</param>
        /// <param name="lote">true: lote, false: rps somente</param>
        /// <returns>nome do arquivo gerado.</returns>
        private String efetuaAssinatura(String arqLote, bool lote)
        {
            // The signing order matters: the inner elements are signed first into an -rps file,
            // and the envelope is signed from that file into an -lote file.
            switch (Configuracao.instance().getTipoNota())
            {
                case TipoNota.SP:
                    String arqAssinadoRPS = trocaSufixoXML(arqLote, ".assinado-rps.xml");
                    // For SP, assinaSP signs each RPS, then the envelope is signed as either
                    // PedidoEnvioLoteRPS or PedidoEnvioRPS depending on the lote flag.
                    Assinatura.instance().assinaSP("RPS", arqLote, arqAssinadoRPS);
                    String arqAssinadoLote = assinaXML(lote ? "PedidoEnvioLoteRPS" : "PedidoEnvioRPS",
                        arqAssinadoRPS, ".assinado-lote.xml");
                    return arqAssinadoLote;
                  case TipoNota.Campinas:
                    String arqAssinadoRPSCampinas = trocaSufixoXML(arqLote, ".assinado-rps.xml");
                    // Campinas signs Lote twice, with assinaSP and then assinaXML, and the lote
                    // flag is ignored.
                    Assinatura.instance().assinaSP("Lote", arqLote, arqAssinadoRPSCampinas);
                    String arqAssinadoLoteCampinas = assinaXML("Lote", arqAssinadoRPSCampinas, ".assinado-lote.xml");
                    return arqAssinadoLoteCampinas;
               
               
            }
            // All other cities sign InfRps and then LoteRps, whatever the lote flag says. A single
            // RPS with no LoteRps still goes through the second step.
            String arqAssinadoRPSOutros = assinaXML("InfRps", arqLote, ".assinado-rps.xml");
            String arqAssinadoLoteOutros = assinaXML("LoteRps", arqAssinadoRPSOutros, ".assinado-lote.xml");

            return arqAssinadoLoteOutros;
        }
    }
}
