/*
 * Cancels via LoteNFe.CancelamentoNFe. When reached through cancelaCompletoNota, the data message
 * is already signed on Detalhe and then on PedidoCancelamentoNFe.
 */
using System;

namespace ConsoleApplication1
{
    class CancelamentoNota_SP : AbstractServicoNFSe
    {
        public override String chamaServico(String strUrl, string sNFSeCabec, string sNFSeDadosMsg)
        {
            LoteNFe soap = new LoteNFe();
            prepara(strUrl, soap);

            String retorno = String.Empty;
            retorno = soap.CancelamentoNFe(1, sNFSeDadosMsg);

            return retorno;
        }
    }
}
