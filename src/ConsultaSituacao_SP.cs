/*
 * Requests batch information through LoteNFe.ConsultaInformacoesLote. The facade first signs the
 * PedidoInformacoesLote element into a ".assinado.xml" file.
 */
using System;

namespace ConsoleApplication1
{
    class ConsultaSituacao_SP : AbstractServicoNFSe
    {
        public override String chamaServico(String strUrl, string sNFSeCabec, string sNFSeDadosMsg)
        {
            LoteNFe soap = new LoteNFe();
            prepara(strUrl, soap);

            String retorno = String.Empty;
            retorno = soap.ConsultaInformacoesLote(1, sNFSeDadosMsg);
            
            return retorno;
        }
    }
}
