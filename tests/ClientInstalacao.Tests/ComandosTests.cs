using System.IO;
using System.Linq;
using System.Text;
using IniParser;
using IniParser.Model;
using Xunit;

namespace ClientInstalacao.Tests
{
    public class ComandosTests : IClassFixture<BackendFixture>
    {
        // Companies of stubs/BackendInstaladorTef/dados/empresas.json; only the first has an update server.
        const string CnpjMercado = "11222333000181";
        const string SenhaMercado = "mercado123";
        const string CnpjFarmacia = "44555666000199";
        const string SenhaFarmacia = "farmacia456";

        readonly string url;
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test gets a fresh
        /// directory and starts without a DPOS.INI.
        /// </summary>
        readonly string dir = Programa.NovoDirTrabalho();

        /// <summary>
        /// xUnit hands every test of the class the same fixture, so all of them talk to one backend
        /// process.
        /// </summary>
        public ComandosTests(BackendFixture backend)
        {
            url = backend.Url;
        }

        (int codigo, string erro) Executa(params string[] args) => Programa.Executa(dir, url, args);

        /// <summary>
        /// Read as Latin-1, the encoding the tests also use to write it.
        /// </summary>
        IniData LerDpos() => new FileIniDataParser().ReadFile(Path.Combine(dir, "DPOS.INI"), Encoding.Latin1);

        /// <summary>
        /// The login must succeed with exit code 0 and empty stderr; pdv is fixed at 1.
        /// </summary>
        void Entra(string cnpj, string senha) => Assert.Equal((0, ""), Executa("login", cnpj, senha, "1"));

        [Fact]
        public void LoginComSenhaErradaMostraMotivoDoServidorEOcultaSenhaNoLog()
        {
            // The last argument, "4", is the pdv. A rejected login gives exit code 2 and the
            // server's 401 text.
            var (codigo, erro) = Executa("login", CnpjMercado, "senhaerrada", "4");
            Assert.Equal(2, codigo);
            Assert.Contains("CNPJ ou senha incorretos", erro);

            // The client logs to the fixed folder /usr/share/Beltaro, which is shared across runs,
            // so the newest .log is the one from this run. The password must show only as ***.
            var log = new DirectoryInfo("/usr/share/Beltaro").GetFiles("*.log").OrderBy(x => x.LastWriteTime).Last();
            var texto = File.ReadAllText(log.FullName);
            Assert.Contains($"Executando login {CnpjMercado} *** 4", texto);
            Assert.DoesNotContain("senhaerrada", texto);
        }

        [Fact]
        public void ConfiguraEscreveDadosDaEmpresaEMantemOsOutros()
        {
            // Porta is a key the server never sends, so it must survive. SERVIDOR is one the first
            // company's configuration replaces.
            File.WriteAllText(Path.Combine(dir, "DPOS.INI"), "[EQUIPAMENTO]\nPorta=COM1\n[VERIFVERSAO]\nSERVIDOR=antigo\n", Encoding.Latin1);

            Entra(CnpjMercado, SenhaMercado);
            Assert.Equal((0, ""), Executa("configura", CnpjMercado, "5"));
            var dados = LerDpos();
            // The expected values are those in the mercado company's configuracao in
            // empresas.json, each written under its own DPOS.INI section.
            Assert.Equal("101", dados["EQUIPAMENTO"]["Numero Empresa"]);
            Assert.Equal(CnpjMercado, dados["EQUIPAMENTO"]["CNPJ"]);
            Assert.Equal("5", dados["EQUIPAMENTO"]["Numero PDV"]);
            Assert.Equal("COM1", dados["EQUIPAMENTO"]["Porta"]);
            Assert.Equal("3000", dados["COMUNICACAO D-TEF"]["PORTADTEF8"]);
            Assert.Equal("4000", dados["VERIFVERSAO TLS"]["PORTADTEF8"]);
            Assert.Equal("atualiza.mercadocentral.local", dados["VERIFVERSAO"]["SERVIDOR"]);

            // Without an update server the one already in DPOS.INI stays.
            File.WriteAllText(Path.Combine(dir, "DPOS.INI"), "[VERIFVERSAO]\nSERVIDOR=antigo\n", Encoding.Latin1);
            // This second company has no update server, so configura must leave SERVIDOR=antigo as
            // it was.
            Entra(CnpjFarmacia, SenhaFarmacia);
            Assert.Equal((0, ""), Executa("configura", CnpjFarmacia, "2"));
            dados = LerDpos();
            Assert.Equal("202", dados["EQUIPAMENTO"]["Numero Empresa"]);
            Assert.Equal("6500", dados["VERIFVERSAO TLS"]["PORTADTEF8"]);
            Assert.Equal("antigo", dados["VERIFVERSAO"]["SERVIDOR"]);
        }

        [Fact]
        public void ConfiguraSemSessaoFalha()
        {
            // Removing the shared cookies file leaves the client without a session, and it reports
            // the refused /Config as "Configuração não encontrada".
            File.Delete(Path.Combine(Programa.DirClient, "cookies"));
            var (codigo, erro) = Executa("configura", CnpjMercado, "1");
            Assert.Equal(2, codigo);
            Assert.Contains("Configuração não encontrada", erro);
        }

        [Fact]
        public void DownloadGravaArquivoDoServidor()
        {
            Entra(CnpjFarmacia, SenhaFarmacia);
            var destino = Path.Combine(dir, "leiame.txt");
            Assert.Equal((0, ""), Executa("download", "leiame.txt", destino));
            // The download must match, byte for byte, the file the backend serves from
            // dados/arquivos in its build output.
            var original = Path.Combine(Programa.DirSaida("stubs/BackendInstaladorTef"), "dados", "arquivos", "leiame.txt");
            Assert.Equal(File.ReadAllBytes(original), File.ReadAllBytes(destino));

            // A name the server lacks gets a 404, which the client turns into exit code 2 with the
            // route in the message.
            var (codigo, erro) = Executa("download", "ausente.txt", destino);
            Assert.Equal(2, codigo);
            Assert.Contains("Arquivo nao encontrado em Download/ausente.txt", erro);
        }

        [Fact]
        public void CertificadoApontaDposParaArquivosExtraidos()
        {
            Entra(CnpjMercado, SenhaMercado);
            Assert.Equal((0, ""), Executa("certificado"));
            var dados = LerDpos();
            // certificado fetches the zip of the company's certificados folder, extracts it and
            // points SSL CERT and KEY at the files. The certificate text holds the CNPJ, which
            // shows it came from this company's folder.
            Assert.EndsWith(".crt", dados["SSL"]["CERT"]);
            Assert.EndsWith(".key", dados["SSL"]["KEY"]);
            Assert.Contains(CnpjMercado, File.ReadAllText(dados["SSL"]["CERT"]));
            Assert.True(File.Exists(dados["SSL"]["KEY"]));
        }
    }
}
