using System;
using System.Collections.Generic;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using ConsoleApplication1.model;
using System.Runtime.InteropServices;
using ConsoleApplication1.util;
using ConsoleApplication1.view;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Windows.Forms;

namespace ConsoleApplication1
{
    /// <summary>
    /// Signs XML with a certificate from the current user's store, handles the PIN for A3 tokens,
    /// and wraps access to the certificate and CSP settings.
    /// </summary>
    class Assinatura
    {
        private static Assinatura _instance;

        /// <summary>
        /// Win32 CryptoAPI function that enumerates the installed cryptographic service providers,
        /// one index per call. It returns false once the index passes the last provider.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool CryptEnumProviders(
        [In, MarshalAs(UnmanagedType.U4)] int dwIndex,
        [In, MarshalAs(UnmanagedType.U4)] int pdwReserved,
        [In, MarshalAs(UnmanagedType.U4)] int dwFlags,
        [In, Out, MarshalAs(UnmanagedType.U4)] ref int pdwProvType,
        StringBuilder pszProvName,
        [In, Out, MarshalAs(UnmanagedType.U4)] ref int pcbProvName
        );

        /// <summary>
        /// Lazily created single instance. There is no locking, so two threads calling this at the
        /// same time could each create one.
        /// </summary>
        public static Assinatura instance()
        {
            if (_instance == null)
            {
                _instance = new Assinatura();
            }

            return _instance;
        }

        public string getNomeCertificado()
        {
            return getConfiguracao().getNomeCertificado();
        }

        public void setNomeCertificado(string nome)
        {
            getConfiguracao().setNomeCertificado(nome);
        }

        public string getSenhaCertificado()
        {
            return getConfiguracao().getSenhaCertificado();
        }
        
        public int getTimeOut()
        {
            return getConfiguracao().getTimeOut();
        }

        public void setSenhaCertificado(string senha)
        {
            getConfiguracao().setSenhaCertificado(senha);
        }

        public String getProvedorCSP()
        {
            return getConfiguracao().getNomeCSP();
        }

        public int getTipoProvedorCSP() {
            return getConfiguracao().getTipoCSP();
        }

        /// <summary>
        /// Returns the Subject of every certificate in the current user's personal store, in store
        /// order. The list may contain duplicates and is empty if the store has no certificates.
        /// </summary>
        public List<string> obterListaRepositorios()
        {
            /* 
             * Obtém a lista completa de certificados do repositório do usuário atual.
             * O repositório é a base de dados de certificados digitais do usuário NT/Windows logado.
             * Atualmente mostra os certificados do usuário corrente e não o de todo o sistema.
             */
            Console.WriteLine("Entrando em obterListaRepositorios()");

            List<string> retorno = new List<string>();

            X509Store store = new X509Store("My", StoreLocation.CurrentUser);
            try
            {
                // OpenExistingOnly makes Open throw instead of creating the store when it does not
                // exist; the finally block still closes it.
                store.Open(OpenFlags.OpenExistingOnly);
                X509Certificate2Collection collection = store.Certificates;
                foreach (X509Certificate2 x509 in collection)
                {
                    retorno.Add(x509.Subject);
                }
            }
            finally
            {
                store.Close();
            }

            Console.WriteLine("Saindo de obterListaRepositorios()");

            return retorno;
        }

