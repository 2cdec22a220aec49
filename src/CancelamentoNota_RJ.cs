/*
 * Cancels through the Nfse client's CancelarNfse, sending only the data message; the header string
 * is accepted but not used.
 */
using System;

namespace ConsoleApplication1
{
    class CancelamentoNota_RJ : AbstractServicoNFSe
    {
        public override String chamaServico(String strUrl, string sNFSeCabec, string sNFSeDadosMsg)
        {
            Nfse soap = new Nfse();
            prepara(strUrl, soap);

            String retorno = String.Empty;
            retorno = soap.CancelarNfse(sNFSeDadosMsg);

            return retorno;
        }
    }
}
