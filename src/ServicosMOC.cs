/*
 * Declares two SOAP clients for the MOC NFS-e service: one for generation and cancellation, one
 * for queries. Both use the same default endpoint and differ in the interface name inside their
 * SOAPAction values. Each method sends one xmlEnvio string and returns the reply element as a
 * string.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace ConsoleApplication1
{
    /// <summary>
    /// Cliente SOAP do servico de NFS-e de MOC (binding basic_INFSEGeracao), somente com as operacoes usadas.
    /// </summary>
    [WebServiceBinding(Name = "basic_INFSEGeracao", Namespace = "http://tempuri.org/")]
    public class basic_INFSEGeracao : SoapHttpClientProtocol
    {
        /// <summary>
        /// Both classes set this same address, so moving the service means changing both
        /// constructors.
        /// </summary>
        public basic_INFSEGeracao()
        {
            Url = "http://nfe.montesclaros.mg.gov.br:8082/NFSEws/Services.svc";
        }

        /// <summary>
        /// Without RequestElementName, the wrapper elements default to the method name and to the
        /// method name plus Response. IsNullable lets a null argument go out as a nil element and
        /// lets a nil reply come back as null.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INFSEGeracao/RecepcionarLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement(IsNullable = true)]
        public string RecepcionarLoteRps([XmlElement(IsNullable = true)] string xmlEnvio)
        {
            // Item 0 of the Invoke result is the reply element, cast to string.
            return (string)Invoke("RecepcionarLoteRps", new object[] { xmlEnvio })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/INFSEGeracao/CancelarNfse", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement(IsNullable = true)]
        public string CancelarNfse([XmlElement(IsNullable = true)] string xmlEnvio)
        {
            return (string)Invoke("CancelarNfse", new object[] { xmlEnvio })[0];
        }
    }

    /// <summary>
    /// Cliente SOAP do servico de NFS-e de MOC (binding basic_INFSEConsultas), somente com as operacoes usadas.
    /// </summary>
    [WebServiceBinding(Name = "basic_INFSEConsultas", Namespace = "http://tempuri.org/")]
    public class basic_INFSEConsultas : SoapHttpClientProtocol
    {
        public basic_INFSEConsultas()
        {
            Url = "http://nfe.montesclaros.mg.gov.br:8082/NFSEws/Services.svc";
        }

        /// <summary>
        /// Query actions use the INFSEConsultas prefix, while the generation class uses
        /// INFSEGeracao on the same address.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/INFSEConsultas/ConsultarSituacaoLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement(IsNullable = true)]
        public string ConsultarSituacaoLoteRps([XmlElement(IsNullable = true)] string xmlEnvio)
        {
            return (string)Invoke("ConsultarSituacaoLoteRps", new object[] { xmlEnvio })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/INFSEConsultas/ConsultarLoteRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement(IsNullable = true)]
        public string ConsultarLoteRps([XmlElement(IsNullable = true)] string xmlEnvio)
        {
            return (string)Invoke("ConsultarLoteRps", new object[] { xmlEnvio })[0];
        }
    }
}
