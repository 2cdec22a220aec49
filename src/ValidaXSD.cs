/*
 * Validates an XML file against the XSD schemas configured for a given type, and collects every
 * schema error instead of stopping at the first one. validaArquivo builds the schema set for the
 * type, clears the shared error list, reads the whole file with a validating reader, and returns
 * the messages that validationHandler gathered. processa prints those messages and returns a flag,
 * while validaExcecao throws one exception listing them. Schema files are found by splitting a
 * configured mask on semicolons and matching each part inside the configured folder.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.IO;

namespace ConsoleApplication1
{
    class ValidaXSD
    {
        private XmlSchemaSet schemas;
        /// <summary>
        /// validationHandler fills this list, and validaArquivo clears it at the start of each run,
        /// so each returned array holds only that run's messages.
        /// </summary>
        private List<string> erros = new List<string>();

        public ValidaXSD() { }

        public Boolean processa(String tipo, String nomeArquivo) {
            String[] result = validaArquivo(tipo, nomeArquivo);
            if (result == null || result.Length == 0)
            {
                Console.WriteLine("Validacao de XSD: OK.");
                return true;
            }
            else
            {
                Console.WriteLine("Validacao de XSD: " + result.Length + " Erro(s):");
                foreach (String erro in result)
                {
                    Console.WriteLine("\t\t" + erro);
                }
                return false;
            }
        }

        public void validaExcecao(String tipo, String nomeArquivo)
        {
            String[] result = validaArquivo(tipo, nomeArquivo);
            if (result == null || result.Length == 0)
            {
                Console.WriteLine("Validacao de XSD: OK.");
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Validacao de XSD: ").Append(result.Length).Append(" Erro(s):");
                sb.Append("\n----");
                foreach (String erro in result)
                {
                    sb.Append("\n\t\t").Append(erro);
                }
                sb.Append("\n----");
                // With two errors the message is the count line, a dashed line, one tab-indented
                // line per error, and a closing dashed line.
                throw new Exception(sb.ToString());
            }
        }

        public String[] validaArquivo(String tipo, String nomeArquivo)
        {
            // This rebuilds the schemas field on every call, so it must run before the field is
            // added to the reader settings.
            carregaXSD(tipo);
            erros.Clear();
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.Schemas.Add(schemas);
            settings.ValidationType = ValidationType.Schema;
            // Because a handler is attached, schema errors go to the handler instead of being
            // thrown, so the reader keeps going and every error is collected.
            settings.ValidationEventHandler += new ValidationEventHandler(validationHandler);
            // Validation happens as nodes are read, so the empty loop only drives the reader to
            // the end of the document.
            using (XmlReader reader = XmlReader.Create(nomeArquivo, settings))
            {
                while (reader.Read()) { };
            }
            return erros.ToArray();
        }

        private void carregaXSD(String tipo)
        {
            XmlSchemaSet xmlSchemaSet = new XmlSchemaSet();
            FileInfo[] arquivosXSD = obtemXSDTipo(tipo);
            foreach (FileInfo file in arquivosXSD)
            {
                Console.WriteLine("Carregando XSD: " + file.FullName);
                XmlTextReader r = new XmlTextReader(file.FullName);
                // A null namespace makes the set use the schema's own targetNamespace.
                xmlSchemaSet.Add(null, r);
                r.Close();
            }
            // Compiling resolves references across all loaded schemas, and any compile error is
            // thrown before the XML file is opened.
            xmlSchemaSet.Compile();
            this.schemas = xmlSchemaSet;
        }

        private FileInfo[] obtemXSDTipo(String tipo)
        {
            String mascara = Configuracao.instance().getArquivosXSD(tipo);
            if (mascara == null || mascara.Trim() == String.Empty)
            {
                throw new Exception("Não foi encontrada a configuração dos XSD's do tipo \"" + tipo + "\"");
            }
            return obtemListaXSD(mascara);
        }

        private FileInfo[] obtemListaXSD(String mascara)
        {
            String pastaXsd = Configuracao.instance().getPastaXSD();
            if (pastaXsd == String.Empty)
            {
                throw new FileNotFoundException("Pasta de XSD's não configurada.");
            }
            DirectoryInfo dataXsdDir = new DirectoryInfo(pastaXsd);
            List<FileInfo> fileInfoList = new List<FileInfo>();
            // For the mask "a.xsd;b*.xsd" the folder is searched twice, and each part must match
            // at least one file; a file matched by two parts is added twice.
            foreach (String mascaraParte in mascara.Split(';'))
            {
                FileInfo[] fileInfoListAuxiliar = dataXsdDir.GetFiles(mascaraParte);
                if (fileInfoListAuxiliar.Length == 0)
                {
                    throw new FileNotFoundException("Nenhum arquivo encontrado que corresponda à máscara " + mascara);
                }
                foreach (FileInfo xsdFile in fileInfoListAuxiliar)
                {
                    fileInfoList.Add(xsdFile);
                }
            }
            return fileInfoList.ToArray();
        }

        private void validationHandler(object sender, ValidationEventArgs args)
        {
            // Only the message text is kept, not its line position.
            erros.Add(args.Message);
        }
    }
}
