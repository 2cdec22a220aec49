/*
 * Declares a SOAP client for the SP NFS-e service, built on the framework's
 * SoapHttpClientProtocol. Each of its seven methods passes a schema version and an XML message to
 * Invoke and returns the RetornoXML string of the reply. The attributes on each method fix its
 * SOAPAction header and its wrapped, literal request and response elements. The constructor only
 * sets a default endpoint, which Url can replace before a call.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace ConsoleApplication1
{
    /// <summary>
    /// Cliente SOAP do servico de NFS-e de SP (binding LoteNFeSoap), somente com as operacoes usadas.
    /// </summary>
    [WebServiceBinding(Name = "LoteNFeSoap", Namespace = "http://www.prefeitura.sp.gov.br/nfe")]
    public class LoteNFe : SoapHttpClientProtocol
    {
        /// <summary>
        /// Only the endpoint is set here; timeout, certificates and proxy keep the framework
        /// defaults until a caller changes them.
        /// </summary>
        public LoteNFe()
        {
            Url = "https://nfe.prefeitura.sp.gov.br/ws/lotenfe.asmx";
        }

        /// <summary>
        /// The first argument is the SOAPAction header. In Wrapped style the parameters become
        /// child elements of EnvioRPSRequest, named after the parameters and kept in their order,
        /// so renaming or reordering them changes the message.
        /// </summary>
        [SoapDocumentMethod("http://www.prefeitura.sp.gov.br/nfe/ws/envioRPS", RequestElementName = "EnvioRPSRequest", RequestNamespace = "http://www.prefeitura.sp.gov.br/nfe", ResponseElementName = "EnvioRPSResponse", ResponseNamespace = "http://www.prefeitura.sp.gov.br/nfe", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RetornoXML")]
        public string EnvioRPS(int VersaoSchema, string MensagemXML)
        {
            // Invoke finds the method by this name, so it must equal the method's own name. It
            // returns the reply parts as an array whose item 0 is RetornoXML, and a SOAP fault is
            // raised as a SoapException instead of being returned.
            return (string)Invoke("EnvioRPS", new object[] { VersaoSchema, MensagemXML })[0];
        }

        [SoapDocumentMethod("http://www.prefeitura.sp.gov.br/nfe/ws/envioLoteRPS", RequestElementName = "EnvioLoteRPSRequest", RequestNamespace = "http://www.prefeitura.sp.gov.br/nfe", ResponseElementName = "EnvioLoteRPSResponse", ResponseNamespace = "http://www.prefeitura.sp.gov.br/nfe", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RetornoXML")]
        public string EnvioLoteRPS(int VersaoSchema, string MensagemXML)
        {
            // Same pattern as EnvioRPS; only the action, the wrapper names and the name passed to
            // Invoke change.
            return (string)Invoke("EnvioLoteRPS", new object[] { VersaoSchema, MensagemXML })[0];
        }

        /// <summary>
        /// This action ends in testeenvio and is not built from the operation name, so it cannot be
        /// derived from the method name.
        /// </summary>
        [SoapDocumentMethod("http://www.prefeitura.sp.gov.br/nfe/ws/testeenvio", RequestElementName = "TesteEnvioLoteRPSRequest", RequestNamespace = "http://www.prefeitura.sp.gov.br/nfe", ResponseElementName = "TesteEnvioLoteRPSResponse", ResponseNamespace = "http://www.prefeitura.sp.gov.br/nfe", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RetornoXML")]
        public string TesteEnvioLoteRPS(int VersaoSchema, string MensagemXML)
        {
            return (string)Invoke("TesteEnvioLoteRPS", new object[] { VersaoSchema, MensagemXML })[0];
        }

        [SoapDocumentMethod("http://www.prefeitura.sp.gov.br/nfe/ws/consultaInformacoesLote", RequestElementName = "ConsultaInformacoesLoteRequest", RequestNamespace = "http://www.prefeitura.sp.gov.br/nfe", ResponseElementName = "ConsultaInformacoesLoteResponse", ResponseNamespace = "http://www.prefeitura.sp.gov.br/nfe", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RetornoXML")]
        public string ConsultaInformacoesLote(int VersaoSchema, string MensagemXML)
        {
            return (string)Invoke("ConsultaInformacoesLote", new object[] { VersaoSchema, MensagemXML })[0];
        }

        [SoapDocumentMethod("http://www.prefeitura.sp.gov.br/nfe/ws/consultaNFe", RequestElementName = "ConsultaNFeRequest", RequestNamespace = "http://www.prefeitura.sp.gov.br/nfe", ResponseElementName = "ConsultaNFeResponse", ResponseNamespace = "http://www.prefeitura.sp.gov.br/nfe", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RetornoXML")]
        public string ConsultaNFe(int VersaoSchema, string MensagemXML)
        {
            return (string)Invoke("ConsultaNFe", new object[] { VersaoSchema, MensagemXML })[0];
        }

        [SoapDocumentMethod("http://www.prefeitura.sp.gov.br/nfe/ws/consultaLote", RequestElementName = "ConsultaLoteRequest", RequestNamespace = "http://www.prefeitura.sp.gov.br/nfe", ResponseElementName = "ConsultaLoteResponse", ResponseNamespace = "http://www.prefeitura.sp.gov.br/nfe", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RetornoXML")]
        public string ConsultaLote(int VersaoSchema, string MensagemXML)
        {
            // ConsultaLote and ConsultaInformacoesLote are separate operations with separate
            // actions and wrappers. The returned string is the service's XML reply and is not
            // parsed here.
            return (string)Invoke("ConsultaLote", new object[] { VersaoSchema, MensagemXML })[0];
        }

        [SoapDocumentMethod("http://www.prefeitura.sp.gov.br/nfe/ws/cancelamentoNFe", RequestElementName = "CancelamentoNFeRequest", RequestNamespace = "http://www.prefeitura.sp.gov.br/nfe", ResponseElementName = "CancelamentoNFeResponse", ResponseNamespace = "http://www.prefeitura.sp.gov.br/nfe", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("RetornoXML")]
        public string CancelamentoNFe(int VersaoSchema, string MensagemXML)
        {
            return (string)Invoke("CancelamentoNFe", new object[] { VersaoSchema, MensagemXML })[0];
        }
    }
}
