using System;
using System.Security.Cryptography.X509Certificates;
using System.Web.Services.Protocols;
using System.Configuration;
using System.Net;

namespace ConsoleApplication1
{

    /// <summary>
    /// Base for every NFS-e web service call: each subclass builds one SOAP client and sends the
    /// message text through it.
    /// </summary>
    abstract class AbstractServicoNFSe
    {

        /// <summary>
        /// Metodo responsavel por chamar o servico de NFS-e
        /// </summary>
        /// <param name="strUrl">URL para o servico que devera ser invocado</param>
        /// <returns>String contendo o retorno do servico de NFS-e (XML</returns>
        public abstract String chamaServico(String strUrl, String sNFSeCabec, String sNFSeDadosMsg);

        /// <summary>
        /// Prepara conexao que sera chamada
        /// </summary>
        /// <param name="strUrl">URL para o servico</param>
        /// <param name="soap">objeto do tipo {@link HttpWebClientProtocol} correspondende ao webservice a ser chamado</param>
        protected void prepara(String strUrl, HttpWebClientProtocol soap)
        {

            // The taxpayer's certificate is attached to the client so the service can authenticate
            // it over TLS.
            X509Certificate2 xCertificado = getCertificado();
            soap.ClientCertificates.Add(xCertificado);

            // The proxy is configured only when a proxy URL is set; an empty proxy URL means a
            // direct connection.
            if (usaProxy())
            {
                // The configured values are the proxy's address, user and password.
                String url = getProxyURL();
                String usuario = getProxyUsuario();
                String senha = getProxySenha();
                ICredentials credentials = new NetworkCredential(usuario, senha);
                // The second argument bypasses the proxy for local addresses.
                WebProxy webproxy = new WebProxy(url, true, null, credentials);
                soap.Proxy = webproxy;
            }

            // A timeout of -1 means the client waits indefinitely for the reply.
            soap.Timeout = -1;
            soap.UseDefaultCredentials = true;
            soap.Url = strUrl;
        }

        /// <summary>
        /// Recupera a senha do proxy
        /// </summary>
        /// <returns>senha do proxy</returns>
        protected String getProxySenha()
        {
            return Configuracao.instance().getProxySenha();
        }

        /// <summary>
        /// Recupera o usuario do proxy
        /// </summary>
        /// <returns>usuario do proxy</returns>
        protected String getProxyUsuario()
        {
            return Configuracao.instance().getProxyUsuario();
        }

        /// <summary>
        /// Metodo que indica se sistema esta utilizando proxy
        /// </summary>
        /// <returns>true: sim, false: nao</returns>
        protected bool usaProxy()
        {
            // A null proxy URL is not equal to the empty string, so null also counts as using a
            // proxy.
            return !"".Equals(getProxyURL());
        }

        /// <summary>
        /// Recupera a URL do proxy
        /// </summary>
        /// <returns>URL do proxy</returns>
        protected String getProxyURL()
        {
            return Configuracao.instance().getProxyURL();
        }

        /// <summary>
        /// Recupera o certificado a ser utilizado pelo sistema
        /// </summary>
        /// <returns>certificado do contribuinte</returns>
        protected X509Certificate2 getCertificado()
        {
            return Assinatura.instance().getCertificado();
        }

        /// <summary>
        /// Recupera o CSP (Cryptographic Service Provider) a ser utilizado pelo sistema
        /// </summary>
        /// <returns>CSP utilizado pelo sistemas</returns>
        protected String getNomeCsp()
        {
            return Assinatura.instance().getProvedorCSP();
        }

        /// <summary>
        /// Recupera a senha do certificado digital do contribuinte
        /// </summary>
        /// <returns>senha do certificado digital</returns>
        protected String getPIN()
        {
            return Assinatura.instance().getSenhaCertificado();
        }

        /// <summary>
        /// Recupera o tipo do CSP
        /// </summary>
        /// <returns>tipo do CSP configurado</returns>
        protected int getTipoCsp()
        {
            return Assinatura.instance().getTipoProvedorCSP();
        }
    }
}
