/*
 * Queries a batch through basic_INFSEConsultas.ConsultarLoteRps, passing only the data message;
 * the header read by processa is not sent.
 */
using System;

namespace ConsoleApplication1
{
    class ConsultaLoteMOC : AbstractServicoNFSe
    {
        public override String chamaServico(String strUrl, string sNFSeCabec, string sNFSeDadosMsg)
        {
            basic_INFSEConsultas soap = new basic_INFSEConsultas();
            prepara(strUrl, soap);

            String retorno = String.Empty;
            retorno = soap.ConsultarLoteRps(sNFSeDadosMsg);

            return retorno;
        }
    }
}
