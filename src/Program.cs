/*
 * Entry point that picks a command class by reflection from the first argument and checks the
 * argument count. It then sets up configuration, file logging and dependency injection, runs the
 * command and returns its result as the exit code. Exit codes are 1 for a missing or unknown
 * command, 2 for MensagemErro and 3 for any other exception. The command class is resolved from
 * the container, which builds ApiClient and hands it to the command's constructor.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace ClientInstalacao
{
    class Program
    {
        static IConfiguration GetConfiguration()
        {
            var builder = new ConfigurationBuilder();
            // Both JSON files are required and must sit beside the executable; later sources
            // override earlier ones.
            builder.AddJsonFile("logsettings.json");
            builder.AddJsonFile("appsettings.json");
            builder.AddEnvironmentVariables();
            return builder.Build();
        }

        static int Main(string[] args)
        {
            ILogger log = null;
            try
            {
                Console.OutputEncoding = Encoding.Latin1;
                if (args.Length < 1)
                {
                    Console.Error.WriteLine("Comando não informado");
                    return 1;
                }

                // Only the input is lowercased, so attribute keys must themselves be lowercase to
                // be found.
                var comando = args[0].Trim().ToLower();
                var comandoEncontrado = typeof(Program).Assembly
                    .GetTypes()
                    .Where(t => t.IsAssignableTo(typeof(IComandoClientInstalacao))
                                            && t.IsClass && !t.IsAbstract)
                    .Select(x => new { classe = x, atributo = x.GetCustomAttributes(typeof(ComandoAttribute), false).FirstOrDefault() as ComandoAttribute })
                    .FirstOrDefault(x => x.atributo?.ChaveComando == comando);
                if (comandoEncontrado is null)
                {
                    Console.Error.WriteLine("Comando desconhecido: " + comando);
                    return 1;
                }

                // The count includes the command name, so login needs 4, as in login <cnpj>
                // <senha> <pdv>. This check runs before logging is built, so the error reaches
                // only the console.
                if (args.Length < comandoEncontrado.atributo.MinimoParametros)
                {
                    throw new MensagemErro("Número de parâmetros inválido");
                }


                // Log files go under common application data, in the same folder that holds the
                // certificate directory.
                var appData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                var dirLog = Path.Combine(appData, "Beltaro");
                Directory.CreateDirectory(dirLog);
                var configuration = GetConfiguration();
                // ApiClient and the chosen command are singletons, and only the matched command
                // class is registered, so resolving it builds just that command.
                var service = new ServiceCollection()
                    .AddLogging(logbuilder =>
                    {
                        logbuilder.AddConfiguration(configuration.GetSection("Logging"));
                        logbuilder.AddFile(o => o.RootPath = dirLog);
                    })
                    .AddSingleton(configuration)
                    .AddSingleton<ApiClient>()
                    .AddSingleton(comandoEncontrado.classe)
                    .BuildServiceProvider();

                log = service.GetService<ILoggerFactory>().CreateLogger<Program>();
                if (comando == "login")
                {
                    // oculta a senha dos logs
                    var argsLog = args.Select((x, i) => i == 2 ? "***" : x);
                    log.LogInformation("Executando " + string.Join(' ', argsLog));
                }
                else
                {
                    log.LogInformation("Executando " + string.Join(' ', args));
                }

                // The command's return value becomes the process exit code; each command here
                // returns 0 on success.
                return (service.GetService(comandoEncontrado.classe) as IComandoClientInstalacao).Executa(args);

            }
            catch (MensagemErro ex)
            {
                // log is still null when the failure happens before the provider is built, so such
                // errors are written only to the console.
                log?.LogError(ex, ex.Message);
                Console.Error.WriteLine(ex.Message);
                return 2;
            }
            catch (Exception ex)
            {
                log?.LogError(ex, ex.Message);
                Console.Error.WriteLine("Erro interno: " + ex.Message);
                return 3;
            }
        }
    }
}
