// Stand-in for the six cities' NFS-e SOAP servers (BH, SP, RJ, Campinas, MOC, NL); it is not a
// city server. It listens on 127.0.0.1 at the port it is given, reads each SOAP request and
// answers in that service's own response shape. The answer is computed from the request: it
// names the operation called and carries back, as text, the SOAPAction and each parameter value
// received. It issues no notes and keeps no state.
// Requests with an absolute URI are taken as proxy requests: they are asked once for Basic
// credentials (407), and the answer then also carries the proxy user and password received.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace NfseStandIn
{
    class Program
    {
        const string SOAP = "http://schemas.xmlsoap.org/soap/envelope/";

        static void Main(string[] args)
        {
            TcpListener servidor = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            servidor.Start();
            Console.WriteLine("Stand-in NFS-e em http://127.0.0.1:" + args[0] + "/");
            while (true)
            {
                TcpClient cliente = servidor.AcceptTcpClient();
                ThreadPool.QueueUserWorkItem(atende, cliente);
            }
        }

        static void atende(object estado)
        {
            // any failure of one connection, its stream included, must not end the server
            try
            {
                using (TcpClient cliente = (TcpClient)estado)
                using (NetworkStream rede = cliente.GetStream())
                {
                    string[] cabecalho = leCabecalho(rede).Split(new string[] { "\r\n" }, StringSplitOptions.None);
                    string alvo = cabecalho[0].Split(' ')[1];
                    string acao = valorCabecalho(cabecalho, "SOAPAction");
                    string credencial = valorCabecalho(cabecalho, "Proxy-Authorization");
                    int tamanho = int.Parse(valorCabecalho(cabecalho, "Content-Length") ?? "0");
                    if (valorCabecalho(cabecalho, "Expect") != null) escreve(rede, "HTTP/1.1 100 Continue\r\n\r\n");
                    byte[] corpo = new byte[tamanho];
                    for (int lido = 0; lido < tamanho; )
                    {
                        int n = rede.Read(corpo, lido, tamanho - lido);
                        if (n <= 0) throw new IOException("Requisição incompleta");
                        lido += n;
                    }

                    bool viaProxy = alvo.StartsWith("http://");
                    if (viaProxy && credencial == null)
                    {
                        escreve(rede, "HTTP/1.1 407 Proxy Authentication Required\r\nProxy-Authenticate: Basic realm=\"stand-in\"\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                        return;
                    }
                    string proxy = viaProxy ? Encoding.UTF8.GetString(Convert.FromBase64String(credencial.Substring(credencial.IndexOf(' ') + 1))) : null;

                    string status = "200 OK";
                    string resposta;
                    try
                    {
                        resposta = responde(Encoding.UTF8.GetString(corpo), alvo, acao, proxy);
                    }
                    catch (Exception e)
                    {
                        status = "500 Internal Server Error";
                        resposta = envelope("<soap:Fault><faultcode>soap:Client</faultcode><faultstring>" + SecurityElement.Escape(e.Message) + "</faultstring></soap:Fault>");
                    }
                    byte[] bytes = Encoding.UTF8.GetBytes(resposta);
                    escreve(rede, "HTTP/1.1 " + status + "\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n");
                    rede.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Erro: " + e.Message);
            }
        }

        /// <summary>
        /// Monta o envelope de resposta no formato do servico chamado, pelo elemento e namespace
        /// da requisicao.
        /// </summary>
        static string responde(string requisicao, string alvo, string acao, string proxy)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(requisicao);
            XmlElement operacao = null;
            foreach (XmlNode no in doc.GetElementsByTagName("Body", SOAP)[0].ChildNodes)
            {
                if (no is XmlElement) { operacao = (XmlElement)no; break; }
            }
            string nome = operacao.LocalName;
            string ns = operacao.NamespaceURI;
            string nomeOperacao, nomeResposta, nsResposta = ns, nomeRetorno, atributos = "";
            bool retornoQualificado = true;

            if (nome.EndsWith(".Execute"))
            {
                nomeOperacao = nome;
                nomeResposta = nome + "Response";
                nomeRetorno = "Outputxml";
            }
            else if (nome.EndsWith("Request"))
            {
                nomeOperacao = nome.Substring(0, nome.Length - "Request".Length);
                nomeResposta = nomeOperacao + "Response";
                nomeRetorno = ns == "http://www.prefeitura.sp.gov.br/nfe" ? "RetornoXML" : "outputXML";
                retornoQualificado = ns != "http://ws.bhiss.pbh.gov.br";
            }
            else if (ns == "http://tempuri.org/")
            {
                nomeOperacao = nome;
                nomeResposta = nome + "Response";
                nomeRetorno = nome + "Result";
            }
            else if (ns == "http://proces.wsnfe2.dsfnet.com.br")
            {
                nomeOperacao = nome;
                nomeResposta = nome + "Response";
                nsResposta = "http://issdigital.campinas.sp.gov.br/WsNFe2/LoteRps.jws";
                nomeRetorno = nome + "Return";
                retornoQualificado = false;
                atributos = " xsi:type=\"xsd:string\"";
            }
            else
            {
                throw new Exception("Operação desconhecida: {" + ns + "}" + nome);
            }

            StringBuilder texto = new StringBuilder();
            XmlWriterSettings opcoes = new XmlWriterSettings();
            opcoes.OmitXmlDeclaration = true;
            using (XmlWriter w = XmlWriter.Create(texto, opcoes))
            {
                // Unlike a city server, which returns its own result XML, this return element
                // carries an escaped echo of the call: the operation, namespace, SOAPAction, URL,
                // any proxy credentials and each parameter's text.
                w.WriteStartElement("RespostaStandIn");
                w.WriteAttributeString("operacao", nomeOperacao);
                w.WriteAttributeString("namespace", ns);
                w.WriteAttributeString("soapAction", acao);
                w.WriteAttributeString("url", alvo);
                if (proxy != null) w.WriteAttributeString("proxy", proxy);
                foreach (XmlNode parametro in operacao.ChildNodes)
                {
                    if (!(parametro is XmlElement)) continue;
                    w.WriteStartElement("Parametro");
                    w.WriteAttributeString("nome", parametro.LocalName);
                    w.WriteString(parametro.InnerText);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }

            // The wrapper takes the prefix r; an unqualified return element stays without one.
            string tagRetorno = retornoQualificado ? "r:" + nomeRetorno : nomeRetorno;
            return envelope("<r:" + nomeResposta + " xmlns:r=\"" + nsResposta + "\"><" + tagRetorno + atributos + ">"
                + SecurityElement.Escape(texto.ToString()) + "</" + tagRetorno + "></r:" + nomeResposta + ">");
        }

        static string envelope(string conteudo)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + SOAP
                + "\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><soap:Body>"
                + conteudo + "</soap:Body></soap:Envelope>";
        }

        static string leCabecalho(Stream rede)
        {
            StringBuilder sb = new StringBuilder();
            while (!sb.ToString().EndsWith("\r\n\r\n"))
            {
                int b = rede.ReadByte();
                if (b < 0) throw new IOException("Conexão fechada");
                sb.Append((char)b);
            }
            return sb.ToString();
        }

        static string valorCabecalho(string[] cabecalho, string nome)
        {
            foreach (string linha in cabecalho)
            {
                if (linha.StartsWith(nome + ":", StringComparison.OrdinalIgnoreCase)) return linha.Substring(nome.Length + 1).Trim().Trim('"');
            }
            return null;
        }

        static void escreve(Stream rede, string texto)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(texto);
            rede.Write(bytes, 0, bytes.Length);
        }
    }
}
