/*
 * Queries a batch with LoteTreinaRpsService when the environment type is "HOM", or with
 * LoteRpsService when it is "PRD". Either way only the data message is sent, to consultarLote.
 */
using System;
using System.ServiceModel;

namespace ConsoleApplication1
{
    class ConsultaLoteCampinas : AbstractServicoNFSe
    {
        public override String chamaServico(String strUrl, string sNFSeCabec, String sNFSeDadosMsg)
        {
            String retorno = String.Empty;

            // Matching is exact and case-sensitive. Any other value, null included, reaches the
            // exception and no request is made.
            if (Configuracao.instance().getTipoAmbiente() == "HOM")
            {
                retorno = consultaLoteHomologacao(strUrl, sNFSeCabec, sNFSeDadosMsg);
            }
            else if (Configuracao.instance().getTipoAmbiente() == "PRD")
            {
                retorno = consultaLoteProducao(strUrl, sNFSeCabec, sNFSeDadosMsg);
            }
            else
            {
                throw new Exception("Não foi encontrado um valor válido para o tipo ambiente!");
            }

            return retorno;
        }

        /// <summary>
        /// Production path. prepara must run before consultarLote so that the client certificate,
        /// optional proxy, unlimited timeout and URL are in place.
        /// </summary>
        private String consultaLoteProducao(String strUrl, string sNFSeCabec, String sNFSeDadosMsg)
        {

            LoteRpsService soap = new LoteRpsService();
            prepara(strUrl, soap);

            String retorno = String.Empty;
            retorno = soap.consultarLote(sNFSeDadosMsg);

            return retorno;
        }

        private String consultaLoteHomologacao(String strUrl, string sNFSeCabec, String sNFSeDadosMsg)
        {

            LoteTreinaRpsService soap = new LoteTreinaRpsService();
            prepara(strUrl, soap);

            String retorno = String.Empty;
            retorno = soap.consultarLote(sNFSeDadosMsg);

            return retorno;
        }
    }
}
