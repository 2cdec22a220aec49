/*
 * Cancels through one of two SOAP clients chosen by the configured environment type: "HOM" uses
 * LoteTreinaRpsService and "PRD" uses LoteRpsService. Each client is set up by prepara and
 * receives only the data message, so the header argument is not sent.
 */
using System;
using System.ServiceModel;


namespace ConsoleApplication1
{
    class CancelamentoNotaCampinas : AbstractServicoNFSe
    {

    public override String chamaServico(String strUrl, string sNFSeCabec, String sNFSeDadosMsg)
        {
            String retorno;

            // The comparison is exact and case-sensitive, so a value such as "hom" or "PRD " falls
            // through to the exception below.
            if (Configuracao.instance().getTipoAmbiente() == "HOM")
            {
                retorno = cancelaHomologacao(strUrl, sNFSeCabec, sNFSeDadosMsg);
            }
            else if (Configuracao.instance().getTipoAmbiente() == "PRD")
            {
                retorno = cancelaProducao(strUrl, sNFSeCabec, sNFSeDadosMsg);
            }
            else
            {
                // Any other environment value, including null or empty, stops the call before any
                // client is created.
                throw new Exception("Não foi encontrado um valor válido para o tipo ambiente!");
            }

            return retorno;
        }

        private String cancelaHomologacao(String strUrl, string sNFSeCabec, String sNFSeDadosMsg)
        {

            LoteTreinaRpsService soap = new LoteTreinaRpsService();
            prepara(strUrl, soap);

            String retorno = String.Empty;
            retorno = soap.cancelar(sNFSeDadosMsg);


            return retorno;
        }

        private String cancelaProducao(String strUrl, string sNFSeCabec, String sNFSeDadosMsg)
        {

            LoteRpsService soap = new LoteRpsService();
            prepara(strUrl, soap);

            String retorno = String.Empty;
            retorno = soap.cancelar(sNFSeDadosMsg);

            return retorno;
        }
    }
}
