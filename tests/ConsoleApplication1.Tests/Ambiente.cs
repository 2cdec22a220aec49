using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.Xml;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Xunit;

namespace ConsoleApplication1.Tests
{
    /// <summary>
    /// Shared by every test: an A1 and an A3 test certificate in Mono's "My" store under a temporary
    /// HOME, and the stand-in server on 127.0.0.1. Tests run one at a time (the dialogs share one display).
    /// </summary>
    public class Ambiente : IDisposable
    {
        public const string SubjectA1 = "CN=EMPRESA TESTE LTDA:12345678000199, OU=RFB e-CNPJ A1, O=ICP-Brasil, C=BR";
        public const string SubjectA3 = "CN=EMPRESA TOKEN LTDA:98765432000199, OU=RFB e-CNPJ A3, O=ICP-Brasil, C=BR";
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        static readonly string Raiz = Path.Combine(Path.GetTempPath(), "nfse-testes-" + Guid.NewGuid().ToString("N"));
        // the settings file that Configuracao reads beside the exe, as shipped in src/
        static readonly string NomeIni = Path.GetFileName(Directory.GetFiles(Bin, "*.ini").Single());
        public readonly string Home = NovaPasta();
        public readonly string Url;
        public readonly string PfxA1;
        private readonly Process standIn;

        public Ambiente()
        {
            string mono = Path.Combine(Home, ".config", ".mono");
            do
            {
                if (Directory.Exists(mono)) Directory.Delete(mono, true);
                foreach (string subject in new[] { SubjectA1, SubjectA3 })
                {
                    string arquivo = Path.Combine(Home, subject.Contains("A3") ? "a3" : "a1");
                    string openssl = "/" + string.Join("/", subject.Split(new[] { ", " }, StringSplitOptions.None).Reverse());
                    Roda("openssl", "req -x509 -newkey rsa:2048 -nodes -days 30 -subj \"" + openssl + "\" -keyout " + arquivo + ".key -out " + arquivo + ".pem");
                    Roda("openssl", "pkcs12 -export -legacy -in " + arquivo + ".pem -inkey " + arquivo + ".key -out " + arquivo + ".pfx -passout pass:1234");
                    Roda("certmgr", "-add -c -p 1234 My " + arquivo + ".pfx");
                }
            }
            while (Directory.GetFiles(Path.Combine(mono, "keypairs")).Any(MonoPerdeAChave));
            PfxA1 = Path.Combine(Home, "a1.pfx");

            TcpListener livre = new TcpListener(IPAddress.Loopback, 0);
            livre.Start();
            int porta = ((IPEndPoint)livre.LocalEndpoint).Port;
            livre.Stop();
            standIn = Process.Start(Inicio("mono", "\"" + Path.Combine(Bin, "NfseStandIn.exe") + "\" " + porta, Home));
            Url = "http://127.0.0.1:" + porta + "/nfse";
            for (int tentativa = 0; ; tentativa++)
            {
                try { new TcpClient("127.0.0.1", porta).Close(); break; }
                catch (SocketException) { if (tentativa > 100) throw; Thread.Sleep(100); }
            }
        }

        public void Dispose()
        {
            standIn.Kill();
            Directory.Delete(Raiz, true);
        }

        /// <summary>
        /// Mono stores each key component padded to full length; its X509Store then drops a key in
        /// which one begins with a zero byte before one below 0x80 (BoringSSL refuses that integer).
        /// </summary>
        private static bool MonoPerdeAChave(string keypair)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(keypair);
            return doc.SelectNodes("//RSAKeyValue/*").Cast<XmlNode>()
                .Select(componente => Convert.FromBase64String(componente.InnerText))
                .Any(bytes => bytes.Length > 1 && bytes[0] == 0 && bytes[1] < 0x80);
        }

