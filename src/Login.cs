/*
 * Implements the login command. It sends the CNPJ, password and PDV number from the command line
 * to the backend login endpoint. Along with them go this machine's IPv4 addresses, MAC addresses,
 * host name and OS description.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Configuration;

namespace ClientInstalacao
{
    [Comando("login", 4)]
    internal class Login : IComandoClientInstalacao
    {
        private ApiClient api;

        public Login(ApiClient apiClient)
        {
            api = apiClient;
        }

        public int Executa(string[] args)
        {
            string lista_ip = null;
            string lista_mac = null;
            try
            {
                // Keeps interfaces that are up and have a gateway, and pairs each non-loopback
                // IPv4 address with its interface's MAC, so an interface with two addresses
                // contributes two entries.
                var redes = NetworkInterface.GetAllNetworkInterfaces()
                            .Where(x => x.OperationalStatus == OperationalStatus.Up && x.GetIPProperties().GatewayAddresses.Count > 0)
                            .SelectMany(rede => rede.GetIPProperties().UnicastAddresses.Select(ip => new { ip = ip.Address, mac = rede.GetPhysicalAddress().ToString() }))
                            .Where(x => !IPAddress.IsLoopback(x.ip) && x.ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                            .ToList();

                // Both lists are joined with semicolons in the same order, so the nth IP matches
                // the nth MAC. If enumeration throws, both stay null and the login still goes
                // ahead.
                lista_ip = string.Join(";", redes.Select(x => x.ip.ToString()));
                lista_mac = string.Join(";", redes.Select(x => x.mac));
            }
            catch { }

            // args[3] must be an integer; otherwise int.Parse throws and Program reports an
            // internal error.
            var parametros = new
            {
                cnpj = args[1],
                senha = args[2],
                pdv = int.Parse(args[3]),
                ip = lista_ip,
                mac = lista_mac,
                hostName = Environment.MachineName,
                osDescription = RuntimeInformation.OSDescription
            };

            api.Login(parametros);
            return 0;
        }
    }
}
