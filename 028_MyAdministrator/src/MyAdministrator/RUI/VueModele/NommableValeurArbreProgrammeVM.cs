/*
 * Wraps one programmable item as a node in a selectable tree. Its name comes from a supplied
 * function, and search matches against that name. It keeps the diffusion type when the item is a
 * local diffusion and passes the type and description through from the wrapped value. It also lets
 * callers raise name and description change notifications after that value has been edited.
 */
using System;
using System.Linq.Expressions;
using MyCore.FW.Helper;
using MyException.FW;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyMessenger.BI.BI.Classe;

namespace MyAdministrator.RUI.VueModele
{
    public sealed class NommableValeurArbreProgrammeVM : NommableValeurArbreVM<IProgrammable>, IRecherchable
    {
        public const string FORMAT_INDEX = "{0}.";

        private readonly bool estSelectionnable;
        private readonly EnumTypeDiffusion? typeDiffusion;
        internal NommableValeurArbreProgrammeVM(IProgrammable programmable, Func<IProgrammable, string> determinerNomFonc, ISelecteur selecteurArbre, bool estSelectionnable) : base(programmable, determinerNomFonc, selecteurArbre)
        {
            this.estSelectionnable = estSelectionnable;
            // Only a DiffusionLocal carries a diffusion type, so for any other programmable
            // TypeDiffusion stays null.
            DiffusionLocal diffusionLocal = programmable as DiffusionLocal;
            if (diffusionLocal != null)
            {
	            typeDiffusion = diffusionLocal.Type;
            }
        }

        /// <summary>
        /// A row of a programmation's list, sharing the programmation's selector.
        /// </summary>
        internal NommableValeurArbreProgrammeVM(ProgrammationVM programmationVM, IProgrammable programmable) : this(programmable, element => element.Nom, programmationVM.GetSelecteurProgrammes(), false)
        {
        }

        /// <summary>
        /// A checked row is a chosen one.
        /// </summary>
        public bool IsCheked
        {
            // Reads and writes the tree selection itself, so checking a row and selecting it are
            // one state.
            get => IsSelected;
            set => IsSelected = value;
        }

		internal bool IsGroupe()
        {
            return estSelectionnable;
        }

        public EnumTypeDiffusion? TypeDiffusion => typeDiffusion;

        public EnumTypeProgramme Type => Valeur.TypeProgramme;

        public string Description => Valeur.Description;

		internal void RaiseNameAndDescriptionChanged()
		{
			// Both notifications are raised because the computed name and the forwarded
			// description can change when the wrapped value is edited.
			OnPropertyChanged(NomName);
			OnPropertyChanged(DescriptionName);
		}
        
        /// <summary>
        /// Resolved once from the Description expression, so renaming that property keeps this
        /// notification in step.
        /// </summary>
        private static readonly string DescriptionName = ReflexionHelper<NommableValeurArbreProgrammeVM>.GetNomMembreAvecAjout(x => x.Description);

        public bool IsMatchRecherche(string recherche, bool isRechercherGroupe = false)
        {
	        // Does a case-insensitive substring test on the displayed name, so "prog" matches
	        // "Programme A".
	        return Nom.Contains(recherche, StringComparison.OrdinalIgnoreCase);
        }
    }
}
