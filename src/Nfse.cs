/*
 * Declares a SOAP client for the RJ NFS-e service with five operations. Each sends one inputXML
 * string through Invoke and returns the outputXML element of the reply. Attributes fix the
 * SOAPAction and the wrapped, literal element names for each method, and the constructor sets a
 * default endpoint that Url can replace.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace ConsoleApplication1
{
    /// <summary>
    /// Cliente SOAP do servico de NFS-e do RJ (binding NfseSoap), somente com as operacoes usadas.
    /// </summary>
    [WebServiceBinding(Name = "NfseSoap", Namespace = "http://notacarioca.rio.gov.br/")]
    public class Nfse : SoapHttpClientProtocol
    {
        /// <summary>
        /// Only the address is set; all other client settings keep the framework defaults.
        /// </summary>
        public Nfse()
        {
            Url = "https://notacarioca.rio.gov.br/WSNacional/nfse.asmx";
        }

        /// <summary>
        /// Wrapped style makes inputXML a child element of GerarNfseRequest named after the
        /// parameter, so renaming the parameter changes the message.
        /// </summary>
        [SoapDocumentMethod("http://notacarioca.rio.gov.br/GerarNfse", RequestElementName = "GerarNfseRequest", RequestNamespace = "http://notacarioca.rio.gov.br/", ResponseElementName = "GerarNfseResponse", ResponseNamespace = "http://notacarioca.rio.gov.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML")]
        public string GerarNfse(string inputXML)
        {
            // The name given to Invoke must match this method's name. Item 0 of the result is
            // outputXML, and a fault arrives as a SoapException.
            return (string)Invoke("GerarNfse", new object[] { inputXML })[0];
        }

        [SoapDocumentMethod("http://notacarioca.rio.gov.br/RecepcionarLoteRps", RequestElementName = "RecepcionarLoteRpsRequest", RequestNamespace = "http://notacarioca.rio.gov.br/", ResponseElementName = "RecepcionarLoteRpsResponse", ResponseNamespace = "http://notacarioca.rio.gov.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML")]
        public string RecepcionarLoteRps(string inputXML)
        {
            return (string)Invoke("RecepcionarLoteRps", new object[] { inputXML })[0];
        }

        /// <summary>
        /// Each operation needs its own method, because the action and wrapper names come from the
        /// attributes of the method that Invoke is given.
        /// </summary>
        [SoapDocumentMethod("http://notacarioca.rio.gov.br/ConsultarSituacaoLoteRps", RequestElementName = "ConsultarSituacaoLoteRpsRequest", RequestNamespace = "http://notacarioca.rio.gov.br/", ResponseElementName = "ConsultarSituacaoLoteRpsResponse", ResponseNamespace = "http://notacarioca.rio.gov.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML")]
        public string ConsultarSituacaoLoteRps(string inputXML)
        {
            return (string)Invoke("ConsultarSituacaoLoteRps", new object[] { inputXML })[0];
        }

        [SoapDocumentMethod("http://notacarioca.rio.gov.br/ConsultarLoteRps", RequestElementName = "ConsultarLoteRpsRequest", RequestNamespace = "http://notacarioca.rio.gov.br/", ResponseElementName = "ConsultarLoteRpsResponse", ResponseNamespace = "http://notacarioca.rio.gov.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML")]
        public string ConsultarLoteRps(string inputXML)
        {
            return (string)Invoke("ConsultarLoteRps", new object[] { inputXML })[0];
        }

        /// <summary>
        /// CancelarNfse follows the same single-string pattern, and its reply is returned as raw
        /// XML text for the caller to interpret.
        /// </summary>
        [SoapDocumentMethod("http://notacarioca.rio.gov.br/CancelarNfse", RequestElementName = "CancelarNfseRequest", RequestNamespace = "http://notacarioca.rio.gov.br/", ResponseElementName = "CancelarNfseResponse", ResponseNamespace = "http://notacarioca.rio.gov.br/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML")]
        public string CancelarNfse(string inputXML)
        {
            return (string)Invoke("CancelarNfse", new object[] { inputXML })[0];
        }
    }
}
