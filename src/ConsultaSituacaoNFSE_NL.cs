using System;

namespace ConsoleApplication1
{
    /// <summary>
    /// Queries a note by its RPS for NL; the timeout set in prepara is replaced afterwards.
    /// </summary>
    class ConsultaSituacaoNFSE_NL : AbstractServicoNFSe
    {
        public override String chamaServico(String strUrl, string sNFSeCabec, string sNFSeDadosMsg)
        {
            NamespaceConsultarNfsePorRpsNL.A24_ConsultarNfsePorRps soap = new NamespaceConsultarNfsePorRpsNL.A24_ConsultarNfsePorRps();
            prepara(strUrl, soap);
            soap.Timeout = Assinatura.instance().getTimeOut();

            String retorno = String.Empty;
            retorno = soap.Execute(sNFSeCabec, sNFSeDadosMsg);

            return retorno;
        }
    }
}
