/*
 * Looks up a note by its RPS through NfseWSService.ConsultarNfsePorRps, sending the header and
 * data message after prepara has set the certificate, proxy and URL.
 */
using System;

namespace ConsoleApplication1
{
    class ConsultaSituacaoNFSE : AbstractServicoNFSe
    {
        public override String chamaServico(String strUrl, string sNFSeCabec, string sNFSeDadosMsg)
        {
            NfseWSService soap = new NfseWSService();
            prepara(strUrl, soap);

            String retorno = String.Empty;
            retorno = soap.ConsultarNfsePorRps(sNFSeCabec, sNFSeDadosMsg);
            
            return retorno;
        }
    }
}
