using MyException.FW.Classe;
using MyException.FW.Interface;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Checks of a form's values for a RegleLambda: the value passes, or the rule shows the message.
    /// </summary>
    public static class RegleValeurHelper
    {
        public static IRetourAvecErreur VerifierChaineNonVide(this string valeur, string message)
            => string.IsNullOrWhiteSpace(valeur) ? new RetourAvecErreur(message) : RetourAvecErreur.RetourOk;

        public static IRetourAvecErreur Verifier(this bool condition, string message)
            => condition ? RetourAvecErreur.RetourOk : new RetourAvecErreur(message);
    }
}
