using System.Net;
using MyException.FW.Classe;

namespace GalroVik.FW
{
    /// <summary>
    /// Fonction à trois paramètres (the form the Azure token requests build their status-to-code mapping with).
    /// </summary>
    public delegate TResult Funcs<in T1, in T2, in T3, out TResult>(T1 arg1, T2 arg2, T3 arg3);

    /// <summary>
    /// Lecture des réponses d'un service web
    /// </summary>
    public static class GetContenuWebService
    {
        /// <summary>
        /// Le code d'erreur d'une réponse HTTP en échec, d'après son statut; le contexte nomme l'appel dans le journal.
        /// </summary>
        public static MyExceptionCode.EnumCode DeterminerErreur(int statut, string contexte)
        {
            MyExceptionCode.EnumCode code = (HttpStatusCode)statut switch
            {
                HttpStatusCode.BadRequest => MyExceptionCode.EnumCode.RequeteInvalide,
                HttpStatusCode.Unauthorized => MyExceptionCode.EnumCode.NonAuthentifie,
                HttpStatusCode.Forbidden => MyExceptionCode.EnumCode.AccesRefuse,
                HttpStatusCode.NotFound => MyExceptionCode.EnumCode.NonTrouve,
                _ when statut >= 500 => MyExceptionCode.EnumCode.ErreurServeur,
                _ => MyExceptionCode.EnumCode.Inconnu
            };
            GalroVik.FW.Helper.Journal.EcrireJournal($"{contexte} : HTTP {statut} ({code})");
            return code;
        }
    }
}
