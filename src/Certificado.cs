/*
 * Implements the certificado command. It downloads certificado.zip from the backend, unpacks it
 * into a certificado folder under common application data, and records the certificate and key
 * paths in the SSL section of DPOS.INI. It needs no arguments beyond the command name.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace ClientInstalacao
{
    [Comando("certificado", 0)]
    class Certificado : IComandoClientInstalacao
    {
        static readonly string NOME_ZIP_SERVIDOR = "certificado.zip";
        static readonly string DIR_EMPRESA = "Beltaro";
        static readonly string DIR_CERTIFICADO = "certificado";


        private ApiClient _apiClient;

        public Certificado(ApiClient apiClient)
        {
            _apiClient = apiClient;
        }

        public int Executa(string[] args)
        {
            var appData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            var dirCertificado = Path.Combine(appData, DIR_EMPRESA, DIR_CERTIFICADO);

            var dirInfo = Directory.CreateDirectory(dirCertificado);

            using var zipStream = new MemoryStream(_apiClient.Download(NOME_ZIP_SERVIDOR));
            var zipFile = new ZipArchive(zipStream);
            // Extraction overwrites files of the same name, but older files already in the folder
            // are kept.
            zipFile.ExtractToDirectory(dirCertificado, true);

            // Ordering newest first makes First pick the most recently written .crt and .key. The
            // extension match is case-sensitive, and if either file is absent First throws, which
            // Program reports as an internal error.
            var arquivos = dirInfo.GetFiles().OrderByDescending(x => x.LastWriteTime);
            var arquivoCrt = arquivos.First(x => x.Extension == ".crt");
            var arquivoKey = arquivos.First(x => x.Extension == ".key");

            var dposIni = new DposIni();
            var dados = dposIni.LerDados();
            dados["SSL"]["CERT"] = arquivoCrt.FullName;
            dados["SSL"]["KEY"] = arquivoKey.FullName;
            dposIni.EscreveDados(dados);

            return 0;
        }
    }
}
