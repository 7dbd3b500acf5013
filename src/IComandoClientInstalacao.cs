namespace ClientInstalacao
{
    interface IComandoClientInstalacao
    {
        /// <summary>
        /// Executa o comando e retorna o <i>stato</i> do processo
        /// </summary>
        /// <param name="args">Parametros da linha de comando, sendo args[0] o nome do comando</param>
        /// <returns>O código de retorno do programa</returns>
        int Executa(string[] args);
    }
}
