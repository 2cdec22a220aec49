/*
 * Declares a SOAP client for the BH NFS-e service with six operations. Each sends a header message
 * and a data message as strings and returns the outputXML element of the reply as a string. Every
 * parameter and the return element are marked Unqualified, so only the wrapper elements carry the
 * service namespace. The attributes also fix each SOAPAction, and the constructor sets a default
 * endpoint that Url can replace.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ConsoleApplication1
{
    /// <summary>
    /// Cliente SOAP do servico de NFS-e de BH (binding nfseSOAP), somente com as operacoes usadas.
    /// </summary>
    [WebServiceBinding(Name = "nfseSOAP", Namespace = "http://ws.bhiss.pbh.gov.br")]
    public class NfseWSService : SoapHttpClientProtocol
    {
        /// <summary>
        /// Only the address is set here; timeout, certificates and proxy stay at the framework
        /// defaults.
        /// </summary>
        public NfseWSService()
        {
            Url = "https://bhissdigital.pbh.gov.br/bhiss-ws/nfse";
        }

        /// <summary>
        /// The wrapper element is in the service namespace, while outputXML, nfseCabecMsg and
        /// nfseDadosMsg are written and read with no namespace. Removing Form = Unqualified would
        /// move them into the namespace and change the message.
        /// </summary>
        [SoapDocumentMethod("http://ws.bhiss.pbh.gov.br/GerarNfse", RequestElementName = "GerarNfseRequest", RequestNamespace = "http://ws.bhiss.pbh.gov.br", ResponseElementName = "GerarNfseResponse", ResponseNamespace = "http://ws.bhiss.pbh.gov.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string GerarNfse([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            // Arguments go out in parameter order, header first and then data. Item 0 of the reply
            // is outputXML, and a fault is raised as a SoapException.
            return (string)Invoke("GerarNfse", new object[] { nfseCabecMsg, nfseDadosMsg })[0];
        }

        [SoapDocumentMethod("http://ws.bhiss.pbh.gov.br/RecepcionarLoteRps", RequestElementName = "RecepcionarLoteRpsRequest", RequestNamespace = "http://ws.bhiss.pbh.gov.br", ResponseElementName = "RecepcionarLoteRpsResponse", ResponseNamespace = "http://ws.bhiss.pbh.gov.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string RecepcionarLoteRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            // The name passed to Invoke must match this method's name, since Invoke looks up the
            // attributes of that method.
            return (string)Invoke("RecepcionarLoteRps", new object[] { nfseCabecMsg, nfseDadosMsg })[0];
        }

        [SoapDocumentMethod("http://ws.bhiss.pbh.gov.br/ConsultarSituacaoLoteRps", RequestElementName = "ConsultarSituacaoLoteRpsRequest", RequestNamespace = "http://ws.bhiss.pbh.gov.br", ResponseElementName = "ConsultarSituacaoLoteRpsResponse", ResponseNamespace = "http://ws.bhiss.pbh.gov.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarSituacaoLoteRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            return (string)Invoke("ConsultarSituacaoLoteRps", new object[] { nfseCabecMsg, nfseDadosMsg })[0];
        }

        /// <summary>
        /// Parameter names become element names, so nfseCabecMsg and nfseDadosMsg must keep this
        /// exact spelling in every method.
        /// </summary>
        [SoapDocumentMethod("http://ws.bhiss.pbh.gov.br/ConsultarNfsePorRps", RequestElementName = "ConsultarNfsePorRpsRequest", RequestNamespace = "http://ws.bhiss.pbh.gov.br", ResponseElementName = "ConsultarNfsePorRpsResponse", ResponseNamespace = "http://ws.bhiss.pbh.gov.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarNfsePorRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            return (string)Invoke("ConsultarNfsePorRps", new object[] { nfseCabecMsg, nfseDadosMsg })[0];
        }

        [SoapDocumentMethod("http://ws.bhiss.pbh.gov.br/ConsultarLoteRps", RequestElementName = "ConsultarLoteRpsRequest", RequestNamespace = "http://ws.bhiss.pbh.gov.br", ResponseElementName = "ConsultarLoteRpsResponse", ResponseNamespace = "http://ws.bhiss.pbh.gov.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarLoteRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            return (string)Invoke("ConsultarLoteRps", new object[] { nfseCabecMsg, nfseDadosMsg })[0];
        }

        /// <summary>
        /// CancelarNfse uses the same two-part message, and its reply is returned as raw XML text.
        /// </summary>
        [SoapDocumentMethod("http://ws.bhiss.pbh.gov.br/CancelarNfse", RequestElementName = "CancelarNfseRequest", RequestNamespace = "http://ws.bhiss.pbh.gov.br", ResponseElementName = "CancelarNfseResponse", ResponseNamespace = "http://ws.bhiss.pbh.gov.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string CancelarNfse([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            return (string)Invoke("CancelarNfse", new object[] { nfseCabecMsg, nfseDadosMsg })[0];
        }
    }
}
