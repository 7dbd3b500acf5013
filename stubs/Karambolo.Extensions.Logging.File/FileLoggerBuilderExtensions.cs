// Stand-in for the package Karambolo.Extensions.Logging.File, which NuGet here does not serve:
// only the members that ClientInstalacao calls, handing on to the served Serilog packages
// (Serilog.Extensions.Logging.File and what it brings). The file is written at each event, since
// the program never disposes its loggers.
using System;
using System.IO;
using Serilog;

namespace Microsoft.Extensions.Logging
{
    public class FileLoggerOptions
    {
        public string RootPath { get; set; }
    }

    public static class FileLoggerBuilderExtensions
    {
        public static ILoggingBuilder AddFile(this ILoggingBuilder builder, Action<FileLoggerOptions> configure)
        {
            var opcoes = new FileLoggerOptions();
            configure(opcoes);
            var arquivo = Path.Combine(opcoes.RootPath ?? "", "ClientInstalacao-{Date}.log");
            var logger = new LoggerConfiguration().WriteTo.RollingFile(arquivo).CreateLogger();
            return builder.AddSerilog(logger, dispose: true);
        }
    }
}
