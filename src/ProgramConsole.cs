/*
 * Reads an operation name and its arguments from the command line and sends it to one of three
 * places: the configuration dialog, the XML signing routine in Assinatura, or a web service call
 * through FachadaServicoNFSe. Before every web service call, Assinatura first checks the
 * configured certificate and, for token certificates, asks for or applies the PIN. A missing
 * certificate or a cancelled prompt therefore ends the run before any request is sent. Argument
 * errors and all other failures are both caught in Main, so no exception leaves the process.
 */
using System;
using System.ServiceModel;
using ConsoleApplication1.util;
using System.Windows.Forms;

namespace ConsoleApplication1
{    
    /// <summary>
    /// Holds the console entry point and the usage text that both error paths print.
    /// </summary>
    class Program
    {

        /// <summary>
        /// Main returns void and catches every exception, so the process exit code does not show
        /// whether an operation failed.
        /// </summary>
        static void Main(string[] args)
        {
            // The banner is printed on every run, before any argument check, so it also comes
            // before error output.
            Console.WriteLine("GALVEFEN Assinatura NFSE 22.09ec");

            try {   
                // Any GalvefenParamException, including this one, is caught below and prints the
                // usage text, so bad arguments never end as a stack trace.
                if (args.Length <= 0) throw new GalvefenParamException("Operação não especificada");

                // Operation names are compared with Equals, which is case sensitive, so "Config"
                // or "ASSINA" fall through to the unknown operation branch.
                if ("config".Equals(args[0])) 
                { 
                    // ShowDialog is modal, so the program ends only after the configuration window
                    // is closed.
                    Form configForm = new ConsoleApplication1.DialogoConfiguracao();
                    configForm.ShowDialog();                    
                }
                else if ("assina".Equals(args[0]))
                {
                    // Signing needs four arguments: the operation, the tag name, the input file
                    // and the output file; any extra arguments are ignored.
                    if (args.Length < 4) throw new GalvefenParamException("Argumentos insuficientes");
                    // ValidaConfigA3 is not called here because assinaXML checks the certificate
                    // itself and asks for the token PIN inside its signing loop.
                    Assinatura.instance().assinaXML(args[1], args[2], args[3]);
                }
                else if ("enviarps".Equals(args[0]))
                {
                    // Each web service operation needs five arguments: the operation, the service
                    // URL, the header XML, the data XML and the output path.
                    if (args.Length < 5) throw new GalvefenParamException("Argumentos insuficientes");
                    // The certificate check runs before the facade call, so a failed or cancelled
                    // PIN prompt throws before any network work and reaches the generic handler.
                    Assinatura.instance().ValidaConfigA3();
                    FachadaServicoNFSe.instance().enviarps(args[1], args[2], args[3], args[4]);
                }
                else if ("envialoterps".Equals(args[0]))
                {
                    if (args.Length < 5) throw new GalvefenParamException("Argumentos insuficientes");
                    Console.WriteLine("Entrando em EnviaLoteRps");
                    Assinatura.instance().ValidaConfigA3();                    
                    FachadaServicoNFSe.instance().envialoterps(args[1], args[2], args[3], args[4]);
                }
				else if ("envialoterpssincrono".Equals(args[0]))
                {
                    // The synchronous batch operation writes the same entry log line as
                    // envialoterps, so the log alone cannot tell the two apart.
                    if (args.Length < 5) throw new GalvefenParamException("Argumentos insuficientes");
                    Console.WriteLine("Entrando em EnviaLoteRps");
                    Assinatura.instance().ValidaConfigA3();                    
                    FachadaServicoNFSe.instance().envialoterpssincrono(args[1], args[2], args[3], args[4]);
                }
				else if ("enviocompleto".Equals(args[0]))
                {
                    if (args.Length < 5) throw new GalvefenParamException("Argumentos insuficientes");
                    Assinatura.instance().ValidaConfigA3();
                    FachadaServicoNFSe.instance().enviocompleto(args[1], args[2], args[3], args[4]);
                }
                else if ("testeenvio".Equals(args[0]))
                {
                    if (args.Length < 5) throw new GalvefenParamException("Argumentos insuficientes");
                    Assinatura.instance().ValidaConfigA3();
                    FachadaServicoNFSe.instance().testeenvio(args[1], args[2], args[3], args[4]);
                }
                else if ("consultasituacao".Equals(args[0]))
                {
                    if (args.Length < 5) throw new GalvefenParamException("Argumentos insuficientes");
                    Assinatura.instance().ValidaConfigA3();
                    FachadaServicoNFSe.instance().consultaSituacao(args[1], args[2], args[3], args[4]);
                }
				else if ("consultasituacaoNFSE".Equals(args[0]))
                {
                    if (args.Length < 5) throw new GalvefenParamException("Argumentos insuficientes");
                    Assinatura.instance().ValidaConfigA3();
                    FachadaServicoNFSe.instance().consultaSituacaoNFSE(args[1], args[2], args[3], args[4]);
                }
				else if ("consultasituacaoNFSE_NL".Equals(args[0]))
                {
                    if (args.Length < 5) throw new GalvefenParamException("Argumentos insuficientes");
                    Assinatura.instance().ValidaConfigA3();
                    FachadaServicoNFSe.instance().consultaSituacaoNFSE_NL(args[1], args[2], args[3], args[4]);
                }
                else if ("consultalote".Equals(args[0]))
                {
                    if (args.Length < 5) throw new GalvefenParamException("Argumentos insuficientes");
                    Assinatura.instance().ValidaConfigA3();
                    FachadaServicoNFSe.instance().consultaLote(args[1], args[2], args[3], args[4]);
                }
                else if ("cancela".Equals(args[0]))
                {
                    if (args.Length < 5) throw new GalvefenParamException("Argumentos insuficientes");
                    Assinatura.instance().ValidaConfigA3();
                    FachadaServicoNFSe.instance().cancelaNota(args[1], args[2], args[3], args[4]);
                }
				else if ("cancelamentocompleto".Equals(args[0]))
                {
                    if (args.Length < 5) throw new GalvefenParamException("Argumentos insuficientes");
                    Assinatura.instance().ValidaConfigA3();
                    FachadaServicoNFSe.instance().cancelaCompletoNota(args[1], args[2], args[3], args[4]);
                }
                else if ("consultaCNPJ".Equals(args[0]))
                {
                    // The name is recognised but always ends in the argument error path, which
                    // prints the message and then the usage text.
                    throw new GalvefenParamException("Funcionalidade não implementada.");
                }
				else 
				{
				    // Unknown operations raise GalvefenParamException, so the usage text is shown
				    // after the message.
				    throw new GalvefenParamException("Operação desconhecida: " + args[0]);
				}
                
            }
            catch (GalvefenParamException e)
            {
                // For argument errors only the short message is printed, with no stack trace,
                // followed by a blank line and the usage.
                Console.WriteLine(e.Message);
                Console.WriteLine();
                exibeInstrucoes();
            }
            catch (Exception e)
            {
                // For every other failure the usage comes first, then the full exception text with
                // its type and stack trace, then the message alone for a quick read.
                exibeInstrucoes();
                Console.WriteLine(); 
                Console.WriteLine("Erro Fatal:");
                Console.WriteLine(e);
                Console.WriteLine();
                Console.WriteLine("Erro Simplificado:");
                Console.WriteLine(e.Message);

            }
        }

