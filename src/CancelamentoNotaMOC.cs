/*
 * Cancels a note with the basic_INFSEGeracao client after prepara has set the certificate, proxy
 * and URL. Only the data message is sent, and the header is ignored.
 */
using System;

namespace ConsoleApplication1
{
    class CancelamentoNotaMOC : AbstractServicoNFSe
    {
        public override String chamaServico(String strUrl, string sNFSeCabec, string sNFSeDadosMsg)
        {
            basic_INFSEGeracao soap = new basic_INFSEGeracao();
            prepara(strUrl, soap);

            String retorno = String.Empty;
            retorno = soap.CancelarNfse(sNFSeDadosMsg);

            return retorno;
        }
    }
}
