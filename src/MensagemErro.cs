/*
 * Exception for user-facing errors; Program prints its message unchanged and exits with code 2.
 */
using System;

namespace ClientInstalacao
{
    class MensagemErro : Exception
    {
        public MensagemErro(string mensagem) : base(mensagem)
        {

        }
    }
}
