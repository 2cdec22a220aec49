/*
 * Calls LoteNFe.TesteEnvioLoteRPS with a batch that testeenvio has already signed, and returns the
 * service reply for processa to write.
 */
using System;

namespace ConsoleApplication1
{
    class TesteEnvioLote : AbstractServicoNFSe
    {
        public override String chamaServico(String strUrl, string sNFSeCabec, string sNFSeDadosMsg)
        {
            LoteNFe soap = new LoteNFe();
            prepara(strUrl, soap);

            String retorno = String.Empty;
            retorno = soap.TesteEnvioLoteRPS(1, sNFSeDadosMsg);

            return retorno;
        }
    }
}
