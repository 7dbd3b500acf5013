/*
 * Implements the configura command. It fetches the store configuration from the backend and writes
 * it into DPOS.INI, together with the CNPJ and PDV number given on the command line. The existing
 * INI content is read first, so keys not set here survive, and then the whole file is rewritten.
 */
namespace ClientInstalacao
{
    [Comando("configura", 3)]
    class Configura : IComandoClientInstalacao
    {
        private ApiClient api;

        public Configura(ApiClient apiClient)
        {
            api = apiClient;
        }

        public int Executa(string[] args)
        {
            var dpos = new DposIni();
            var dados = dpos.LerDados();

            // With at least three arguments, args[1] is the CNPJ and args[2] the PDV number; both
            // are stored exactly as typed, without validation.
            var cnpj = args[1];
            var numeroPdv = args[2];

            // The request carries any cookies saved by a previous login.
            var dadosApi = api.Config();
            if (dadosApi == null)
            {
                throw new MensagemErro("Configuração não encontrada");
            }

            dados["EQUIPAMENTO"]["Numero PDV"] = numeroPdv;
            dados["EQUIPAMENTO"]["Numero Loja"] = dadosApi.codigoLoja.ToString();
            dados["EQUIPAMENTO"]["Numero Empresa"] = dadosApi.codigoEmpresa.ToString();
            dados["EQUIPAMENTO"]["CNPJ"] = cnpj;
            dados["COMUNICACAO D-TEF"]["ProtocoloSSL"] = "1";
            dados["COMUNICACAO D-TEF"]["IP"] = dadosApi.enderecoIpDtef;
            dados["COMUNICACAO D-TEF"]["IPDTEF8"] = dadosApi.enderecoDtef8Ssl;
            // The SSL ports are nullable, so a missing port is written as an empty string rather
            // than 0.
            dados["COMUNICACAO D-TEF"]["PORTADTEF8"] = dadosApi.portaDtef8Ssl.ToString();
            dados["COMUNICACAO D-TEF"]["SSL"] = "1";
            dados["COMUNICACAO D-TEF"]["NUMEROSERVIDORES"] = "2";
            dados["COMUNICACAO D-TEF"]["IPDTEF8S2"] = dadosApi.enderecoDtef8Ssl2;
            dados["COMUNICACAO D-TEF"]["PORTADTEF8S2"] = dadosApi.portaDtef8Ssl2.ToString();
            dados["COMUNICACAO D-TEF"]["SSLS2"] = "1";
            dados["COMUNICACAO D-TEF"]["SITEWEB"] = dadosApi.siteWeb;
            dados["CONFIG"]["NOMEEMPRESA"] = dadosApi.nomeEmpresa;
            dados["CONFIG"]["NOMELOJA"] = dadosApi.nomeLoja;
            dados["CONFIG"]["CODIGOVM"] = dadosApi.codigoVM.ToString();

            // Without an auto-update address, the existing VERIFVERSAO values are left as they
            // were.
            if (!string.IsNullOrWhiteSpace(dadosApi.enderecoAtualizacaoAut))
            {

                dados["VERIFVERSAO"]["SERVIDOR"] = dadosApi.enderecoAtualizacaoAut;
                dados["VERIFVERSAO"]["PORTA"] = dadosApi.portaAtualizacaoAut.ToString();
            }

            dados["VERIFVERSAO TLS"]["IPDTEF8"] = dadosApi.enderecoDtef8Ssl;
            // The TLS version-check port is the D-TEF 8 SSL port plus 1000, so 5000 becomes
            // "6000". A null port stays null and is written as an empty string.
            dados["VERIFVERSAO TLS"]["PORTADTEF8"] = (dadosApi.portaDtef8Ssl + 1000).ToString();
            dados["VERIFVERSAO TLS"]["HABILITADO"] = "1";

            dpos.EscreveDados(dados);
            return 0;
        }
    }
}
