/*
 * Queries a batch via NfseWSService.ConsultarLoteRps with the header and data message, and returns
 * the reply string for processa to write to the output file.
 */
using System;

namespace ConsoleApplication1
{
    class ConsultaLote : AbstractServicoNFSe
    {
        public override String chamaServico(String strUrl, string sNFSeCabec, string sNFSeDadosMsg)
        {
            NfseWSService soap = new NfseWSService();
            prepara(strUrl, soap);

            String retorno = String.Empty;
            retorno = soap.ConsultarLoteRps(sNFSeCabec, sNFSeDadosMsg);

            return retorno;
        }
    }
}
