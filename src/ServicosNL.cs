/*
 * Declares six SOAP clients for the NL service, one class per operation, each in its own namespace
 * and each with a single Execute method. Execute sends a header string and a data string as
 * Nfsecabecmsg and Nfsedadosmsg, and returns the Outputxml element of the reply as a string. The
 * class alone chooses the operation: its endpoint, SOAPAction and wrapper element names differ,
 * while the method signature is the same everywhere. Each constructor sets a default endpoint that
 * Url can replace.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace ConsoleApplication1.NamespaceGerarNfseNL
{
    /// <summary>
    /// Cliente SOAP do servico GerarNfse de NL (binding A24_GerarNfseSoapBinding).
    /// </summary>
    [WebServiceBinding(Name = "A24_GerarNfseSoapBinding", Namespace = "http://www.e-nfs.com.br")]
    public class A24_GerarNfse : SoapHttpClientProtocol
    {
        /// <summary>
        /// Only the address is set; timeout and certificates keep the framework defaults here.
        /// </summary>
        public A24_GerarNfse()
        {
            Url = "https://www.e-nfs.com.br/e-nfs_novalima/servlet/aa24_gerarnfse";
        }

        /// <summary>
        /// The wrapper names contain a dot and are used literally: A24_GerarNfse.Execute for the
        /// request and A24_GerarNfse.ExecuteResponse for the reply.
        /// </summary>
        [SoapDocumentMethod("http://www.e-nfs.com.braction/AA24_GERARNFSE.Execute", RequestElementName = "A24_GerarNfse.Execute", RequestNamespace = "http://www.e-nfs.com.br", ResponseElementName = "A24_GerarNfse.ExecuteResponse", ResponseNamespace = "http://www.e-nfs.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Outputxml")]
        public string Execute(string Nfsecabecmsg, string Nfsedadosmsg)
        {
            // Invoke looks up the attributes of this class's own Execute, so the same method name
            // in the other classes does not clash.
            return (string)Invoke("Execute", new object[] { Nfsecabecmsg, Nfsedadosmsg })[0];
        }
    }
}

namespace ConsoleApplication1.NamespaceRecepcionarLoteRpsNL
{
    /// <summary>
    /// Cliente SOAP do servico RecepcionarLoteRps de NL (binding A24_RecepcionarLoteRpsSoapBinding).
    /// </summary>
    [WebServiceBinding(Name = "A24_RecepcionarLoteRpsSoapBinding", Namespace = "http://www.e-nfs.com.br")]
    public class A24_RecepcionarLoteRps : SoapHttpClientProtocol
    {
        /// <summary>
        /// The last path segment of the endpoint is the class name in lower case with an extra a,
        /// e.g. aa24_recepcionarloterps.
        /// </summary>
        public A24_RecepcionarLoteRps()
        {
            Url = "https://www.e-nfs.com.br/e-nfs_novalima/servlet/aa24_recepcionarloterps";
        }

        /// <summary>
        /// Parameter names become element names in Wrapped style, so Nfsecabecmsg and Nfsedadosmsg
        /// must keep this exact capitalisation.
        /// </summary>
        [SoapDocumentMethod("http://www.e-nfs.com.braction/AA24_RECEPCIONARLOTERPS.Execute", RequestElementName = "A24_RecepcionarLoteRps.Execute", RequestNamespace = "http://www.e-nfs.com.br", ResponseElementName = "A24_RecepcionarLoteRps.ExecuteResponse", ResponseNamespace = "http://www.e-nfs.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Outputxml")]
        public string Execute(string Nfsecabecmsg, string Nfsedadosmsg)
        {
            // Item 0 of the Invoke result is Outputxml, and a SOAP fault is raised as a
            // SoapException.
            return (string)Invoke("Execute", new object[] { Nfsecabecmsg, Nfsedadosmsg })[0];
        }
    }
}

namespace ConsoleApplication1.NamespaceRecepcionarLoteRpsSincronoNL
{
    /// <summary>
    /// Cliente SOAP do servico RecepcionarLoteRpsSincrono de NL (binding A24_RecepcionarLoteRpsSincronoSoapBinding).
    /// </summary>
    [WebServiceBinding(Name = "A24_RecepcionarLoteRpsSincronoSoapBinding", Namespace = "http://www.e-nfs.com.br")]
    public class A24_RecepcionarLoteRpsSincrono : SoapHttpClientProtocol
    {
        /// <summary>
        /// The synchronous variant has its own endpoint and action, separate from
        /// A24_RecepcionarLoteRps.
        /// </summary>
        public A24_RecepcionarLoteRpsSincrono()
        {
            Url = "https://www.e-nfs.com.br/e-nfs_novalima/servlet/aa24_recepcionarloterpssincrono";
        }

        /// <summary>
        /// Each action ends in the class name in upper case with an extra A, followed by .Execute;
        /// here that is AA24_RECEPCIONARLOTERPSSINCRONO.Execute.
        /// </summary>
        [SoapDocumentMethod("http://www.e-nfs.com.braction/AA24_RECEPCIONARLOTERPSSINCRONO.Execute", RequestElementName = "A24_RecepcionarLoteRpsSincrono.Execute", RequestNamespace = "http://www.e-nfs.com.br", ResponseElementName = "A24_RecepcionarLoteRpsSincrono.ExecuteResponse", ResponseNamespace = "http://www.e-nfs.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Outputxml")]
        public string Execute(string Nfsecabecmsg, string Nfsedadosmsg)
        {
            return (string)Invoke("Execute", new object[] { Nfsecabecmsg, Nfsedadosmsg })[0];
        }
    }
}

namespace ConsoleApplication1.NamespaceConsultarLoteRpsNL
{
    /// <summary>
    /// Cliente SOAP do servico ConsultarLoteRps de NL (binding A24_ConsultarLoteRpsSoapBinding).
    /// </summary>
    [WebServiceBinding(Name = "A24_ConsultarLoteRpsSoapBinding", Namespace = "http://www.e-nfs.com.br")]
    public class A24_ConsultarLoteRps : SoapHttpClientProtocol
    {
        public A24_ConsultarLoteRps()
        {
            Url = "https://www.e-nfs.com.br/e-nfs_novalima/servlet/aa24_consultarloterps";
        }

        /// <summary>
        /// ConsultarLoteRps follows the same pattern; only its endpoint, action and wrapper names
        /// differ from the other classes.
        /// </summary>
        [SoapDocumentMethod("http://www.e-nfs.com.braction/AA24_CONSULTARLOTERPS.Execute", RequestElementName = "A24_ConsultarLoteRps.Execute", RequestNamespace = "http://www.e-nfs.com.br", ResponseElementName = "A24_ConsultarLoteRps.ExecuteResponse", ResponseNamespace = "http://www.e-nfs.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Outputxml")]
        public string Execute(string Nfsecabecmsg, string Nfsedadosmsg)
        {
            return (string)Invoke("Execute", new object[] { Nfsecabecmsg, Nfsedadosmsg })[0];
        }
    }
}

namespace ConsoleApplication1.NamespaceConsultarNfsePorRpsNL
{
    /// <summary>
    /// Cliente SOAP do servico ConsultarNfsePorRps de NL (binding A24_ConsultarNfsePorRpsSoapBinding).
    /// </summary>
    [WebServiceBinding(Name = "A24_ConsultarNfsePorRpsSoapBinding", Namespace = "http://www.e-nfs.com.br")]
    public class A24_ConsultarNfsePorRps : SoapHttpClientProtocol
    {
        public A24_ConsultarNfsePorRps()
        {
            // ConsultaSituacaoNFSE_NL creates a new instance for each call, so settings made on
            // one instance do not carry over to the next.
            Url = "https://www.e-nfs.com.br/e-nfs_novalima/servlet/aa24_consultarnfseporrps";
        }

        [SoapDocumentMethod("http://www.e-nfs.com.braction/AA24_CONSULTARNFSEPORRPS.Execute", RequestElementName = "A24_ConsultarNfsePorRps.Execute", RequestNamespace = "http://www.e-nfs.com.br", ResponseElementName = "A24_ConsultarNfsePorRps.ExecuteResponse", ResponseNamespace = "http://www.e-nfs.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Outputxml")]
        public string Execute(string Nfsecabecmsg, string Nfsedadosmsg)
        {
            // That caller sets Timeout from Assinatura before calling Execute and returns this
            // string unchanged.
            return (string)Invoke("Execute", new object[] { Nfsecabecmsg, Nfsedadosmsg })[0];
        }
    }
}

namespace ConsoleApplication1.NamespaceCancelarNfseNL
{
    /// <summary>
    /// Cliente SOAP do servico CancelarNfse de NL (binding A24_CancelarNfseSoapBinding).
    /// </summary>
    [WebServiceBinding(Name = "A24_CancelarNfseSoapBinding", Namespace = "http://www.e-nfs.com.br")]
    public class A24_CancelarNfse : SoapHttpClientProtocol
    {
        public A24_CancelarNfse()
        {
            Url = "https://www.e-nfs.com.br/e-nfs_novalima/servlet/aa24_cancelarnfse";
        }

        /// <summary>
        /// CancelarNfse takes the same two strings, and its reply is returned as raw XML text.
        /// </summary>
        [SoapDocumentMethod("http://www.e-nfs.com.braction/AA24_CANCELARNFSE.Execute", RequestElementName = "A24_CancelarNfse.Execute", RequestNamespace = "http://www.e-nfs.com.br", ResponseElementName = "A24_CancelarNfse.ExecuteResponse", ResponseNamespace = "http://www.e-nfs.com.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Outputxml")]
        public string Execute(string Nfsecabecmsg, string Nfsedadosmsg)
        {
            return (string)Invoke("Execute", new object[] { Nfsecabecmsg, Nfsedadosmsg })[0];
        }
    }
}
