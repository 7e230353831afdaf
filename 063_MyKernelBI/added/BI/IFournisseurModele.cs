using System.Collections.Generic;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;

namespace MyKernel.BI.BI.Interface
{
    /// <summary>
    /// Fournit les modèles (et les identifiants des modèles et des utilisateurs) d'un projet.
    /// </summary>
    public interface IFournisseurModele : IGenerateurIdentifiant<Modele>, IGenerateurIdentifiant<UtilisateurBase>
    {
        Modele GetModele(string identifiant);

        IEnumerable<Modele> GetModeles();
    }
}
