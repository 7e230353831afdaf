using System.Collections.Generic;
using MyKernel.BI.BI.Classe;

namespace MyKernel.BI.Securite.Classe
{
    public sealed partial class UtilisateurGroupe
    {
        private GestionUtilisateurs parentGestion;
        private List<string> idUtilisateursDuGroupe;

        /// <summary>
        /// Lu par nom dans les groupes enregistrés : vrai pour le groupe administrateur.
        /// </summary>
        public bool IsAdmin => IsGroupeAdmin;
    }
}
