/*
 * Wraps a RestSharp client pointed at the configured backend URL and keeps its cookies on disk
 * between runs, so a session set by one invocation is reused by the next. The constructor reloads
 * cookies from a JSON file beside the executable. Login clears them, posts the credentials and
 * saves the new cookies only on HTTP 200. Download and Config then send whatever cookies are held.
 * Server failures become MensagemErro with a readable message, which Program reports with exit
 * code 2.
 */
using System;
using System.IO;
using System.Net;
using System.Text.Json;
using Microsoft.Extensions.Configuration;
using RestSharp;

namespace ClientInstalacao
{
    class ApiClient
    {
        private RestClient Client;

        /// <summary>
        /// The cookie file lives in the application base directory, so every run of the executable
        /// shares one session.
        /// </summary>
        private string NomeArquivoCookies() => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cookies");

        public ApiClient(IConfiguration config)
        {
            // Reads the backend base URL from the configuration key UrlBackendInstaladorTef; the
            // relative request paths below are resolved against it.
            var url = config.GetSection("UrlBackendInstaladorTef").Value;
            Client = new RestClient(url);
            Client.CookieContainer = new CookieContainer();
            var arquivoCookies = NomeArquivoCookies();
            if (File.Exists(arquivoCookies))
            {
                var cookies = JsonSerializer.Deserialize<CookieCollection>(File.ReadAllText(arquivoCookies));
                Client.CookieContainer.Add(cookies);

            }
        }

        private void SalvarCookies()
        {
            // Only cookies that match the base URL are saved, and each save replaces the whole
            // file.
            var cookies = Client.CookieContainer.GetCookies(Client.BaseUrl);
            var json = JsonSerializer.Serialize(cookies);
            File.WriteAllText(NomeArquivoCookies(), json);
        }

        public void Login(object parametros)
        {
            
            var request = new RestRequest("Login", Method.POST).AddJsonBody(parametros);
            // reset cookies
            Client.CookieContainer = new CookieContainer();
            var response = Client.Execute(request);
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    SalvarCookies();
                    break;
                case HttpStatusCode.Unauthorized:
                    // A 401 body is trimmed of spaces and double quotes, so a JSON string body
                    // prints as plain text; an empty or blank body falls back to the generic
                    // credentials message.
                    var mensagem = response.Content?.Trim(' ', '"');
                    if (!string.IsNullOrWhiteSpace(mensagem))
                    {
                        throw new MensagemErro(mensagem);
                    }
                    throw new MensagemErro("CNPJ ou senha inválidos");
                default: throw new MensagemErro("Falha comunicando com o servidor");
            }
        }

        public byte[] Download(string caminhoServidor)
        {
            var request = new RestRequest(caminhoServidor, method: Method.GET, dataFormat: DataFormat.None);
            var response = Client.Execute(request);
            // Transport errors are rethrown unwrapped rather than turned into MensagemErro, so
            // Program reports them as internal errors with exit code 3.
            if (response.ErrorException is not null)
            {
                throw response.ErrorException;
            }
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    return response.RawBytes;
                case HttpStatusCode.NotFound:
                    throw new MensagemErro($"Arquivo nao encontrado em {caminhoServidor}");
                default:
                    throw new MensagemErro($"ERRO: {caminhoServidor} retornou status {response.StatusCode}");
            }
        }

        public RespostaApiConfiguracao Config()
        {
            var request = new RestRequest("Config", Method.GET);
            // Data is deserialized from the JSON response; Configura treats a null result as
            // missing configuration.
            var response = Client.Get<RespostaApiConfiguracao>(request);
            return response.Data;
        }
    }
}
