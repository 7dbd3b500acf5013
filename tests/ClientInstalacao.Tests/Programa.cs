/*
 * Finds the build outputs of other projects from the test assembly's own folder and runs them with
 * dotnet, collecting exit code and stderr; NovoDirTrabalho gives each run its own temp folder.
 * Because the assembly attribute runs tests one at a time, the client's cookies file and log
 * folder are never used by two runs at once.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ClientInstalacao.Tests
{
    /// <summary>
    /// Runs a built program of the solution as a user does: "dotnet Programa.dll args" in a working
    /// directory of the test's own, where DPOS.INI lands on Linux.
    /// </summary>
    static class Programa
    {
        // tests/ClientInstalacao.Tests/bin/<configuração>/<framework>/
        static readonly DirectoryInfo DirTestes = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/'));
        /// <summary>
        /// Five Parents climb from &lt;framework&gt; through &lt;configuração&gt;, bin,
        /// ClientInstalacao.Tests and tests to the solution root.
        /// </summary>
        static readonly string Raiz = DirTestes.Parent.Parent.Parent.Parent.Parent.FullName;

        /// <summary>
        /// With tests in bin/Debug/net8.0, DirSaida("src") gives &lt;root&gt;/src/bin/Debug/net8.0.
        /// Every project run this way must be built with the same configuration and framework as
        /// the tests.
        /// </summary>
        public static string DirSaida(string projeto) =>
            Path.Combine(Raiz, projeto, "bin", DirTestes.Parent.Name, DirTestes.Name);

        public static string DirClient => DirSaida("src");

        public static ProcessStartInfo Inicio(string projeto, string dll, params string[] args)
        {
            // Stderr is decoded as Latin-1, so the accented messages the tests look for match only
            // if the client writes that encoding.
            var inicio = new ProcessStartInfo("dotnet") { RedirectStandardError = true, RedirectStandardOutput = true, StandardErrorEncoding = Encoding.Latin1 };
            // ArgumentList passes each argument to dotnet as a separate item, so values with
            // spaces need no quoting.
            inicio.ArgumentList.Add(Path.Combine(DirSaida(projeto), dll));
            foreach (var arg in args)
            {
                inicio.ArgumentList.Add(arg);
            }
            return inicio;
        }

        public static (int codigo, string erro) Executa(string dirTrabalho, string urlBackend, params string[] args)
        {
            var inicio = Inicio("src", "ClientInstalacao.dll", args);
            inicio.WorkingDirectory = dirTrabalho;
            if (urlBackend != null)
            {
                // With null the variable is not set here, and the child keeps whatever value the
                // test process has.
                inicio.Environment["UrlBackendInstaladorTef"] = urlBackend;
            }
            using var processo = Process.Start(inicio);
            // Stderr is read in the background while stdout is drained, so neither pipe can fill
            // up and stall the child before it exits.
            var erro = processo.StandardError.ReadToEndAsync();
            processo.StandardOutput.ReadToEnd();
            processo.WaitForExit();
            return (processo.ExitCode, erro.Result);
        }

        public static string NovoDirTrabalho()
        {
            // Each call makes a new GUID folder under the temp path; nothing here deletes it
            // afterwards.
            var dir = Path.Combine(Path.GetTempPath(), "ClientInstalacao.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