        /**
         * Obtém a lista dos CSP's instalados na máquina.
         */ 
        public List<ConsoleApplication1.model.ProviderNameType> obterListaCSPs()
        {           
            List<ConsoleApplication1.model.ProviderNameType> csps = new List<ConsoleApplication1.model.ProviderNameType>();

            try
            {
                int cchProvName = 0;
                int dwProvType = 0;
                int dwIndex = 0;

                StringBuilder sb = new StringBuilder();

                // The first call, with a null buffer, only fills in the name length for this
                // index; the loop ends when no provider exists at dwIndex.
                while (CryptEnumProviders(dwIndex, 0, 0, ref dwProvType, null, ref cchProvName))
                {
                    // The capacity is set from the reported length, plus one character of slack,
                    // before the second call fills in the name.
                    sb.Capacity = cchProvName + 1;
                    // dwIndex is incremented only here, so both calls for one provider use the
                    // same index.
                    if (CryptEnumProviders(dwIndex++, 0, 0, ref dwProvType, sb, ref cchProvName))
                    {
                        csps.Add(new ConsoleApplication1.model.ProviderNameType(dwProvType, sb.ToString()));
                    }
                    else
                    {
                        throw new System.Exception("Erro ao listar os CSP's");
                    }
                }
            }
            catch (Exception ex)
            {
                
                System.Console.WriteLine("Erro ao obter a lista de CSP's: " + ex.Message + "\n" + ex.StackTrace);
            }
        
            return csps;
        }

        /**
         * Assina o xml passado
         */
        public XmlDocument assinaXML(XmlDocument xmlDoc, string nomeTag, string nomeCertificado, string pinA3, int tipoCSP, string nomeCSP) {

            // The certificate is looked up by exact Subject, not the configured one.
            X509Certificate2 cert = getCertificado(nomeCertificado);                

            if (cert == null) throw new System.Exception("Certificado Digital não encontrado");
            if (!cert.HasPrivateKey) throw new System.Exception("Certificado Digital deve possuir chave privada.");

            /*
             * Verifica quais as tags nomeTag que devem ser assinados
             */
            XmlNodeList elems = xmlDoc.GetElementsByTagName(nomeTag);

            foreach (XmlNode node in elems)
            {
                // "Id" is tried first, then "id". Every matching element must have one of them, or
                // the whole call fails.
                XmlAttribute att = node.Attributes["Id"];
                if (att == null)
                {
                    att = node.Attributes["id"];
                    if (att == null)
                        throw new System.Exception("Não foi encontrado o atributo 'Id' da tag " + nomeTag);
                }
                string id = att.Value;


                /*Localiza a tag que contem os dados que devem ser assinados*/
                
                //Referencia a tag que sera assinada
                Reference reference = new Reference();
                reference.Uri = "#" + id;

                //Define os algoritmos de assinatura do documento
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                reference.AddTransform(new XmlDsigC14NTransform());

                // Define a chave de criptografia
                SignedXml signedXml = new SignedXml(xmlDoc);

                try
                {
                    // Logs into the token with the given PIN only for A3 certificates, and only
                    // when the configuration says to remember the password.
                    if (TokenUtil.IsA3(cert.Subject) && Configuracao.instance().getLembrarSenha())
                    {                        
                        TokenUtil.LogarToken(pinA3, tipoCSP, nomeCSP);
                    }
                    
                    signedXml.SigningKey = cert.PrivateKey;
                } catch (System.Security.Cryptography.CryptographicException) {
                    throw;
                }

                signedXml.AddReference(reference);
                signedXml.ComputeSignature();
                KeyInfo keyInfo = new KeyInfo();
                keyInfo.AddClause(new KeyInfoX509Data(cert));
                signedXml.KeyInfo = keyInfo;
                // Every element here has an Id, so the signature goes to the parent, as in the other overload.
                node.ParentNode.AppendChild(xmlDoc.ImportNode(signedXml.GetXml(), true));
            }

            return xmlDoc;

        }
        
