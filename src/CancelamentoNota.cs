/*
 * Sends a cancellation request through NfseWSService.CancelarNfse, passing both the header and the
 * data message, and returns the service's reply unchanged.
 */
using System;

namespace ConsoleApplication1
{
    class CancelamentoNota : AbstractServicoNFSe
    {
        public override String chamaServico(String strUrl, string sNFSeCabec, string sNFSeDadosMsg)
        {
            NfseWSService soap = new NfseWSService();
            prepara(strUrl, soap);

            String retorno = String.Empty;
            retorno = soap.CancelarNfse(sNFSeCabec, sNFSeDadosMsg);

            return retorno;
        }
    }
}
