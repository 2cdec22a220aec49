/*
 * Generates a note from a single RPS through NfseWSService.GerarNfse, sending the header and data
 * message and returning the reply unchanged.
 */
using System;

namespace ConsoleApplication1
{
    class EnvioRPS : AbstractServicoNFSe
    {
        public override String chamaServico(String strUrl, string sNFSeCabec, string sNFSeDadosMsg)
        {
            NfseWSService soap = new NfseWSService();
            prepara(strUrl, soap);

            String retorno = String.Empty;
            retorno = soap.GerarNfse(sNFSeCabec, sNFSeDadosMsg);

            return retorno;
        }
    }
}
