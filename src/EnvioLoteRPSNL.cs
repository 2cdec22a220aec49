/*
 * Prints a progress line, then submits a batch with the A24_RecepcionarLoteRps client's Execute,
 * sending the header and data message.
 */
using System;

namespace ConsoleApplication1
{
    class EnvioLoteRPSNL : AbstractServicoNFSe
    {
        public override String chamaServico(String strUrl, string sNFSeCabec, string sNFSeDadosMsg)
        {

            Console.WriteLine("Executando EnviaLoteRpsNL");
            Console.WriteLine();


            NamespaceRecepcionarLoteRpsNL.A24_RecepcionarLoteRps soap = new NamespaceRecepcionarLoteRpsNL.A24_RecepcionarLoteRps();
            prepara(strUrl, soap);
            // Must stay after prepara, which sets Timeout to -1; this line overrides it with the
            // configured limit.
            soap.Timeout = Assinatura.instance().getTimeOut();
          

            String retorno = String.Empty;
            retorno = soap.Execute(sNFSeCabec, sNFSeDadosMsg);

            return retorno;
        }
    }
}
