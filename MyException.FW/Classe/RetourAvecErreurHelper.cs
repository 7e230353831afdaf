using MyException.FW.Interface;

namespace MyException.FW.Classe
{
    /// <summary>Fabrique et conversions des retours avec erreur</summary>
    public static partial class RetourAvecErreurHelper
    {
        /// <summary>Opération réussie sans valeur</summary>
        public static RetourAvecErreur Create() => RetourAvecErreur.OperationReussie;

        /// <summary>Opération réussie avec sa valeur</summary>
        public static RetourAvecErreur<T> Create<T>(this T retour) => new RetourAvecErreur<T>(retour);

        /// <summary>Opération réussie avec la valeur par défaut du type</summary>
        public static RetourAvecErreur<T> Create<T>() => new RetourAvecErreur<T>(default(T));

        /// <summary>Opération en erreur portant malgré tout une valeur</summary>
        public static RetourAvecErreur<T> CreateAvecErreur<T>(T retour, string messageErreur = null, string detailErreur = null)
            => new RetourAvecErreur<T>(retour, false, messageErreur, detailErreur);

        /// <summary>Opération annulée</summary>
        public static RetourAvecErreur<T> CreateAnnuled<T>() => new RetourAvecErreur<T>(default(T), false, true);

        /// <summary>Réussi si la valeur est du type attendu, en erreur sinon</summary>
        public static RetourAvecErreur<T> TryCreate<T>(object valeur)
            => valeur is T retour
                ? new RetourAvecErreur<T>(retour)
                : new RetourAvecErreur<T>(default(T), false, $"La valeur '{valeur}' n'est pas du type {typeof(T).Name}");

        /// <summary>Lit la valeur d'un retour; vrai seulement si l'opération a réussi</summary>
        public static bool TryGetRetour<T>(this IRetourAvecErreur<T> retourAvecErreur, out T retour)
        {
            retour = retourAvecErreur.Retour;
            return retourAvecErreur.IsOperationReussie;
        }

        /// <summary>Reporte l'état d'un retour sur un retour d'un autre type (la valeur est reprise si elle est du même type)</summary>
        public static RetourAvecErreur<T> ToRetour<T>(this IRetourAvecErreur retourAvecErreur) => new RetourAvecErreur<T>(retourAvecErreur);

        /// <summary>Le retour sans sa valeur</summary>
        public static RetourAvecErreur ToRetourAvecErreur(this IRetourAvecErreur retourAvecErreur)
            => retourAvecErreur.IsOperationReussie && !retourAvecErreur.IsAnnuled && string.IsNullOrEmpty(retourAvecErreur.MessageErreur)
                ? RetourAvecErreur.OperationReussie
                : new RetourAvecErreur(retourAvecErreur);

        /// <summary>Les valeurs des retours réussis; les retours en échec sont mis dans <paramref name="erreurs"/> au fil du parcours</summary>
        public static IEnumerable<T> ToTAvecErreur<T>(this IEnumerable<RetourAvecListErreur<T>> retours, List<RetourAvecListErreur<T>> erreurs)
        {
            foreach (RetourAvecListErreur<T> retour in retours)
            {
                if (retour.IsOperationReussie) { yield return retour.Retour; }
                else { erreurs.Add(retour); }
            }
        }

        /// <summary>Chaque valeur devient un retour réussi</summary>
        public static IEnumerable<RetourAvecListErreur<T>> ToEnumerableRetourAvecListErreur<T>(this IEnumerable<T> valeurs)
            => valeurs.Select(valeur => new RetourAvecListErreur<T>(valeur));
    }
}
