using System;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;

namespace ConsoleApplication1.util
{
    /// <summary>
    /// Acesso ao token do certificado A3: reconhece o certificado e faz o login com o PIN.
    /// </summary>
    class TokenUtil
    {
        /// <summary>
        /// Certificados A3 do ICP-Brasil trazem no Subject uma OU terminada em "A3",
        /// por exemplo "OU=RFB e-CNPJ A3".
        /// </summary>
        public static bool IsA3(string subject)
        {
            foreach (Match ou in Regex.Matches(subject, @"(?:^|,)\s*OU=([^,]*)"))
            {
                if (ou.Groups[1].Value.Trim().EndsWith("A3")) return true;
            }
            return false;
        }

        public static void MensagemSenhaA3()
        {
            Console.WriteLine("Certificado A3: informe o PIN do token.");
        }

        /// <summary>
        /// Abre o container de chaves do token com o PIN, para que a chave privada seja usada
        /// sem o pedido de senha do proprio token. PIN errado gera CryptographicException.
        /// </summary>
        public static void LogarToken(string pin, int tipoCSP, string nomeCSP)
        {
            SecureString senha = new SecureString();
            foreach (char c in pin) senha.AppendChar(c);

            CspParameters csp = new CspParameters(tipoCSP, nomeCSP);
            csp.KeyPassword = senha;
            new RSACryptoServiceProvider(csp);
        }

        /// <summary>
        /// Antes de cada chamada de servico: com certificado A3 e senha lembrada, loga no token.
        /// </summary>
        public static void inicializaToken()
        {
            Assinatura assinatura = Assinatura.instance();
            X509Certificate2 cert = assinatura.getCertificado();
            if (cert != null && IsA3(cert.Subject) && Configuracao.instance().getLembrarSenha())
            {
                LogarToken(assinatura.getSenhaCertificado(), assinatura.getTipoProvedorCSP(), assinatura.getProvedorCSP());
            }
        }
    }
}
