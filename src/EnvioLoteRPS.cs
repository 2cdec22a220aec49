/*
 * Submits an RPS batch through NfseWSService.RecepcionarLoteRps with the header and data message,
 * and returns the service's reply for processa to save.
 */
using System;

namespace ConsoleApplication1
{
    class EnvioLoteRPS : AbstractServicoNFSe
    {
        public override String chamaServico(String strUrl, string sNFSeCabec, string sNFSeDadosMsg)
        {
            NfseWSService soap = new NfseWSService();
            prepara(strUrl, soap);

            String retorno = String.Empty;
            retorno = soap.RecepcionarLoteRps(sNFSeCabec, sNFSeDadosMsg);

            return retorno;
        }
    }
}
