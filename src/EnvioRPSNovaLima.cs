/*
 * Generates a note through the A24_GerarNfse client's Execute, passing the header and data
 * message.
 */
using System;

namespace ConsoleApplication1
{
    class EnvioRPSNovaLima : AbstractServicoNFSe
    {
        public override String chamaServico(String strUrl, string sNFSeCabec, string sNFSeDadosMsg)
        {
            NamespaceGerarNfseNL.A24_GerarNfse soap = new NamespaceGerarNfseNL.A24_GerarNfse();
            prepara(strUrl, soap);
            // Sets SOAP 1.1 on this client; prepara does not touch the protocol version.
            soap.SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap11;

            String retorno = String.Empty;
            retorno = soap.Execute(sNFSeCabec, sNFSeDadosMsg);

            return retorno;
        }
    }
}
