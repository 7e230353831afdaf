using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Helper;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.VueModele.Interface;
using System;
using System.Linq;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// VM d'une base d'<see cref="UtilisateurBase"/>
    /// </summary>
    public partial class UtilisateurBaseVM<T> : VueModeleBase<T>, IUtilisateurBaseVM, IRecherchable where T : UtilisateurBase
    {
        /// <summary>
        /// Le nom en cache de la propriété <see cref="Nom"/>
        /// </summary>
        public static readonly string NomName = MyCore.FW.Helper.ReflexionHelper<UtilisateurBaseVM<T>>.GetNomMembreAvecAjout<string>(e => e.Nom);

        protected UtilisateurBaseVM(T item) : base(item) { }


        /// <summary>
        /// L'item VM en tant qu'<see cref="UtilisateurBase"/>
        /// </summary>
        public UtilisateurBase UtilisateurDeBase => ObjetBinded;

        /// <summary>
        /// <inheritdoc cref="INom.Nom"/>
        /// </summary>
        public string Nom => ObjetBinded.GetNomAffiched();

        /// <summary>
        /// Indique si l'<see cref="UtilisateurBase"/> est de type <see cref="Utilisateur"/> et qu'il vient d'Active Directory
        /// </summary>
        public bool IsFromActiveDirectory => ObjetBinded.IsAD;

        /// <summary>
        /// Méthode pour actualiser les propriétés utiles de l'item VM. (Nommée pour éviter d'être confondue avec le 'OnPropertyChanged')
        /// </summary>
        public void MettreAJourProprietesUtiles()
        {
            // Propriété pour rafraichir l'information sur l'item VM
            OnPropertyChanged(NomName);
        }

        /// <summary>
        /// Indique si l'<see cref="UtilisateurBase"/> est de type <see cref="UtilisateurGroupe"/> et qu'il est le groupe de base du logiciel
        /// </summary>
        public bool IsGroupeBase => ObjetBinded is UtilisateurGroupe groupe && groupe.IsGroupeBase;

        /// <summary>
        /// The search ignores case and the isRechercherGroupe flag; an empty search matches every
        /// name.
        /// </summary>
        public bool IsMatchRecherche(string recherche, bool isRechercherGroupe = false) => Nom.Contains(recherche, StringComparison.OrdinalIgnoreCase);
    }
}
