/*
 * Sends a single RPS via LoteNFe.EnvioRPS. Through enviocompleto, it is first signed on RPS and
 * then on PedidoEnvioRPS.
 */
using System;

namespace ConsoleApplication1
{
    class EnvioRPS_SP : AbstractServicoNFSe
    {
        public override String chamaServico(String strUrl, string sNFSeCabec, string sNFSeDadosMsg)
        {
            LoteNFe soap = new LoteNFe();
            prepara(strUrl, soap);

            String retorno = String.Empty;
            retorno = soap.EnvioRPS(1, sNFSeDadosMsg);

            return retorno;
        }
    }
}
