/*
 * Submits a batch with LoteTreinaRpsService when the environment type is "HOM", or with
 * LoteRpsService when it is "PRD". Both call enviar with the data message only.
 */
using System;
using System.ServiceModel;

namespace ConsoleApplication1
{
    class EnvioLoteRPSCampinas : AbstractServicoNFSe
    {
        public override String chamaServico(String strUrl, string sNFSeCabec, String sNFSeDadosMsg)
        {
            String retorno;

            // The match is exact and case-sensitive. "hom", an empty string or null all fall to
            // the exception, so no client is built.
            if (Configuracao.instance().getTipoAmbiente() == "HOM")
            {
                retorno = enviaHomologacao(strUrl, sNFSeCabec, sNFSeDadosMsg);
            }
            else if (Configuracao.instance().getTipoAmbiente() == "PRD")
            {
                retorno = enviaProducao(strUrl, sNFSeCabec, sNFSeDadosMsg);
            }
            else
            {
                throw new Exception("Não foi encontrado um valor válido para o tipo ambiente!");
            }

            return retorno;
        }

        private String enviaHomologacao(String strUrl, string sNFSeCabec, String sNFSeDadosMsg)
        {

            LoteTreinaRpsService soap = new LoteTreinaRpsService();
            prepara(strUrl, soap);

            String retorno = String.Empty;
            retorno = soap.enviar(sNFSeDadosMsg);

            return retorno;
        }

        /// <summary>
        /// When reached through enviocompleto, the message has already been signed by assinaSP and
        /// then by assinaXML, both on its Lote element.
        /// </summary>
        private String enviaProducao(String strUrl, string sNFSeCabec, String sNFSeDadosMsg)
        {

            LoteRpsService soap = new LoteRpsService();
            prepara(strUrl, soap);

            String retorno = String.Empty;
            retorno = soap.enviar(sNFSeDadosMsg);

            return retorno;
        }
    }
}
