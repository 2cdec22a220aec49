/*
 * Builds fixed-width signature strings from elements of an XML file, signs them, writes the
 * results back into the document, and reads and writes user settings in an INI file.
 * AssinaturaSP.assinaSP picks one of three flows by tag name. Each flow loads the whole input
 * file, builds a string from each matching element's child fields, passes it to the nested
 * AssinadorSP, and stores the result in a child element before saving the document to the output
 * path. AssinadorSP hashes the string with SHA-1 and returns either the hex hash or a Base64 RSA
 * signature, depending on the note type read through the Configuracao singleton. Configuracao
 * keeps its values under the NFe section of an INI file, storing passwords in a reversible digit
 * encoding.
 */
namespace ConsoleApplication1
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// Holds no state between calls: each flow creates its own document and signer, and writes the
    /// output file once at the end.
    /// </summary>
    internal class AssinaturaSP
    {
        /// <summary>
        /// Matches the tag name exactly and case-sensitively. Any other value, including null,
        /// throws InvalidOperationException before any file is read.
        /// </summary>
        public void assinaSP(string nomeTag, string arquivoEntrada, string arquivoSaida, X509Certificate2 certificado)
        {
            if (nomeTag == "RPS")
            {
                assinaRPS(nomeTag, arquivoEntrada, arquivoSaida, certificado);
            }
            else if (nomeTag == "Detalhe")
            {
                assinaDetalhe(nomeTag, arquivoEntrada, arquivoSaida, certificado);
            }
            else if (nomeTag == "Lote")
            {
                assinaLote(nomeTag, arquivoEntrada, arquivoSaida, certificado);
            }
            else throw new InvalidOperationException("Tag desconhecida: " + nomeTag);
        }

        /// <summary>
        /// Signs every element with the given tag name using the 20-character ChaveNFe string and
        /// appends the result as AssinaturaCancelamento. The output is written only after every
        /// element succeeds, so an exception on any element leaves no output file.
        /// </summary>
        private void assinaDetalhe(string nomeTag, string arquivoEntrada, string arquivoSaida, X509Certificate2 certificado)
        {
            XmlDocument oDocNFE = carregaDocumento(arquivoEntrada);
            AssinadorSP assinador = new AssinadorSP(certificado);
            XmlNodeList oListaDetalhe = oDocNFE.GetElementsByTagName(nomeTag);

            foreach (XmlNode node in oListaDetalhe)//typically only one nodeList
            {
                string toSign = montaStringCancelamento(node);
                string signature = assinador.assinatura(toSign);
                //preenche o DocNFSe
                preencheNodoFim("AssinaturaCancelamento", oDocNFE, node, signature);
            }
            gravaDocumento(arquivoSaida, oDocNFE);
        }

        /// <summary>
        /// Same flow as assinaDetalhe, but uses the 86-character RPS string and places Assinatura
        /// before the element's other children.
        /// </summary>
        private void assinaRPS(string nomeTag, string arquivoEntrada, string arquivoSaida, X509Certificate2 certificado)
        {
            Console.WriteLine("Entrando em assinaRPS(" + nomeTag + ", " + arquivoEntrada + ", " + arquivoSaida + ")");
            Console.WriteLine("Passo 1: Obter os objetos principais: Documento XML e Certificado digital");

            XmlDocument oDocNFE = carregaDocumento(arquivoEntrada);
            AssinadorSP assinador = new AssinadorSP(certificado);
            XmlNodeList oListaRPS = oDocNFE.GetElementsByTagName(nomeTag);

            foreach (XmlNode node in oListaRPS)
            {
                string toSign = montaStringRPS(node);
                string signature = assinador.assinatura(toSign);
                //preenche o DocNFSe
                preencheNodo("Assinatura", oDocNFE, node, signature);
            }
            gravaDocumento(arquivoSaida, oDocNFE);

            Console.WriteLine("Saindo de assinaRPS(" + nomeTag + ", " + arquivoEntrada + ", " + arquivoSaida + ")");
        }


        /// <summary>
        /// nomeTag appears only in the log lines. Elements are always looked up by the name RPS and
        /// signed with the 94-character string from montaStringLote.
        /// </summary>
        private void assinaLote(string nomeTag, string arquivoEntrada, string arquivoSaida, X509Certificate2 certificado)
        {
            Console.WriteLine("Entrando em assinaLote(" + nomeTag + ", " + arquivoEntrada + ", " + arquivoSaida + ")");
            Console.WriteLine("Passo 1: Obter os objetos principais: Documento XML e Certificado digital");

            XmlDocument oDocNFE = carregaDocumento(arquivoEntrada);
            AssinadorSP assinador = new AssinadorSP(certificado);
            XmlNodeList oListaRPS = oDocNFE.GetElementsByTagName("RPS");

            foreach (XmlNode node in oListaRPS)
            {
                string toSign = montaStringLote(node);
                string signature = assinador.assinatura(toSign);
                //preenche o DocNFSe
                preencheNodo("Assinatura", oDocNFE, node, signature);
            }
            gravaDocumento(arquivoSaida, oDocNFE);
            Console.WriteLine("Saindo de assinaLote(" + nomeTag + ", " + arquivoEntrada + ", " + arquivoSaida + ")");
        }

        /// <summary>
        /// Reuses an existing direct child with that name, so signing the same file twice
        /// overwrites the value instead of adding a second element. A new element is inserted
        /// before all other children and, created through CreateElement with no namespace, carries
        /// none.
        /// </summary>
        private void preencheNodo(string nomeNodo, XmlDocument oDocNFE, XmlNode elemento, string convertido)
        {
            XmlNode assin = elemento.SelectSingleNode(nomeNodo);
            if (assin == null)
            {
                assin = oDocNFE.CreateElement(nomeNodo);
                elemento.InsertBefore(assin, elemento.FirstChild);
            }
            assin.InnerText = convertido;
        }

        /// <summary>
        /// Same as preencheNodo, except that a new element is appended after the last child.
        /// </summary>
        private void preencheNodoFim(string nomeNodo, XmlDocument oDocNFE, XmlNode elemento, string convertido)
        {
            XmlNode assin = elemento.SelectSingleNode(nomeNodo);
            if (assin == null)
            {
                assin = oDocNFE.CreateElement(nomeNodo);
                elemento.AppendChild(assin);
            }
            assin.InnerText = convertido;
        }

        /// <summary>
        /// UTF8Encoding(false) writes UTF-8 without a byte-order mark. Closing the writer flushes
        /// the buffered output to the file.
        /// </summary>
        private void gravaDocumento(string arquivoSaida, XmlDocument oDocNFE)
        {
            // Grava o XML assinado no arquivo de saida
            XmlTextWriter arqNFSeAssinada = new XmlTextWriter(arquivoSaida, new UTF8Encoding(false));
            oDocNFE.WriteTo(arqNFSeAssinada);
            arqNFSeAssinada.Close();
        }

        /// <summary>
        /// With XmlDocument's default PreserveWhitespace of false, insignificant whitespace is
        /// dropped on load, so the saved file may be formatted differently from the input.
        /// </summary>
        private XmlDocument carregaDocumento(string arquivoEntrada)
        {
            // Carrega o Xml do arquivo de entrada
            XmlDocument oDocNFSe = new XmlDocument();
            oDocNFSe.Load(arquivoEntrada);
            return oDocNFSe;
        }

        /// <summary>
        /// Layout: InscricaoPrestador zero-padded to 8 digits, then NumeroNFe zero-padded to 12;
        /// for example, "123" and "45" give "00000123000000000045". PadLeft never truncates, so a
        /// longer field pushes the total past 20 and triggers the FormatException.
        /// </summary>
        private string montaStringCancelamento(XmlNode elemento){
            StringBuilder sb = new StringBuilder();

            // A documentação informa que deve ser colocado o valor + espaço enquanto possuir tamanho
            // Para tornar tolerante à mudanças, deve-se colocar o valor + espaço enquanto não atingir o tamanho total
            
            sb.Append(obtemCampo("ChaveNFe/InscricaoPrestador", elemento).PadLeft(8, '0'));
            sb.Append(obtemCampo("ChaveNFe/NumeroNFe", elemento).PadLeft(12, '0'));

            String ret = sb.ToString();
            Console.WriteLine("String de assinatura: " + ret);
            if (ret.Length != 20)
            {
                throw new FormatException("Erro interno ao montar o string de assinatura: o comprimento (" + ret.Length.ToString() + ") difere de 20.");
            }
            return ret;
        }

        private string montaStringRPS(XmlNode elemento)
        {
            StringBuilder sb = new StringBuilder();

            // A documentação informa que deve ser colocado o valor + espaço enquanto possuir tamanho
            // Para tornar tolerante à mudanças, deve-se colocar o valor + espaço enquanto não atingir o tamanho total

            string im = obtemCampo("ChaveRPS/InscricaoPrestador", elemento);
            sb.Append(im.PadLeft(8, '0'));

            string serieRPS = obtemCampo("ChaveRPS/SerieRPS", elemento);
            // SerieRPS is padded with trailing spaces, not zeros, to 5 characters.
            sb.Append(serieRPS.PadRight(5, ' '));

            string numeroRPS = obtemCampo("ChaveRPS/NumeroRPS", elemento);
            sb.Append(numeroRPS.PadLeft(12, '0'));

            // Removing the dashes turns a yyyy-MM-dd value into 8 digits. Any other format changes
            // the length and fails the final check.
            sb.Append(obtemCampo("DataEmissao", elemento).Replace("-", ""));
            // TributacaoRPS and StatusRPS are copied unchanged and must be one character each for
            // the total to reach 86.
            sb.Append(obtemCampo("TributacaoRPS", elemento));
            sb.Append(obtemCampo("StatusRPS", elemento));
            // Only the exact text "true" yields S; "True", "1" or a missing element yield N.
            sb.Append(obtemCampo("ISSRetido", elemento).Equals("true") ? "S" : "N");
            // Both amounts become 15-digit strings in cents. A missing ValorServicos or
            // ValorDeducoes makes Double.Parse in obtemCampoNumerico throw FormatException.
            sb.Append(obtemCampoNumerico("ValorServicos", elemento, 15, 2));
            sb.Append(obtemCampoNumerico("ValorDeducoes", elemento, 15, 2));
            sb.Append(obtemCampo("CodigoServico", elemento).PadLeft(5, '0'));

            string cnpj;
            string cpf;

            cpf = obtemCampo("CPFCNPJTomador/CPF", elemento);
            cnpj = obtemCampo("CPFCNPJTomador/CNPJ", elemento);


            // Indicator is 1 when a CPF is present, otherwise 2 when a CNPJ is present, otherwise
            // 3. CPF takes precedence when both exist.
            sb.Append((cpf != "") ? "1" : ((cnpj != "") ? "2" : "3"));
            // The chosen number is zero-padded to 14 digits; with no number at all it becomes
            // fourteen zeros.
            sb.Append(((cpf != "") ? cpf : ((cnpj != "") ? cnpj : "")).PadLeft(14, '0'));

            String ret = sb.ToString();

            Console.WriteLine("String de assinatura: " + ret);
            // Width total: 8+5+12+8+1+1+1+15+15+5+1+14 = 86.
            if (ret.Length != 86)
            {
                throw new FormatException("Erro interno ao montar o string de assinatura: o comprimento (" + ret.Length.ToString() + ") difere de 86.");
            }
            return ret;
        }

        private String montaStringLote(XmlNode elemento)
        {
            StringBuilder sb = new StringBuilder();

            string im = obtemCampo("InscricaoMunicipalPrestador", elemento);
            // The prestador field is 11 digits wide here, against 8 in the RPS layout.
            sb.Append(im.PadLeft(11, '0'));

            string serieRPS = obtemCampo("SerieRPS", elemento);
            sb.Append(serieRPS.PadRight(5, ' '));

            string numeroRPS = obtemCampo("NumeroRPS", elemento);
            sb.Append(numeroRPS.PadLeft(12, '0'));

            string dataEmissaoRPS = obtemCampo("DataEmissaoRPS", elemento);
            // Only the first 10 characters are kept, so a non-empty value shorter than that throws
            // ArgumentOutOfRangeException. An empty value adds nothing and leaves the string 8
            // characters short.
            sb.Append((dataEmissaoRPS != "") ? dataEmissaoRPS.Substring(0, 10).Replace("-", "") : dataEmissaoRPS);

            string tributacao = obtemCampo("Tributacao", elemento);
            // Tributacao is padded with trailing spaces to two characters.
            sb.Append(tributacao.PadRight(2, ' '));

            string situacaoRPS = obtemCampo("SituacaoRPS", elemento);
            // Uses the first character of SituacaoRPS, or N when it is missing.
            sb.Append((situacaoRPS != "") ? situacaoRPS.Substring(0, 1) : "N");
            
            string tipoRecolhimento = obtemCampo("TipoRecolhimento", elemento);
            // The value A becomes N; any other value, including a missing one, becomes S.
            sb.Append((tipoRecolhimento == "A") ? "N" : "S");
            
            // Totals are kept as whole cents: obtemCampoNumerico returns, for example,
            // "000000000015050" for 150.50, which parses back to 15050.
            double valorTotal = 0;
            foreach (XmlNode item in elemento.SelectNodes("Itens/Item"))
            {
                valorTotal += double.Parse(obtemCampoNumerico("ValorTotal", item, 15, 2));
            }
            double valorDeducao = 0;

            // Deductions are summed only when a Deducoes element exists with non-empty text.
            if (obtemCampo("Deducoes", elemento).Length > 0)
            {
                foreach (XmlNode deducao in elemento.SelectNodes("Deducoes/Deducao"))
                {
                    valorDeducao += double.Parse(obtemCampoNumerico("ValorDeduzir", deducao, 15, 2));
                }
            }
            // The first amount is the net in cents, total minus deductions; for example, items of
            // 15050 and deductions of 1000 give "000000000014050".
            sb.Append((valorTotal - valorDeducao).ToString().PadLeft(15, '0'));
            sb.Append(valorDeducao.ToString().PadLeft(15, '0'));
            
            string codigoAtividade = obtemCampo("CodigoAtividade", elemento);
            sb.Append(codigoAtividade.PadLeft(10, '0'));

            string cpfCnpjTomador = obtemCampo("CPFCNPJTomador", elemento);
            sb.Append(cpfCnpjTomador.PadLeft(14, '0'));

            String ret = sb.ToString();
            Console.WriteLine("String de assinatura: " + ret);
            // Width total: 11+5+12+8+2+1+1+15+15+10+14 = 94.
            if (ret.Length != 94)
            {
                throw new FormatException("Erro interno ao montar a string de assinatura: o comprimento (" + ret.Length.ToString() + ") difere de 94.");
            }
            return ret;
        }

        /// <summary>
        /// Returns the text of the first node matching the relative XPath, or an empty string when
        /// none matches, so callers treat a missing field as empty. Unprefixed names in the path
        /// match only elements that have no namespace.
        /// </summary>
        private String obtemCampo(String xPath, XmlNode nodoBase)
        {
            XmlNode node = nodoBase.SelectSingleNode(xPath);
            if (node == null)
            {
                return "";
            }
            else
            {
                return node.InnerText;
            }
        }

        /// <summary>
        /// Reads the text with '.' as the decimal separator, scales it by 10 to the power precisao,
        /// rounds, and zero-pads to tamanho. For example, "1234.5" with precisao 2 gives 123450 and
        /// then "000000000123450". Empty or missing input throws FormatException, and Math.Round
        /// rounds halves to even by default.
        /// </summary>
        private String obtemCampoNumerico(String xPath, XmlNode nodoBase, int tamanho, int precisao)
        {
            String str = obtemCampo(xPath, nodoBase);
            double d = Double.Parse(str, CultureInfo.InvariantCulture);
            for (int i = 0; i < precisao; i++)
            {
                d = d * 10;
            }
            return Convert.ToString((long)Math.Round(d)).PadLeft(tamanho, '0');
        }


        // classe interna responsavel pela assinatura
        class AssinadorSP
        {
            /// <summary>
            /// ASCII encoding replaces any non-ASCII character with '?' before hashing, so accented
            /// text is hashed as '?'.
            /// </summary>
            private System.Text.ASCIIEncoding enc;

            private RSACryptoServiceProvider rsa;			//RSACryptoServiceProvider
            private RSAPKCS1SignatureFormatter rsaf;		//RSAPKCS1SignatureFormatter
            private SHA1CryptoServiceProvider sha1;
            /// <summary>
            /// Rejects a null certificate or one without a private key, then prepares a PKCS#1
            /// formatter over the certificate's RSA private key with SHA-1 declared as the hash.
            /// The signature itself is created later, in assinatura, from a precomputed hash.
            /// </summary>
            public AssinadorSP(X509Certificate2 certificado)
            {
                if (certificado == null)
                {
                    throw new Exception("Certificado Digital não encontrado");
                }

                // pegar a chave privada
                if (!certificado.HasPrivateKey)
                {
                    throw new Exception("Certificado Digital deve possuir chave privada.");
                }
                

                this.enc = new System.Text.ASCIIEncoding();

                rsa = certificado.PrivateKey as RSACryptoServiceProvider;

                rsaf = new RSAPKCS1SignatureFormatter(rsa);

                // Define SHA-1 como algoritmo de hash da assinatura
                rsaf.SetHashAlgorithm("SHA1");
                // A single SHA-1 instance is reused for every string this signer processes.
                this.sha1 = new System.Security.Cryptography.SHA1CryptoServiceProvider();
            }

            /**
             * Assina a informacao
             *
             * @param origem string a assinar
             * @return assinatura em Base64, ou o hash SHA-1 em hexadecimal para Campinas
             */
            public string assinatura(string origem)
            {
                string ret;
                byte[] OBytes = this.enc.GetBytes(origem);
                byte[] OHash = this.sha1.ComputeHash(OBytes);

                // The note type is read through the Configuracao singleton on every call, so a
                // changed setting affects the next signature.
                if (Configuracao.instance().getTipoNota() == TipoNota.Campinas)
                {
                    // Produces 40 lowercase hex characters from the 20-byte hash without dashes;
                    // this branch uses no private-key operation.
                    ret = BitConverter.ToString(OHash).Replace("-", "").ToLower();
                }
                else
                {
                    // CreateSignature receives the already computed hash, not the text, and it
                    // must match the declared SHA1 algorithm's 20-byte size.
                    byte[] sig = this.rsaf.CreateSignature(OHash);
                    ret = Convert.ToBase64String(sig);
                }
                return ret;
            }
        }
    }



    // configuração de usuario
    internal class Configuracao
    {
        /// <summary>
        /// Created lazily by instance() and shared by every caller afterwards.
        /// </summary>
        private static Configuracao _instance;
        private Ini.IniFile iniFile;

        public static Configuracao instance()
        {
            if (_instance == null)
            {
                _instance = new Configuracao();
            }
            return _instance;
        }

        /// <summary>
        /// Points at GarreFen.ini in the application's startup folder. The IniFile object is
        /// created on first use and kept for the lifetime of the instance.
        /// </summary>
        protected Ini.IniFile getIniFile()
        {
            if (iniFile == null)
            {
                iniFile = new Ini.IniFile(System.Windows.Forms.Application.StartupPath + "\\GarreFen.ini");
            }

            return iniFile;

        }


        // constantes
        private static String SECAO = "NFe";
        /// <summary>
        /// Key names inside the NFe section. CHAVE_ARQUIVOS_XSD is a prefix that getArquivosXSD
        /// joins with a type suffix.
        /// </summary>
        private static String CHAVE_CERTIFICADO = "nomeCertificado";
        private static String CHAVE_SERIE_CERTIFICADO = "serieCertificado";
        private static String CHAVE_PRAZO_CERTIFICADO = "prazoCertificado";
        private static String CHAVE_NOME_CSP = "nomeCSP";
        private static String CHAVE_TIPO_CSP = "tipoCSP";
        private static String CHAVE_SENHA_CERTIFICADO = "senhaCertificado";
        private static String CHAVE_LEMBRAR_SENHA = "lembrarSenha";
        private static String CHAVE_TIPO_NOTA = "tipoNota";
        private static String CHAVE_TIPO_AMBIENTE = "tipoAmb";
        private static String CHAVE_TIMEOUT = "timeOut";
        private static String CHAVE_PROXY_URL = "proxyURL";
        private static String CHAVE_PROXY_USUARIO = "proxyUsuario";
        private static String CHAVE_PROXY_SENHA = "proxySenha";
        private static String CHAVE_PASTA_XSD = "pastaXSD";
        private static String CHAVE_ARQUIVOS_XSD = "arquivosXSD";

        public String getNomeCertificado()
        {
            return getIniFile().IniReadValue(SECAO, CHAVE_CERTIFICADO);
        }
        public void setNomeCertificado(String nome)
        {
            getIniFile().IniWriteValue(SECAO, CHAVE_CERTIFICADO, nome);
        }
        public String getNomeCSP()
        {
            return getIniFile().IniReadValue(SECAO, CHAVE_NOME_CSP);
        }
        public int getTipoCSP()
        {
            // int.Parse throws when the key is missing (empty text) or not numeric.
            return int.Parse(getIniFile().IniReadValue(SECAO, CHAVE_TIPO_CSP));
        }
        public void setTipoCSP(int tipo)
        {
            getIniFile().IniWriteValue(SECAO, CHAVE_TIPO_CSP, tipo.ToString());
        }
        public void setNomeCSP(String nome)
        {
            getIniFile().IniWriteValue(SECAO, CHAVE_NOME_CSP, nome);
        }
        /// <summary>
        /// A missing key falls back to TipoNota.BH. Otherwise the text must name an enum member
        /// exactly, since this Enum.Parse overload is case-sensitive, or an ArgumentException is
        /// thrown.
        /// </summary>
        public TipoNota getTipoNota()
        {
            string str_TipoNota = getIniFile().IniReadValue(SECAO, CHAVE_TIPO_NOTA);
            return (str_TipoNota == "") ?
                TipoNota.BH :
                (TipoNota)System.Enum.Parse(typeof(TipoNota), str_TipoNota);
        }
        public void setTipoNota(TipoNota nome)
        {
            getIniFile().IniWriteValue(SECAO, CHAVE_TIPO_NOTA, nome.ToString());
        }
        public String getTipoAmbiente()
        {
            string amb = getIniFile().IniReadValue(SECAO, CHAVE_TIPO_AMBIENTE);
            // Keeps only the first three characters in upper case, so "producao" gives "PRO". A
            // non-empty value shorter than three characters throws.
            return (amb == "") ? "" : amb.Substring(0, 3).ToUpper();
        }
        public void setTipoAmbiente(String nome)
        {
            getIniFile().IniWriteValue(SECAO, CHAVE_TIPO_AMBIENTE, nome);
        }
        public String getProxyURL()
        {
            return getIniFile().IniReadValue(SECAO, CHAVE_PROXY_URL);
        }
        public void setProxyURL(String nome)
        {
            getIniFile().IniWriteValue(SECAO, CHAVE_PROXY_URL, nome);
        }
        public String getProxyUsuario()
        {
            return getIniFile().IniReadValue(SECAO, CHAVE_PROXY_USUARIO);
        }
        public void setProxyUsuario(String nome)
        {
            getIniFile().IniWriteValue(SECAO, CHAVE_PROXY_USUARIO, nome);
        }
        public String getProxySenha()
        {
            // The proxy password is stored encoded by setProxySenha and decoded here.
            return DescriptografarAscii(getIniFile().IniReadValue(SECAO, CHAVE_PROXY_SENHA));
        }
        public void setSenhaCertificado(String senha)
        {
            // Only the encoded form is written to the INI file.
            senha = CriptografiaAscii(senha);
            getIniFile().IniWriteValue(SECAO, CHAVE_SENHA_CERTIFICADO, senha);
        }
        public String getSenhaCertificado()
        {
            return DescriptografarAscii(getIniFile().IniReadValue(SECAO, CHAVE_SENHA_CERTIFICADO));
        }
        public int getTimeOut()
        {
            string TimeOut =  getIniFile().IniReadValue(SECAO, CHAVE_TIMEOUT);
            // Defaults to 30000 when unset; a non-numeric value throws.
            if ("".Equals(TimeOut)) return 30000;
            else return int.Parse(TimeOut);
        }
        public void setProxySenha(String nome)
        {
            nome = CriptografiaAscii(nome);
            getIniFile().IniWriteValue(SECAO, CHAVE_PROXY_SENHA, nome);
        }
        public String getSerieCertificado()
        {
            return getIniFile().IniReadValue(SECAO, CHAVE_SERIE_CERTIFICADO);
        }
        public void setSerieCertificado(String serie)
        {
            getIniFile().IniWriteValue(SECAO, CHAVE_SERIE_CERTIFICADO, serie);
        }
        public DateTime? getValidadeCertificado()
        {
            String data = getIniFile().IniReadValue(SECAO, CHAVE_PRAZO_CERTIFICADO);

            // The value is parsed with the current culture, and setValidadeCertificado also writes
            // it with the current culture, so a round trip needs the same culture.
            if (data != null && ! "".Equals(data.Trim())) return DateTime.Parse(data);
            return null;
        }
        public void setValidadeCertificado(DateTime? data)
        {
            getIniFile().IniWriteValue(SECAO, CHAVE_PRAZO_CERTIFICADO, 
                (data == null) ? "" : data.ToString());
        }
        public String getPastaXSD(){
            return getIniFile().IniReadValue(SECAO, CHAVE_PASTA_XSD);
        }
        public void setPastaXSD(String s){
            getIniFile().IniWriteValue(SECAO, CHAVE_PASTA_XSD, s);
        }
        public String getArquivosXSD(String tipo){
            // For example, tipo "RPS" reads the key arquivosXSD.RPS.
            return getIniFile().IniReadValue(SECAO, CHAVE_ARQUIVOS_XSD + "." + tipo);
        }
        public bool ExisteConfiguracaoDeSenhaAutomatica()
        {
            String lembrarSenha = getIniFile().IniReadValue(SECAO, CHAVE_LEMBRAR_SENHA);
            // True for any stored value, including N, so it tells whether a choice was saved, not
            // which choice.
            return !lembrarSenha.Equals("");
        }
        public bool getLembrarSenha()
        {
            String lembrarSenha = getIniFile().IniReadValue(SECAO, CHAVE_LEMBRAR_SENHA);
            // Only the exact value S counts as remembering the password.
            return lembrarSenha == "S";
        }
        public void setLembrarSenha(bool lembrarSenha)
        {
            String valor = null;
            if (lembrarSenha) valor = "S";
            else valor = "N";

            getIniFile().IniWriteValue(SECAO, CHAVE_LEMBRAR_SENHA, valor);
        }

        /// <summary>
        /// Reverses the text, then writes each character's ASCII code, giving codes under 100 one
        /// leading zero. For example, "ab" becomes "ba", whose codes 98 and 97 are written as
        /// "098097". Non-ASCII characters become '?', which is code 63 and written as "063".
        /// </summary>
        static String CriptografiaAscii(String Codigo)
        {
            System.Text.Encoding ASCII = System.Text.Encoding.ASCII;
            String aux = "";
            //Reverte os caracteres na string
            for (int i = Codigo.Length - 1; i >= 0; i--)
                aux += Codigo.Substring(i, 1);
            String ret = "";
            //Converte os caracteres na string para o valor único do ASCII             
            byte[] Bytes = ASCII.GetBytes(aux); //Atribui a cada letra ao valor do array
            foreach (byte bByte in Bytes)
                ret += bByte.ToString().Length < 3 ? "0" + bByte.ToString() : bByte.ToString();
            return ret;
        }

        /// <summary>
        /// Undoes CriptografiaAscii. Three-digit groups are read from the end so their order is
        /// reversed, turning "098097" into "097098", and each group then becomes its character,
        /// giving "ab". The input length is expected to be a multiple of three.
        /// </summary>
        static String DescriptografarAscii(String Codigo)
        {
            String aux = "";
            int pos = Codigo.Length;
            //Separa cada valor numerico de 3 caracteres 			
            for (int i = Codigo.Length / 3; 0 < i; i--)
            {
                pos -= 3;
                aux += Codigo.Substring(pos >= 3 ? pos : 0, 3);
            }
            String ret = "";
            pos = 0;
            //Converta cada caracter numerico para o valor ASCII correspondente
            for (int i = aux.Length / 3; 0 <= i; i--)
            {
                if (pos < aux.Length)
                {
                    ret += System.Convert.ToChar(System.Convert.ToInt16(aux.Substring(pos, 3))).ToString();
                }
                pos += 3;
            }
            return ret;
        }
    }
}
