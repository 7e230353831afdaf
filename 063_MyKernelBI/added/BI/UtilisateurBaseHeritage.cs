using MyKernel.BI.Securite.Classe;
using MyKernel.BI.BI.Classe;

namespace MyKernel.BI.Securite.Classe
{
    /// <summary>
    /// Un utilisateur ou un groupe désigné par un élément du projet (destinataire d'une diffusion), avec le niveau
    /// d'héritage de cette désignation.
    /// </summary>
    public sealed class UtilisateurBaseHeritage : IHeritable
    {
        public UtilisateurBaseHeritage(UtilisateurBase utilisateurBase)
        {
            UtilisateurBase = utilisateurBase;
        }

        public UtilisateurBase UtilisateurBase { get; }

        public Heritage Heritage { get; } = new Heritage();

        public string GetIdentifiant() => UtilisateurBase.Identifiant;
    }
}
