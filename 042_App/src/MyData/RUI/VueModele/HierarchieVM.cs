/*
 * Leaf of a searchable model hierarchy: it wraps one model view model under a published-folder
 * parent and exposes its names, selection and search flags to a tree view. The short name always
 * comes from the model, while the full path is shown only when the logged-in user may read the
 * model. The search flags start true and notify only on real changes.
 */
using System;
using System.Collections.Generic;
using MyCore.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyData.RUI.VueModele
{
    public sealed class HierarchieVM : SelectedBaseVM, IHierarchyItem
    {
	    internal HierarchieVM(ItemModeleDataVM modele, DossierPubliedHierarchieVM parent, ISelecteur selecteur) : base(selecteur)
	    {
		    SetParent(parent);
		    hierarchieModele = modele;
	    }
	    
	    
	    private readonly ItemModeleDataVM hierarchieModele;
	    
	    public ItemModeleDataVM Modele => hierarchieModele;

	    private static readonly string inPropertyNameNomModeleCourt = ReflexionHelper<HierarchieVM>.GetNomMembreAvecAjout(x => x.NomModeleCourt);
	    /// <summary>
	    /// Computed from the model, so renaming it raises nothing; callers must then call
	    /// RaiseNomModeleCourtChanged.
	    /// </summary>
	    public string NomModeleCourt => Modele.Nom;

	    internal void RaiseNomModeleCourtChanged()
	    {
		    OnPropertyChanged(inPropertyNameNomModeleCourt);
	    }
	    

	    // La liste des noms des dossiers depuis la racine 
	    public string NomComplet
	    {
		    get
		    {
			    // Without read permission the path is replaced by a translated label, so folder
			    // names are not exposed.
			    if (Modele.DroitUtilisateurLogued.IsDroitLecture())
			    {
				    return Modele.NomComplet;
			    }

			    return Traduction.rs_ModeleNonAutorised; 
		    }
	    }


	    IMyGroupe IMyComposite.Parent => GetParent();
	    private DossierPubliedHierarchieVM parentHierarchie;
	    
	    internal DossierPubliedHierarchieVM GetParent()
	    {
		    return parentHierarchie;
	    }

	    internal void SetParent(DossierPubliedHierarchieVM parentVal)
	    {
		    parentHierarchie = parentVal ;
	    }
	    
	    
		public bool IsMatchRecherche(string valeurRecherched, bool isRechercherGroupe = false)
		{
			// An empty or whitespace search matches every item.
			if (string.IsNullOrWhiteSpace(valeurRecherched))
			{
				return true;
			}

			// Case-insensitive substring test, so "vente" matches "Ventes Nord".
			return NomModeleCourt.Contains(valeurRecherched, StringComparison.OrdinalIgnoreCase);
		}

		
        public IElementBringIntoView ParentBringIntoView => GetParent() ;

        /// <summary>
        /// Write-only: expanding a leaf just sets its open state.
        /// </summary>
        public bool IsExpanded { set => IsOuvert = value; }

		/// <summary>
		/// A leaf has no children, so tree searches stop here.
		/// </summary>
		public IEnumerable<IElementArborscentRecherchable> ElementArbreEnfants => null ;  
		
		private bool isTrouved = true;
		private static readonly string inPropertyNameIsTrouved = ReflexionHelper<HierarchieVM>.GetNomMembreSansAjout(x => x.IsTrouved);

		public bool IsTrouved 
		{
			get => isTrouved;
			set
			{
				// Equal values return early to avoid redundant change notifications while a search
				// walks the tree.
				if (isTrouved == value)
				{
					return;
				}

				isTrouved = value;
				OnPropertyChanged(inPropertyNameIsTrouved);
			}			
		}
		
		
		private bool isTrouvedOuEnfantIsTrouved = true;
		private static readonly string inPropertyNameIsTrouvedOuEnfantIsTrouved = ReflexionHelper<HierarchieVM>.GetNomMembreSansAjout(x => x.IsTrouvedOuEnfantIsTrouved);

		public bool IsTrouvedOuEnfantIsTrouved 
		{
			get => isTrouvedOuEnfantIsTrouved;
			set
			{
				if (isTrouvedOuEnfantIsTrouved == value)
				{
					return;
				}

				isTrouvedOuEnfantIsTrouved = value;
				OnPropertyChanged(inPropertyNameIsTrouvedOuEnfantIsTrouved);
			}			
		}
    }
}