        /// <summary>
        /// Writes only fixed text, so it can be called from either catch block without side
        /// effects.
        /// </summary>
        private static void exibeInstrucoes()
        {
            Console.WriteLine("ObtaLin-e v4.0 (c)2010-2011 GALVEFEN Informática");
            Console.WriteLine("Modo de usar:");
            Console.WriteLine(); 

            Console.WriteLine("     ObtaLin-e config");
            Console.WriteLine("          Configura o programa");            
            Console.WriteLine();

            // The tag argument is passed to assinaXML, which signs every element with that name.
            Console.WriteLine("     ObtaLin-e assina <tag> <origem.xml> <destino.xml>");
            Console.WriteLine("          Assina um Lote de RPS");
            Console.WriteLine("          tag: LoteRPS para Lote, InfRps para RPS");
            Console.WriteLine();

            // The four placeholders match the argument order passed to the facade methods: URL,
            // header, data and output.
            Console.WriteLine("     ObtaLin-e enviarps <urlwebservice> <cabecalho.xml> <dados.xml> <saida.xml>");
            Console.WriteLine("          Envia o arquivo de Lote com até 3 RPS");
            Console.WriteLine();
            
            Console.WriteLine("     ObtaLin-e envialoterps <urlwebservice> <cabecalho.xml> <dados.xml> <saida.xml>");
            Console.WriteLine("          Envia o arquivo de Lote com mais de 3 RPS");
            Console.WriteLine();                       
            
            Console.WriteLine("     ObtaLin-e enviocompleto <urlwebservice> <cabecalho.xml> <dados-sem-assinatura.xml> <saida.xml>");
            Console.WriteLine("          Assina, valida e envia em um único passo");
            Console.WriteLine();
            
            Console.WriteLine("     ObtaLin-e testeenvio <urlwebservice> <cabecalho.xml> <dados-sem-assinatura.xml> <saida.xml>");
            Console.WriteLine("          Realiza o teste de envio");
            Console.WriteLine();
            
            Console.WriteLine("     ObtaLin-e consultasituacao <urlwebservice> <cabecalho.xml> <dados.xml> <saida.xml>");
            Console.WriteLine("          Consulta a situação do processamento do Lote de RPS");
            Console.WriteLine();
            
            Console.WriteLine("     ObtaLin-e consultalote <urlwebservice> <cabecalho.xml> <dados.xml> <saida.xml>");
            Console.WriteLine("          Consulta Lote de NFS-e");
            Console.WriteLine();
            
            Console.WriteLine("     ObtaLin-e cancela <urlwebservice> <cabecalho.xml> <dados.xml> <saida.xml>");
            Console.WriteLine("          Cancela uma NFS-e");
            Console.WriteLine();

            Console.WriteLine("     ObtaLin-e cancelamentocompleto <urlwebservice> <cabecalho.xml> <dados-sem-assinatura.xml> <saida.xml>");
            Console.WriteLine("          Assina e Cancela uma NFS-e");
            Console.WriteLine();
        }
        
    }

    /// <summary>
    /// Marks problems with the command-line arguments, so the first catch block can tell them apart
    /// from failures during signing or service calls.
    /// </summary>
    class GalvefenParamException : Exception
    {
        /// <summary>
        /// Only the message is kept; Main prints it as the first line of the error output.
        /// </summary>
        public GalvefenParamException(string erro) : base(erro) { }
    }

}
