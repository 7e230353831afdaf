/*
 * Looks up a server project by exact name in the project cache and returns it paired with a result
 * that reports success or a not-found error.
 */
using MyServer.Service.Classe;

namespace MyServer.RPC.Helper
{
    /// <summary>
    /// Helper de l'objet "Projet"
    /// </summary>
    public static class ProjectHelper
    {
        /// <summary>
        /// Récupérer le projet dans le cache
        /// </summary>
        /// <param name="idProject"></param>
        /// <returns></returns>
        public static (MyException.FW.Classe.RetourAvecErreur retour, ProjetServeur? projetServeur) GetProjectFromCache(string idProject)
        {
            // The string == comparison is case-sensitive, and the first match wins if names
            // repeat.
            var proj = ProjectServerCache.GetProjets().FirstOrDefault(p => p.Nom == idProject);
            if (proj == null)
            {
                // The message names the missing project, for example "... : Sales".
                var msgErreur = MyTranslation.FW.Traduction.rs_ProjetNonRetrouveOuNonScanne + " : " + idProject;
                return new(new MyException.FW.Classe.RetourAvecErreur(false, false, msgErreur, msgErreur, false), null);
            }

            return new(new MyException.FW.Classe.RetourAvecErreur(true, false, string.Empty, null, false), proj);
        }
    }
}
