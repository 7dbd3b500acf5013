/*
 * Reads and writes the DPOS.INI file in the Windows directory as Latin-1 text through IniParser.
 */
using System;
using System.IO;
using System.Text;
using IniParser;
using IniParser.Model;

namespace ClientInstalacao
{
    class DposIni
    {
        readonly string NomeArquivo;

        readonly FileIniDataParser Parser = new FileIniDataParser();

        public DposIni()
        {
            var windows = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            NomeArquivo = Path.Combine(windows, "DPOS.INI");
        }

        public IniData LerDados()
        {
            IniData dados;
            // A missing file yields empty data, and the later write creates the file.
            if (File.Exists(NomeArquivo))
            {
                dados = Parser.ReadFile(NomeArquivo, Encoding.Latin1);
            }
            else
            {
                dados = new IniData();
            }
            // An empty assignment spacer makes written lines read key=value, with no spaces around
            // the equals sign.
            dados.Configuration.AssigmentSpacer = "";
            return dados;
        }

        public void EscreveDados(IniData dados)
        {
            Parser.WriteFile(NomeArquivo, dados, Encoding.Latin1);
        }

    }
}
