/*
 * Submits a batch via LoteNFe.EnvioLoteRPS. Through enviocompleto, the message is first signed on
 * RPS by assinaSP and then on PedidoEnvioLoteRPS.
 */
using System;

namespace ConsoleApplication1
{
    class EnvioLoteRPS_SP : AbstractServicoNFSe
    {
        public override String chamaServico(String strUrl, string sNFSeCabec, string sNFSeDadosMsg)
        {
            LoteNFe soap = new LoteNFe();
            prepara(strUrl, soap);

            String retorno = String.Empty;
            retorno = soap.EnvioLoteRPS(1, sNFSeDadosMsg);

            return retorno;
        }
    }
}
