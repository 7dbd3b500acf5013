/*
 * Implements the download command: fetches Download/<args[1]> from the backend and writes the
 * bytes to the local path in args[2], replacing any existing file.
 */
using System.IO;

namespace ClientInstalacao
{
    [Comando("download", 3)]
    class Download : IComandoClientInstalacao
    {
        private ApiClient api;

        public Download(ApiClient apiClient)
        {
            api = apiClient;
        }

        public int Executa(string[] args)
        {
            var conteudo = api.Download($"Download/{args[1]}");
            File.WriteAllBytes(args[2], conteudo);
            return 0;
        }
    }
}