        /**
         * Assina o xml passado 
         */
        public void assinaXML(string nomeTag, string arquivoEntrada, string arquivoSaida)
        {
            Console.WriteLine("Entrando em assinaXML(" + nomeTag + ", " + arquivoEntrada + ", " + arquivoSaida + ")");

            // **********************************************************
            // PASSO 1: Considerando que todos os documentos NF-e já estão criados 
            // e em memória no formato XML, o primeiro passo é criar um
            // novo objeto XmlDocument e atribuir ao mesmo o docmento 
            // que será assinado.
            Console.WriteLine("Passo 1: Obter os objetos principais: Documento XML e Certificado digital");
            XmlDocument xmlDoc = new XmlDocument();
            // Load throws on a missing file or malformed XML, before any certificate or token work
            // starts.
            xmlDoc.Load(arquivoEntrada);

            /*
             *  Antes de assinar o arquivo, é verificado se o certificado 
             * configurado existe no respositorio do Windows
             * e se o mesmo é valido. 
             */

            X509Certificate2 cert = getCertificado();
                

            if (cert == null) throw new System.Exception("Certificado Digital não encontrado");
            if (!cert.HasPrivateKey) throw new System.Exception("Certificado Digital deve possuir chave privada.");

            /*
             * Verifica quais as tags nomeTag que devem ser assinados
             */
            XmlNodeList elems = xmlDoc.GetElementsByTagName(nomeTag);

            foreach (XmlNode node in elems)
            {
                // Only "Id" is looked up here, unlike the other overload, which also accepts "id".
                XmlAttribute att = node.Attributes["Id"];
                string id = null;
                if (att == null)
                {
                    Console.WriteLine("Não foi encontrado o atributo 'Id' da tag " + nomeTag);

                }
                else
                {
                    id = att.Value;
                }
                Console.WriteLine("Encontrado elemento de Id=" + id);

                /*Localiza a tag que contem os dados que devem ser assinados*/

                // **********************************************************
                // PASSO 2: Identifica a \"tag\" onde a assinatura deve ser 
                // inserida. Para esse XmlDocument serão inseridas n 
                // assinaturas, uma somente para cada nodo XmlNode que for
                // encontrado com o nome \"nomeTag\"
                Console.WriteLine("Passo 2: Identificar e referenciar o \"bloco\" dentro do documento XML");
                //Referencia a tag que sera assinada
                Reference reference = new Reference();
                // With no Id, the empty URI references the whole document instead of this element.
                reference.Uri = id == null ? "" : "#" + id;

                // **********************************************************
                // PASSO 3: Aplica os algoritmos de transformacao.
                // Trata-se da aplicação da técnica \"Enveloped\" e "canonicalization" XmlDocumentno bloco 
                // identificado  
                Console.WriteLine("Passo 3: Aplicar os algoritmos de transformação");
                //Define os algoritmos de assinatura do documento
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                reference.AddTransform(new XmlDsigC14NTransform());                

                // **********************************************************
                // PASSO 4: Carregar o certificado, de acordo com as propriedades 
                // informadas pelo usuario largamente utilizado para uso de SignedXML
                Console.WriteLine("Passo 4: Definir a chave de criptografia do algoritmo de assinatura assimétrica");

                // Define a chave de criptografia do algoritmo de assinatura assimétrica
                SignedXml signedXml = new SignedXml(xmlDoc);
				
                try
                {
                    // A3 certificates need a PIN. If none is configured for automatic use, the
                    // user is asked, and cancelling aborts the whole signing.
                    if (TokenUtil.IsA3(cert.Subject))
                    {
                        if (!Configuracao.instance().ExisteConfiguracaoDeSenhaAutomatica())
                        {

                            // pergunta para o usuario a senha do token
                            TokenUtil.MensagemSenhaA3();
                            Form dialogoSenha = new SolicitaSenha();
                            if (dialogoSenha.ShowDialog() != DialogResult.OK)
                                throw new System.Exception("Operação cancelada pelo usuário.");                         
                        }

                        if (Configuracao.instance().getLembrarSenha())
                        {
                            TokenUtil.LogarToken(getSenhaCertificado(), getTipoProvedorCSP(), getProvedorCSP());
                        }
                    }
                    // For tokens, reading PrivateKey is the step that can raise the incorrect-PIN
                    // CryptographicException handled below.
                    signedXml.SigningKey = cert.PrivateKey;
                }
                catch (System.Security.Cryptography.CryptographicException e)
                {
                    // The incorrect-PIN case is detected by matching the Portuguese system message
                    // text, so it only works where Windows produces messages in that language.
                    if (e.Message.ToUpper().IndexOf("O PIN APRESENTADO ESTÁ INCORRETO") >= 0)
                    {
                        throw new System.Exception(e.Message + "\nVerifique as configurações do certificado. \nApós 3 tentativas seu certificado será inutilizado.");
                    }
                    try
                    {
                        Console.WriteLine("Erro ao ler a chave privada: " + e.Message + " Será usado o método de encriptação alternativo.");

                        // Obtém o CSP que está configurado
                        ProviderNameType csp = getCSP();

                        if (csp == null)
                        {
                            throw new System.Exception("Não foi configurado nenhum CSP. Não será possível usar o método alternativo.");
                        }
                        
                        CspParameters cspParam = new CspParameters();
                        cspParam.ProviderName = csp.Name;
                        cspParam.ProviderType = csp.Type;
                        // The key already in the CSP's default container; never a new random key.
                        cspParam.Flags = CspProviderFlags.UseDefaultKeyContainer | CspProviderFlags.UseExistingKey;
                        RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider(cspParam);
                        signedXml.SigningKey = rsaProvider;
                    }
                    catch (System.Security.Cryptography.CryptographicException emException)
                    {
                        throw new System.Exception(emException.Message + "\nVerifique o provedor CSP escolhido");
                    }
                }
                catch (Exception ex)
                {
                    // Rethrowing only the message keeps the text but drops the original exception
                    // type and stack trace.
                    throw new System.Exception(ex.Message);
                }

              

                signedXml.AddReference(reference);

                // **********************************************************
                // PASSO 5: Calcula a assinatura digital
                Console.WriteLine("Passo 5: Calcular a assinatura digital");
                // The key and the reference must be set before this point; ComputeSignature uses
                // both.
                signedXml.ComputeSignature();

                // **********************************************************
                // PASSO 6: Adiciona a chave para verificaçãodo Cliente
                Console.WriteLine("Passo 6: Adicionar o certificado ao documento NF-e assinado,");
                KeyInfo keyInfo = new KeyInfo();
                // Embeds the certificate so the receiver can verify the signature without a
                // separate copy of it.
                keyInfo.AddClause(new KeyInfoX509Data(cert));
                signedXml.KeyInfo = keyInfo;

                // **********************************************************
                // PASSO 7: Origem do \"bloco \" que contem a assinatura:
                // retorna o xml da assinatura para guardar no XmlDocument
                Console.WriteLine("Passo 7: Obter o \"bloco\" que representa o XML da assinatura");
                XmlElement xmlDigitalSignature = signedXml.GetXml();

                // **********************************************************
                // PASSO 8: Adiciona o nodo da assinatura no XmlDocument
                Console.WriteLine("Passo 8: Adicionar o Elemento de assinatura ao documento NF-e");

                //Se não tiver Id, adiciona a assinatura no nodoXMl
                if (id == null)
                {
                    // Without an Id the signature goes inside the element; with an Id it becomes a
                    // sibling, appended to the parent.
                    node.AppendChild(xmlDoc.ImportNode(xmlDigitalSignature, true));
                }
                else
                {
                    //Se tiver Id: insere na tag pai
                    node.ParentNode.AppendChild(xmlDoc.ImportNode(xmlDigitalSignature, true));
                }

            }

            Console.WriteLine("Passo 9: Gravar o docmento NF-e assinado");
            // **********************************************************            
            /*
             * Saida de arquivo em UTF-8 sem BOM
             */
            XmlTextWriter writer = new XmlTextWriter(arquivoSaida, new UTF8Encoding(false));

            xmlDoc.WriteTo(writer);
            writer.Close();
            
            Console.WriteLine("Saindo de assinaXML(" + nomeTag + ", " + arquivoEntrada + ", " + arquivoSaida + ")");

        }

