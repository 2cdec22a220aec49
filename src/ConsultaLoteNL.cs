/*
 * Queries a batch with the A24_ConsultarLoteRps client's Execute, sending the header and the data
 * message.
 */
using System;

namespace ConsoleApplication1
{
    class ConsultaLoteNL : AbstractServicoNFSe
    {
        public override String chamaServico(String strUrl, string sNFSeCabec, string sNFSeDadosMsg)
        {
            NamespaceConsultarLoteRpsNL.A24_ConsultarLoteRps soap = new NamespaceConsultarLoteRpsNL.A24_ConsultarLoteRps();
            prepara(strUrl, soap);
            // Must follow prepara, which sets Timeout to -1 (no limit); this line replaces it with
            // the configured value.
            soap.Timeout = Assinatura.instance().getTimeOut();

            String retorno = String.Empty;
            retorno = soap.Execute(sNFSeCabec, sNFSeDadosMsg);

            return retorno;
        }
    }
}
