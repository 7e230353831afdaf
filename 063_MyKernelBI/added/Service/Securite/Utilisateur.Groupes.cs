using System.Collections.Generic;

namespace MyKernel.BI.Securite.Classe
{
    public sealed partial class Utilisateur
    {
        /// <summary>
        /// Les groupes dont l'utilisateur est membre
        /// </summary>
        public IEnumerable<UtilisateurGroupe> Groupes => _GestionUtilisateurs.GetGroupesDeUtilisateur(this);
    }
}
