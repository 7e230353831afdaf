/*
 * View model for a report's listing options. It copies four flags from a ProprieteListing when
 * built, wraps the listing totals in a ProprieteTotalVM, and raises a change notification when a
 * flag is set. Two flags depend on each other. Turning IsFiltreAuto on forces
 * IsAfficheLibelleListing on. While IsFiltreAuto is on, the label flag cannot be turned off, and
 * an information prompt is shown instead.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;
using MyCore.FW.Helper;
using GalroVik.FW.Classe;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

internal sealed partial class ListingPropertyVM : ProprieteVueModeleIsValideBase
{

	#region VariablesMembres
	private readonly ReportVM _reportVM;
	private          bool     _hasZoneNomChamp;
	/// <summary>
	/// Notification names are resolved once, as statics, from property expressions through
	/// ReflexionHelper, so they follow the property they point at.
	/// </summary>
	private static readonly string                        s_strhasZoneNomChampHelper       = ReflexionHelper<ListingPropertyVM>.GetNomMembreAvecAjout(x => x.HasZoneNomChamp);
	private readonly           ProprieteTotalVM           _totaux;
	private                    bool                       _isAfficheLibelleListing;
	private static readonly    string                     s_strIsAfficheLibelleListingHelper = ReflexionHelper<ListingPropertyVM>.GetNomMembreAvecAjout(x => x.IsAfficheLibelleListing);
	private bool                  _isDistinct;
	private static readonly string                        s_strIsDistinctHelper                 = ReflexionHelper<ListingPropertyVM>.GetNomMembreAvecAjout(x => x.IsDistinct);
	
	private bool                  _isFiltreAuto;
	private static readonly string                        s_strIsFiltreAutoHelper    = ReflexionHelper<ListingPropertyVM>.GetNomMembreAvecAjout(x => x.IsFiltreAuto);
	#endregion

	#region Construteur
	internal ListingPropertyVM(ProprieteListing p, ReportVM r)
	{
		_reportVM                = r;
		_hasZoneNomChamp         = p.HasZoneNomChamp;
		_isAfficheLibelleListing = p.IsAfficheLibelleListing;
		_isDistinct              = p.IsDistinct;
		_isFiltreAuto            = p.IsFiltreAuto;
		_totaux                  = new ProprieteTotalVM(p.ProprieteTotalListing, true, _reportVM, true);
	}
	#endregion

	#region Propriétés

	public bool HasZoneNomChamp
	{
		get => _hasZoneNomChamp;
        // Notifies on every set, even when the value is unchanged.
        set
		{
			_hasZoneNomChamp = value;
			OnPropertyChanged(s_strhasZoneNomChampHelper);
		}
	}
    public ProprieteTotalVM Totaux => _totaux;
	public bool           IsAfficheLibelleListing
	{
		get => _isAfficheLibelleListing;
        set
		{
			// The change is refused: the field keeps its value and no notification is raised.
			// Setting the flag to true always goes through.
			if (IsFiltreAuto && value == false)
			{
				Prompt.ShowInformation(Traduction.rs_IlEstPasPossibleEnleverLibelleChampsAyantFiltreColonnes);
				return;
			}

			_isAfficheLibelleListing = value;
			OnPropertyChanged(s_strIsAfficheLibelleListingHelper);
		}
	}
	public bool IsDistinct
	{
		get => _isDistinct;
        set
		{
			_isDistinct = value;
			OnPropertyChanged(s_strIsDistinctHelper);
		}
	}
	
	public bool IsFiltreAuto
	{
		get => _isFiltreAuto;
        set
		{
			// Turning the flag off leaves the label flag as it is. Turning it on goes through the
			// label setter, which raises its own notification before this one.
			_isFiltreAuto = value;

			if (value)
				IsAfficheLibelleListing = true;

			OnPropertyChanged(s_strIsFiltreAutoHelper);
		}
	}
    #endregion
}
