/*
 * Holds the JSON returned by the Config endpoint; Configura copies its fields into DPOS.INI. The
 * two SSL ports are nullable and end up as empty strings when absent, while absent int fields keep
 * 0.
 */
namespace ClientInstalacao
{
    class RespostaApiConfiguracao
    {
        public int codigoEmpresa { get; set; }
        public int codigoLoja { get; set; }
        public string enderecoDtef8Ssl { get; set; }
        public int? portaDtef8Ssl { get; set; }
        public string enderecoDtef8Ssl2 { get; set; }
        public int? portaDtef8Ssl2 { get; set; }
        public string nomeEmpresa { get; set; }
        public string nomeLoja { get; set; }
        public string enderecoWebservice { get; set; }
        public string enderecoIpDtef { get; set; }
        public string enderecoAtualizacaoAut { get; set; }
        public int portaAtualizacaoAut { get; set; }
        public int codigoVM { get; set; }
        public string siteWeb { get; set; }
    }
}
