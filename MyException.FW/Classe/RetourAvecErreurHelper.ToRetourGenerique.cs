using MyException.FW.Interface;

namespace MyException.FW.Classe
{
    public static partial class RetourAvecErreurHelper
    {
        /// <summary>
        /// Le même état portant une autre valeur (appelé par la persistance dossier de MyKernel.BI).
        /// </summary>
        public static RetourAvecErreur<T> ToRetour<T>(this IRetourAvecErreur retourAvecErreur, T retour) =>
            new RetourAvecErreur<T>(retour, retourAvecErreur);
    }
}