        public static string NovaPasta()
        {
            return Directory.CreateDirectory(Path.Combine(Raiz, Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>
        /// A folder with a copy of the exe, the CSP stand-in, the XSDs and the shipped ini plus the given lines.
        /// </summary>
        public string Pasta(string ini, string certificado = SubjectA1)
        {
            string pasta = NovaPasta();
            foreach (string arquivo in new[] { "ConsoleApplication1.exe", "libadvapi32.so" }) File.Copy(Path.Combine(Bin, arquivo), Path.Combine(pasta, arquivo));
            Directory.CreateDirectory(Path.Combine(pasta, "xsd"));
            foreach (string xsd in Directory.GetFiles(Path.Combine(Bin, "xsd"))) File.Copy(xsd, Path.Combine(pasta, "xsd", Path.GetFileName(xsd)));
            File.WriteAllText(Ini(pasta), File.ReadAllText(Path.Combine(Bin, NomeIni))
                + "nomeCertificado=" + certificado + "\n" + ini + "\n");
            return pasta;
        }

        public static string Ini(string pasta)
        {
            return Path.Combine(pasta, NomeIni);
        }

        /// <summary>
        /// Runs the program in the folder, as the README's start command does; returns what it printed.
        /// </summary>
        public string Executa(string pasta, params string[] argumentos)
        {
            return Roda("mono", LinhaDeComando(argumentos), pasta);
        }

        public string ExecutaSemTela(string pasta, params string[] argumentos)
        {
            return Roda("mono", LinhaDeComando(argumentos), pasta, false);
        }

        private static string LinhaDeComando(string[] argumentos)
        {
            return "ConsoleApplication1.exe " + string.Join(" ", argumentos.Select(a => "\"" + a + "\""));
        }

        /// <summary>
        /// Runs a web-service job on the header and data, in a new folder with these ini lines, and
        /// returns the stand-in's reply that the program wrote.
        /// </summary>
        public XmlElement Chama(string ini, string job, string cabecalho, string dados, string arquivo = "dados.xml")
        {
            string pasta = Pasta(ini);
            File.WriteAllText(Path.Combine(pasta, "cab.xml"), cabecalho);
            File.WriteAllText(Path.Combine(pasta, arquivo), dados);
            string saida = Executa(pasta, job, Url, "cab.xml", arquivo, "saida.xml");
            return Resposta(Path.Combine(pasta, "saida.xml"), saida);
        }

        /// <summary>
        /// Waits for the window with this title, then sends it keys and text through xdotool.
        /// </summary>
        public void Teclas(string titulo, params string[] comandos)
        {
            Roda("xdotool", "search --sync --name \"" + titulo + "\"");
            Thread.Sleep(700);
            foreach (string comando in comandos) Roda("xdotool", comando);
        }

        public string Roda(string programa, string argumentos, string pasta = null, bool comTela = true)
        {
            using (Process p = Process.Start(Inicio(programa, argumentos, pasta ?? Home, comTela)))
            {
                Task<string> saida = p.StandardOutput.ReadToEndAsync(), erro = p.StandardError.ReadToEndAsync();
                if (!p.WaitForExit(90000))
                {
                    p.Kill();
                    throw new TimeoutException(programa + " " + argumentos);
                }
                return saida.Result + erro.Result;
            }
        }

        private ProcessStartInfo Inicio(string programa, string argumentos, string pasta, bool comTela = true)
        {
            ProcessStartInfo inicio = new ProcessStartInfo(programa, argumentos);
            inicio.UseShellExecute = false;
            inicio.RedirectStandardOutput = true;
            inicio.RedirectStandardError = true;
            inicio.WorkingDirectory = pasta;
            inicio.EnvironmentVariables["HOME"] = Home;
            inicio.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(Home, ".config");
            inicio.EnvironmentVariables["MONO_IOMAP"] = "all";
            if (!comTela) inicio.EnvironmentVariables.Remove("DISPLAY");
            return inicio;
        }

        /// <summary>
        /// The stand-in's answer that the program wrote to the file.
        /// </summary>
        public static XmlElement Resposta(string arquivo, string saidaDoPrograma)
        {
            Assert.True(File.Exists(arquivo), saidaDoPrograma);
            XmlDocument doc = new XmlDocument();
            doc.Load(arquivo);
            return doc.DocumentElement;
        }

        public static string Parametro(XmlElement resposta, string nome)
        {
            return resposta.SelectSingleNode("Parametro[@nome='" + nome + "']").InnerText;
        }

        /// <summary>
        /// Checks every XML-DSig signature in the document and returns how many there are.
        /// </summary>
        public static int AssinaturasValidas(XmlDocument doc)
        {
            XmlNodeList assinaturas = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            foreach (XmlElement assinatura in assinaturas)
            {
                SignedXml signedXml = new SignedXml(doc);
                signedXml.LoadXml(assinatura);
                Assert.True(signedXml.CheckSignature(), assinatura.OuterXml);
            }
            return assinaturas.Count;
        }
    }

    [CollectionDefinition("Ambiente")]
    public class AmbienteCollection : ICollectionFixture<Ambiente>
    {
    }
}
