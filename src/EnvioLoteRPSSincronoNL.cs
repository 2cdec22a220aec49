using System;

namespace ConsoleApplication1
{
    /// <summary>
    /// Sends a batch for NL synchronously; the timeout set in prepara is replaced afterwards.
    /// </summary>
    class EnvioLoteRPSSincronoNL : AbstractServicoNFSe
    {
        public override String chamaServico(String strUrl, string sNFSeCabec, string sNFSeDadosMsg)
        {
            NamespaceRecepcionarLoteRpsSincronoNL.A24_RecepcionarLoteRpsSincrono soap = new NamespaceRecepcionarLoteRpsSincronoNL.A24_RecepcionarLoteRpsSincrono();
            prepara(strUrl, soap);
            soap.Timeout = Assinatura.instance().getTimeOut();

            String retorno = String.Empty;
            retorno = soap.Execute(sNFSeCabec, sNFSeDadosMsg);

            return retorno;
        }
    }
}
