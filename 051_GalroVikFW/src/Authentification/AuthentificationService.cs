/*
 * Chooses an authentication strategy from a registry shared by the whole process and hands the
 * call to it. Strategies are added through the static AddStrategie, and every service instance
 * reads that same list when Authentifier is called.
 */
using MyException.FW.Classe;
using System.Collections.Generic;
using System.Linq;

namespace GalroVik.FW.Authentification
{
    public sealed class AuthentificationService
    {
        private static readonly List<IAuthentificationStrategie> Strategies = new List<IAuthentificationStrategie>();

        public static void AddStrategie(IAuthentificationStrategie strategie)
        {
            Strategies.Add(strategie);
        }

        /// <summary>
        /// Authentifie l'utilisateur avec la strategie adéquoite
        /// </summary>
        /// <param name="parametres">Paramètres d'authentification.</param>
        /// <returns>Retourne le résultat de l'authentification.</returns>
        public RetourAvecErreur Authentifier<TClient>(TClient clientAuthentification, IAuthentificationParametres parametres)
        {
            // The first registered strategy whose PeutGerer accepts the client and parameters is
            // used, so registration order decides between strategies that overlap.
            var strategy = Strategies.FirstOrDefault(x => x.PeutGerer(clientAuthentification, parametres));
            if (strategy is null)
            {
                // An empty registry gets its own message, distinct from the case where strategies
                // exist but none of them accepts the parameter type.
                if (Strategies.Count == 0)
                {
                    return new RetourAvecErreur(false, "Aucune stratégie d'authentification n'a été enregistrée.");
                }
                return new RetourAvecErreur(false, string.Format("Aucune stratégie d'authentification n'accepte les paramètres {0}.", parametres.GetType()));
            }
            return strategy.Authentifier(clientAuthentification, parametres);
        }
    }
}
