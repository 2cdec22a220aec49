/*
 * Sends its data through the same NfseWSService.CancelarNfse operation that CancelamentoNota uses,
 * with the header and data message, and returns the reply text.
 */
using System;

namespace ConsoleApplication1
{
    class InutilizacaoNumeros : AbstractServicoNFSe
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
