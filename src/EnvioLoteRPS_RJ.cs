/*
 * Submits a batch through the Nfse client's RecepcionarLoteRps, sending only the data message.
 * prepara supplies the client certificate, optional proxy, unlimited timeout and URL.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using System.Web.Services.Protocols;


namespace ConsoleApplication1
{
    class EnvioLoteRPS_RJ : AbstractServicoNFSe
    {
        public override String chamaServico(String strUrl, string sNFSeCabec, String sNFSeDadosMsg)
        {
            Nfse soap = new Nfse();
            prepara(strUrl, soap);

            String retorno = String.Empty;

            retorno = soap.RecepcionarLoteRps(sNFSeDadosMsg);

            return retorno;
        }
    }
}
