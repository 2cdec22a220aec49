/*
 * Declares an RPC/encoded SOAP client whose three methods each send one XML string and return the
 * named return element as a string. A subclass changes only the default endpoint. Because the
 * subclass inherits the methods and their attributes, both classes send identical requests to
 * different addresses.
 */
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace ConsoleApplication1
{
    /// <summary>
    /// Cliente SOAP (RPC/encoded) do servico de lotes de RPS de Campinas, producao.
    /// </summary>
    [WebServiceBinding(Name = "LoteRpsSoapBinding", Namespace = "http://proces.wsnfe2.dsfnet.com.br")]
    public class LoteRpsService : SoapHttpClientProtocol
    {
        public LoteRpsService()
        {
            Url = "https://issdigital.campinas.sp.gov.br/WsNFe2/LoteRps.jws";
        }

        /// <summary>
        /// The empty action sends an empty SOAPAction header. Replies are read under
        /// ResponseNamespace, which differs from RequestNamespace.
        /// </summary>
        [SoapRpcMethod("", RequestNamespace = "http://proces.wsnfe2.dsfnet.com.br", ResponseNamespace = "http://issdigital.campinas.sp.gov.br/WsNFe2/LoteRps.jws")]
        [return: SoapElement("enviarReturn")]
        public string enviar(string mensagemXml)
        {
            // Item 0 of the array returned by Invoke is the enviarReturn part.
            return (string)Invoke("enviar", new object[] { mensagemXml })[0];
        }

        [SoapRpcMethod("", RequestNamespace = "http://proces.wsnfe2.dsfnet.com.br", ResponseNamespace = "http://issdigital.campinas.sp.gov.br/WsNFe2/LoteRps.jws")]
        [return: SoapElement("consultarLoteReturn")]
        public string consultarLote(string mensagemXml)
        {
            // The name passed to Invoke must match the method name, because Invoke reads the
            // attributes of that method.
            return (string)Invoke("consultarLote", new object[] { mensagemXml })[0];
        }

        [SoapRpcMethod("", RequestNamespace = "http://proces.wsnfe2.dsfnet.com.br", ResponseNamespace = "http://issdigital.campinas.sp.gov.br/WsNFe2/LoteRps.jws")]
        [return: SoapElement("cancelarReturn")]
        public string cancelar(string mensagemXml)
        {
            return (string)Invoke("cancelar", new object[] { mensagemXml })[0];
        }
    }

    /// <summary>
    /// Servico de treinamento (homologacao) de Campinas. Seu WSDL nao e publicado: usa o mesmo
    /// contrato do servico de producao, em LoteTreinaRps.jws.
    /// </summary>
    [WebServiceBinding(Name = "LoteRpsSoapBinding", Namespace = "http://proces.wsnfe2.dsfnet.com.br")]
    public class LoteTreinaRpsService : LoteRpsService
    {
        /// <summary>
        /// This constructor runs after the base constructor, so its address replaces the one set
        /// there.
        /// </summary>
        public LoteTreinaRpsService()
        {
            Url = "https://issdigital.campinas.sp.gov.br/WsNFe2/LoteTreinaRps.jws";
        }
    }
}