        /// <summary>
        /// Returns the installed CSP whose name matches the configured one exactly, or null if none
        /// matches or enumeration failed.
        /// </summary>
        public ConsoleApplication1.model.ProviderNameType getCSP() {
            List<ConsoleApplication1.model.ProviderNameType> csps = obterListaCSPs();

            String config = Configuracao.instance().getNomeCSP();

            foreach (ConsoleApplication1.model.ProviderNameType csp in csps)
            {
                if (config == csp.Name)
                {
                    return csp;                    
                }
            }

            return null;
        }

        public void assinaSP(string nomeTag, string arquivoEntrada, string arquivoSaida)
        {
           //usa o codigo de exemplo do metodo assinaXML e sobrescreve alguns metodos usados para assinar
            AssinaturaSP sp = new AssinaturaSP();
            sp.assinaSP(nomeTag, arquivoEntrada, arquivoSaida, getCertificado());
        }

        public X509Certificate2 getCertificado()
        {
            return obterCertificadoRepositorio(Configuracao.instance().getNomeCertificado());
        }

        public X509Certificate2 getCertificado(string nome)
        {
            return obterCertificadoRepositorio(nome);
        }

        /**
         * Verifica o certificado configurado e, se for A3, solicita ou aplica a senha do token
         */
        public void ValidaConfigA3()
        {
            X509Certificate2 cert = getCertificado();

            if (cert == null) throw new System.Exception("Certificado Digital não encontrado");
            if (!cert.HasPrivateKey) throw new System.Exception("Certificado Digital deve possuir chave privada.");

            try
            {
                if (TokenUtil.IsA3(cert.Subject))
                {
                    if (!Configuracao.instance().ExisteConfiguracaoDeSenhaAutomatica())
                    {
                        // pergunta para o usuario a senha do token
                        TokenUtil.MensagemSenhaA3();
                        Form dialogoSenha = new SolicitaSenha();
                        if (dialogoSenha.ShowDialog() != DialogResult.OK)
                            throw new System.Exception("Operação cancelada pelo usuário.");
                    }

                    if (Configuracao.instance().getLembrarSenha())
                    {
                        TokenUtil.LogarToken(getSenhaCertificado(), getTipoProvedorCSP(), getProvedorCSP());
                    }
                }
            }
            catch (System.Security.Cryptography.CryptographicException e)
            {
                // A wrong PIN gets a warning about the remaining attempts; any other crypto error
                // is passed on with only its message.
                if (e.Message.ToUpper().IndexOf("O PIN APRESENTADO ESTÁ INCORRETO") >= 0)
                {
                    throw new System.Exception(e.Message + "\nVerifique as configurações do certificado. \nApós 3 tentativas seu certificado será inutilizado.");
                }
                throw new System.Exception(e.Message);
            }
            catch (Exception ex)
            {
                throw new System.Exception(ex.Message);
            }
        }

        /**
         * Procura no repositório do usuário atual o certificado com o Subject informado
         */
        protected X509Certificate2 obterCertificadoRepositorio(string sCertificadoSubject)
        {
            Console.WriteLine("Entrando em obterCertificadoRepositorio(" + sCertificadoSubject + ")");

            X509Certificate2 retorno = null;

            X509Store store = new X509Store("My", StoreLocation.CurrentUser);
            try
            {
                store.Open(OpenFlags.OpenExistingOnly);
                X509Certificate2Collection collection = store.Certificates;
                foreach (X509Certificate2 x509 in collection)
                {
                    if (x509.Subject == sCertificadoSubject)
                    {
                        retorno = x509;
                        break;
                    }
                }
            }
            finally
            {
                store.Close();
            }

            Console.WriteLine("Saindo de obterCertificadoRepositorio(" + sCertificadoSubject + "); Retorno: " + (retorno == null ? null : retorno.ToString()));

            return retorno;
        }

        protected Configuracao getConfiguracao()
        {
            return Configuracao.instance();
        }
    }
}
