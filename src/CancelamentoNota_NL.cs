/*
 * Sends the cancellation through the A24_CancelarNfse client's Execute, passing the header and the
 * data message.
 */
using System;

namespace ConsoleApplication1
{
    class CancelamentoNota_NL : AbstractServicoNFSe
    {
        public override String chamaServico(String strUrl, string sNFSeCabec, string sNFSeDadosMsg)
        {
            NamespaceCancelarNfseNL.A24_CancelarNfse soap = new NamespaceCancelarNfseNL.A24_CancelarNfse();
            prepara(strUrl, soap);
            // Forces SOAP 1.1 for this client. prepara leaves the protocol version untouched, so
            // this line alone decides it.
            soap.SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap11;

            String retorno = String.Empty;
            retorno = soap.Execute(sNFSeCabec, sNFSeDadosMsg);

            return retorno;
        }
    }
}
