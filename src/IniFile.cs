using System;
using System.Collections.Generic;
using System.IO;

namespace Ini
{
    /// <summary>
    /// Le e grava valores de um arquivo ini ([secao] e chave=valor), em codigo gerenciado,
    /// pois a API de profile strings do Windows nao existe no Mono.
    /// Secoes e chaves sao comparadas sem diferenciar maiusculas.
    /// </summary>
    public class IniFile
    {
        private string path;

        public IniFile(string INIPath)
        {
            path = INIPath;
        }

        /// <summary>
        /// Grava o valor; cria o arquivo ou a secao quando nao existem e mantem o restante.
        /// </summary>
        public void IniWriteValue(string Section, string Key, string Value)
        {
            List<string> linhas = File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
            int fimSecao = -1;
            for (int i = 0; i < linhas.Count; i++)
            {
                string linha = linhas[i].Trim();
                if (linha.StartsWith("["))
                {
                    if (fimSecao >= 0) break;
                    if (IgualSecao(linha, Section)) fimSecao = i + 1;
                }
                else if (fimSecao >= 0)
                {
                    if (IgualChave(linha, Key))
                    {
                        linhas[i] = Key + "=" + Value;
                        File.WriteAllLines(path, linhas.ToArray());
                        return;
                    }
                    if (linha != "") fimSecao = i + 1;
                }
            }
            if (fimSecao < 0)
            {
                linhas.Add("[" + Section + "]");
                fimSecao = linhas.Count;
            }
            linhas.Insert(fimSecao, Key + "=" + Value);
            File.WriteAllLines(path, linhas.ToArray());
        }

        /// <summary>
        /// Le o valor; devolve "" quando o arquivo, a secao ou a chave nao existem.
        /// </summary>
        public string IniReadValue(string Section, string Key)
        {
            if (!File.Exists(path)) return "";
            bool naSecao = false;
            foreach (string linhaLida in File.ReadAllLines(path))
            {
                string linha = linhaLida.Trim();
                if (linha.StartsWith("["))
                {
                    naSecao = IgualSecao(linha, Section);
                }
                else if (naSecao && IgualChave(linha, Key))
                {
                    return linha.Substring(linha.IndexOf('=') + 1).Trim();
                }
            }
            return "";
        }

        private static bool IgualSecao(string linha, string secao)
        {
            return String.Equals(linha.TrimEnd(']').Substring(1).Trim(), secao, StringComparison.OrdinalIgnoreCase);
        }

        private static bool IgualChave(string linha, string chave)
        {
            int igual = linha.IndexOf('=');
            return igual > 0 && String.Equals(linha.Substring(0, igual).Trim(), chave, StringComparison.OrdinalIgnoreCase);
        }
    }
}
