using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;

namespace ClientInstalacao.Tests
{
    /// <summary>
    /// Starts the backend stand-in on a free loopback port and stops it when the tests end.
    /// </summary>
    public class BackendFixture : IDisposable
    {
        public string Url { get; }
        readonly Process processo;

        public BackendFixture()
        {
            // Port 0 lets the OS pick a free port, and the listener is stopped at once so the
            // backend can bind that same port.
            var ouvinte = new TcpListener(IPAddress.Loopback, 0);
            ouvinte.Start();
            var porta = ((IPEndPoint)ouvinte.LocalEndpoint).Port;
            ouvinte.Stop();
            Url = $"http://127.0.0.1:{porta}/";

            processo = Process.Start(Programa.Inicio("stubs/BackendInstaladorTef", "BackendInstaladorTef.dll", "--urls", Url));
            // Inicio redirects both streams, so they are read and thrown away here; left unread, a
            // full pipe would block the child.
            processo.OutputDataReceived += (_, _) => { };
            processo.ErrorDataReceived += (_, _) => { };
            processo.BeginOutputReadLine();
            processo.BeginErrorReadLine();
            using var http = new HttpClient();
            // Any HTTP response ends the wait, even the 401 that /Config gives without a session,
            // because GetAsync throws only when no connection is made. It retries up to 100 times
            // at 200 ms (about 20 s), and the exception escapes once those run out or the process
            // has exited.
            for (var tentativa = 0; ; tentativa++)
            {
                try
                {
                    http.GetAsync(Url + "Config").Result.Dispose();
                    return;
                }
                catch (AggregateException) when (tentativa < 100 && !processo.HasExited)
                {
                    Thread.Sleep(200);
                }
            }
        }

        public void Dispose()
        {
            processo.Kill(true);
            processo.Dispose();
        }
    }
}
