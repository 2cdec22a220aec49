/*
 * Sends a query through LoteNFe, choosing ConsultaNFe or ConsultaLote from the root element found
 * in the data message.
 */
using System;
using System.Text.RegularExpressions;

namespace ConsoleApplication1
{
    class ConsultaLote_SP : AbstractServicoNFSe
    {
        public override String chamaServico(String strUrl, string sNFSeCabec, string sNFSeDadosMsg)
        {
            LoteNFe soap = new LoteNFe();
            prepara(strUrl, soap);

            String retorno = String.Empty;

            // The [\s>] after the name keeps "<p1:PedidoConsultaNFePeriodo" from matching, so
            // period queries and batch queries both go to ConsultaLote.
            if (Regex.IsMatch(sNFSeDadosMsg, "<p1:PedidoConsultaNFe[\\s>]"))
            {
                retorno = soap.ConsultaNFe(1, sNFSeDadosMsg);
            }
            else
            {
                retorno = soap.ConsultaLote(1, sNFSeDadosMsg);            
            }
            return retorno;
        }
    }
}
