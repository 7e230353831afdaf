using System.Collections.Generic;
using System.Linq;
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

        /// <summary>
        /// Vrai pour le groupe de base, qui tient tous les utilisateurs.
        /// </summary>
        public bool IsDefaut => IsGroupeBase;

        /// <summary>
        /// La vue modèle qui affiche le groupe (MyAdministrator).
        /// </summary>
        public object VMUtilisateurBase { get; set; }

        /// <summary>
        /// A group holds another when it is the base group or has all of its members (ElementAvecAutorisationsBaseVM, 066).
        /// </summary>
        public bool Contains(UtilisateurGroupe groupe) => IsGroupeBase || groupe.Utilisateurs.All(Contains);
    }
}
