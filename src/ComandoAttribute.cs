/*
 * Marks a command class with two values. One is the key matched against the lowercased first
 * argument. The other is the minimum argument count, which includes the command name itself.
 */
using System;

namespace ClientInstalacao
{
    [AttributeUsage(AttributeTargets.Class)]
    class ComandoAttribute : Attribute
    {
        public string ChaveComando { get; private set; }
        public int MinimoParametros { get; private set; }

        public ComandoAttribute(string chaveComando, int minimoParametros)
        {
            ChaveComando = chaveComando;
            MinimoParametros = minimoParametros;
        }
    }
}
