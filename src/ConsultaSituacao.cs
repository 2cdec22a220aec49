/*
 * Asks for a batch's processing status through NfseWSService.ConsultarSituacaoLoteRps, sending the
 * header and data message and returning the reply text as received.
 */
using System;

namespace ConsoleApplication1
{
    class ConsultaSituacao : AbstractServicoNFSe
    {
        public override String chamaServico(String strUrl, string sNFSeCabec, string sNFSeDadosMsg)
        {
            NfseWSService soap = new NfseWSService();
            prepara(strUrl, soap);

            String retorno = String.Empty;
            retorno = soap.ConsultarSituacaoLoteRps(sNFSeCabec, sNFSeDadosMsg);
            
            return retorno;
        }
    }
}
