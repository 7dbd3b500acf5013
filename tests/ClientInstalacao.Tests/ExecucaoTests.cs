/*
 * Checks the client's exit codes without a backend: 1 for no command or an unknown one, 2 for a
 * wrong argument count, and 3 for an unexpected exception.
 */
using Xunit;

namespace ClientInstalacao.Tests
{
    public class ExecucaoTests
    {
        [Fact]
        public void CodigosDeRetorno()
        {
            var dir = Programa.NovoDirTrabalho();

            Assert.Equal(1, Programa.Executa(dir, null).codigo);

            var (codigo, erro) = Programa.Executa(dir, null, "xyz");
            Assert.Equal(1, codigo);
            Assert.Contains("Comando desconhecido: xyz", erro);

            (codigo, erro) = Programa.Executa(dir, null, "login", "123");
            Assert.Equal(2, codigo);
            Assert.Contains("Número de parâmetros inválido", erro);

            // pdv que não é número: erro interno
            (codigo, erro) = Programa.Executa(dir, null, "login", "123", "senha", "abc");
            Assert.Equal(3, codigo);
            Assert.StartsWith("Erro interno: ", erro);
        }
    }
}
