using MyException.FW.Interface;

namespace MyException.FW.Classe
{
    public static partial class RetourAvecErreurHelper
    {
        /// <summary>Le retour sans sa valeur (ConverterIdentityProviderHelper, 060)</summary>
        public static RetourAvecErreur ToRetour(this IRetourAvecErreur retourAvecErreur) => new RetourAvecErreur(retourAvecErreur);
    }
}
