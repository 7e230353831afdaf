/*
 * Holds the editable general properties of a report as a view model. The constructor copies each
 * value from a ProprieteGenerale model into private fields, builds selectable lists of sheets and
 * enum positions, and adds two validation rules to the parent properties view model. Each property
 * setter stores its value and raises a change notification using a name cached in a static field;
 * the setters tied to the report zone or to the pivot-table position also re-run the rules. The
 * class subscribes to the spreadsheet elements' ElementsChanged event to rebuild its sheet lists
 * while keeping earlier selections, and Unsubscribe removes that subscription along with the name
 * rule's own. CreerUndoRedoPourModification wraps this instance and its owning report in an
 * undo/redo entry.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.VueModele.MyEnum;
using MyBuilder.RUI.VueModele.Regles;
using MyCore.FW.Helper;
using GalroVik.FW.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using System.Linq;



namespace MyBuilder.RUI.VueModele.Ribbon;

/// <summary>
/// Classe permettant de modifier les propriétes d'une valeur
/// </summary>
public sealed class ProprieteGeneraleDC : ProprieteVueModeleIsValideBase
	{
    #region Fields
    /// <summary>
    /// Owning report view model, read for IsCellule, IsWaterfall, ObjetBinded and TableauCroiseVM,
    /// and passed on to the undo entry.
    /// </summary>
    private readonly ReportVM mVueModeleProprietaire;
    /// <summary>
    /// Source of the workbook's sheet list. ElementChanged is attached to its ElementsChanged event
    /// in the constructor and detached in Unsubscribe.
    /// </summary>
    private readonly ElementsTableur mElementsTableur;





	/// <summary>
	/// SelecteunMultiple des feuillesDetails
	/// </summary>
	internal readonly SelecteurMultiple<ValeurTexteVM> feuillesSelecteur = new SelecteurMultiple<ValeurTexteVM>(SelecteurHelper.GetMessage((int)KeyResources.SélectionDesFeuillesDétailséventuelles));

	/// <summary>
	/// Regle sur le nom de la zone de rapport
	/// </summary>
	private readonly RegleNomZone mRegleNomZone;

	/// <summary>
	/// Regle sur le nom de la feuille
	/// </summary>
	private readonly TcdZoneRule mRegleFeuille;

	/// <summary>
	/// HasHorodate  
	/// </summary>
	private static readonly string sPropertyNameHasHorodate = ReflexionHelper<ProprieteGeneraleDC>.GetNomMembreAvecAjout<bool>(tmp => tmp.IsHorodate);

	/// <summary>
	/// HasHorodate  
	/// </summary>
	private bool mHasHorodate = false;

	/// <summary>
	/// HasHorodateMax
	/// </summary>
	private static readonly string sPropertyNameHasHorodateMax = ReflexionHelper<ProprieteGeneraleDC>.GetNomMembreAvecAjout<bool>(tmp => tmp.IsHorodateMax);

	/// <summary>
	/// IsHorodateMax
	/// </summary>
	private bool mIsHorodateMax = false;

	/// <summary>
	/// HasLigneAddDel  
	/// </summary>
	private static readonly string sPropertyNameHasLigneAddDel = ReflexionHelper<ProprieteGeneraleDC>.GetNomMembreAvecAjout<bool>(tmp => tmp.IsAjoutSupprLigne);

	/// <summary>
	/// HasLigneAddDel  
	/// </summary>
	private bool mHasLigneAddDel = false;

	/// <summary>
	/// mHasColonneAddDel  
	/// </summary>
	private static readonly string sPropertyNameHasColonneAddDel = ReflexionHelper<ProprieteGeneraleDC>.GetNomMembreAvecAjout<bool>(tmp => tmp.IsAjoutSupprColonne);

	/// <summary>
	/// mHasColonneAddDel  
	/// </summary>
	private bool mHasColonneAddDel = false;

	/// <summary>
	/// IsAutoFit  
	/// </summary>
	private static readonly string sPropertyNameIsAutoFit = ReflexionHelper<ProprieteGeneraleDC>.GetNomMembreAvecAjout<bool>(tmp => tmp.IsAutoFit);

	/// <summary>
	/// IsAutoFit  
	/// </summary>
	private bool mIsAutoFit = false;

	/// <summary>
	/// ReserverEspaceRuptureVide  
	/// </summary>
	private static readonly string sPropertyNameReserverEspaceRuptureVide = ReflexionHelper<ProprieteGeneraleDC>.GetNomMembreAvecAjout<bool>(tmp => tmp.ReserverEspaceRuptureVide);

	/// <summary>
	/// ReserverEspaceRuptureVide  
	/// </summary>
	private bool mReserverEspaceRuptureVide = false;

	/// <summary>
	/// IsAfficherNomInvite  
	/// </summary>
	private static readonly string sPropertyNameIsAfficherNomInvite = ReflexionHelper<ProprieteGeneraleDC>.GetNomMembreAvecAjout<bool>(tmp => tmp.IsAfficherNomInvite);

	/// <summary>
	/// IsAfficherNomInvite  
	/// </summary>
	private bool mIsAfficherNomInvite;

	/// <summary>
	/// IsMaitre  
	/// </summary>
	private static readonly string sPropertyNameIsMaitre = ReflexionHelper<ProprieteGeneraleDC>.GetNomMembreAvecAjout<bool>(tmp => tmp.IsMaitre);

	/// <summary>
	/// IsMaitre  
	/// </summary>
	private bool mIsMaitre;

	/// <summary>
	/// IsDetail  
	/// </summary>
	private static readonly string sPropertyNameIsDetail = ReflexionHelper<ProprieteGeneraleDC>.GetNomMembreAvecAjout<bool>(tmp => tmp.IsDetail);

	/// <summary>
	/// IsDetail  
	/// </summary>
	private bool mIsDetail;

	/// <summary>
	/// FeuilleDetails  
	/// </summary>
	private static readonly string sPropertyNameFeuillesDetail = ReflexionHelper<ProprieteGeneraleDC>.GetNomMembreAvecAjout<MyObservableValeurTexteCollection>(tmp => tmp.FeuillesDetails);

	/// <summary>
	/// FeuillesDetails
	/// </summary>
	private MyObservableValeurTexteCollection mFeuillesDetails;

	/// <summary>
	/// IsForcerCalcul  
	/// </summary>
	private static readonly string sPropertyNameIsForcerCalcul = ReflexionHelper<ProprieteGeneraleDC>.GetNomMembreAvecAjout<bool>(tmp => tmp.IsForcerCalcul);

	/// <summary>
	/// IsForcerCalcul  
	/// </summary>
	private bool mIsForcerCalcul;

	/// <summary>
	/// DistanceLargeurRupture  
	/// </summary>
	private static readonly string sPropertyNameDistanceLargeurRupture = ReflexionHelper<ProprieteGeneraleDC>.GetNomMembreAvecAjout<int>(tmp => tmp.DistanceLargeurRupture);

	/// <summary>
	/// DistanceLargeurRupture  
	/// </summary>
	private int mDistanceLargeurRupture;

	/// <summary>
	/// DistanceHauteurRupture  
	/// </summary>
	private static readonly string sPropertyNameDistanceHauteurRupture = ReflexionHelper<ProprieteGeneraleDC>.GetNomMembreAvecAjout<int>(tmp => tmp.DistanceHauteurRupture);

	/// <summary>
	/// DistanceHauteurRupture  
	/// </summary>
	private int mDistanceHauteurRupture;

	/// <summary>
	/// HauteurSegment  
	/// </summary>
	private static readonly string sPropertyNameHauteurSegment = ReflexionHelper<ProprieteGeneraleDC>.GetNomMembreAvecAjout<int>(tmp => tmp.HauteurSegment);

	/// <summary>
	/// HauteurSegment  
	/// </summary>
	private int mHauteurSegment;

	/// <summary>
	/// LargeurSegment  
	/// </summary>
	private static readonly string sPropertyNameLargeurSegment = ReflexionHelper<ProprieteGeneraleDC>.GetNomMembreAvecAjout<int>(tmp => tmp.LargeurSegment);

	/// <summary>
	/// LargeurSegment  
	/// </summary>
	private int mLargeurSegment;

	/// <summary>
	/// ListePositionsSegment
	/// </summary>
	private readonly MyObservableNommableValeurCollection<EnumPositionSegment> mListePositionsSegment;

	/// <summary>
	/// SelecteurPositionSegment
	/// </summary>
	private readonly SelecteurUnique<NommableValeurVM<EnumPositionSegment>> mSelecteurPositionSegment;

	/// <summary>
	/// HasZoneReport  
	/// </summary>
	private static readonly string sPropertyNameHasZoneReport = ReflexionHelper<ProprieteGeneraleDC>.GetNomMembreAvecAjout<bool>(tmp => tmp.HasZoneReport);

	/// <summary>
	/// HasZoneReport  
	/// </summary>
	private bool mHasZoneReport;

	/// <summary>
	/// NomZoneReport  
	/// </summary>
	private static readonly string sPropertyNameNomZoneReport = ReflexionHelper<ProprieteGeneraleDC>.GetNomMembreAvecAjout<string>(tmp => tmp.NomZoneReport);

	/// <summary>
	/// NomZoneReport  
	/// </summary>
	private string mNomZoneReport;

	/// <summary>
	/// HasTCD
	/// </summary>
	private static readonly string sPropertyNameHasTcd = ReflexionHelper<ProprieteGeneraleDC>.GetNomMembreAvecAjout<bool>(tmp => tmp.HasTcd);

	/// <summary>
	/// HasTCD
	/// </summary>
	private bool mHasTCD;

	/// <summary>
	/// PositionsTcd
	/// </summary>
	private readonly MyObservableNommableValeurCollection<EnumPositionTcd> mPositionsTcd;

	/// <summary>
	/// SelectedNommablePositionTcd
	/// </summary>
	private static readonly string sPropertyNameSelectedNommablePositionTcd = ReflexionHelper<ProprieteGeneraleDC>.GetNomMembreAvecAjout<NommableValeurVM<EnumPositionTcd>>(tmp => tmp.SelectedNommablePositionTcd);

	/// <summary>
	/// SelectedNommablePositionTcd
	/// </summary>
	private NommableValeurVM<EnumPositionTcd> mSelectedNommablePositionTcd;

	/// <summary>
	/// HasFeuille  
	/// </summary>
	private static readonly string sPropertyNameHasFeuille = ReflexionHelper<ProprieteGeneraleDC>.GetNomMembreAvecAjout<bool>(tmp => tmp.HasFeuille);

	/// <summary>
	/// FeuillesTcd
	/// </summary>
	private static readonly string sPropertyNameFeuillesTcd = ReflexionHelper<ProprieteGeneraleDC>.GetNomMembreAvecAjout<MyObservableValeurTexteCollection>(tmp => tmp.FeuillesTcd);

	/// <summary>
	/// FeuillesTcd
	/// </summary>
	private MyObservableValeurTexteCollection mFeuillesTcd;

	/// <summary>
	/// SelectedFeuillePositionTcd  
	/// </summary>
	private static readonly string sPropertyNameSelectedFeuillePositionTcd = ReflexionHelper<ProprieteGeneraleDC>.GetNomMembreAvecAjout<ValeurTexteVM>(tmp => tmp.SelectedFeuillePositionTcd);

	/// <summary>
	/// SelectedFeuillePositionTcd  
	/// </summary>
	private ValeurTexteVM mSelectedFeuillePositionTcd;

	/// <summary>
	/// IsAgregerDonneesListingTCD
	/// </summary>
	private static readonly string sPropertyNameIsAgregerDonneesListingTCD = ReflexionHelper<ProprieteGeneraleDC>.GetNomMembreAvecAjout<bool>(tmp => tmp.IsAgregerDonneesListingTCD);

	/// <summary>
	/// IsAgregerDonneesListingTCD  
	/// </summary>
	private bool mIsAgregerDonneesListingTCD;

	/// <summary>
	/// IsLigne  
	/// </summary>
	private static readonly string sPropertyNameIsLigne = ReflexionHelper<ProprieteGeneraleDC>.GetNomMembreAvecAjout<bool>(tmp => tmp.IsLigne);

	/// <summary>
	/// IsLigne  
	/// </summary>
	private bool mIsLigne;

	/// <summary>
	/// IsColonne  
	/// </summary>
	private static readonly string sPropertyNameIsColonne = ReflexionHelper<ProprieteGeneraleDC>.GetNomMembreAvecAjout<bool>(tmp => tmp.IsColonne);

	/// <summary>
	/// IsColonne  
	/// </summary>
	private bool mIsColonne;


	#endregion Fields

	#region Constructeurs

	/// <summary>
	/// Fields are filled directly rather than through the properties, because the HasZoneReport and
	/// NomZoneReport setters call Verifier on rules that are only created at the end of this
	/// constructor. Going through those setters here would dereference null rules.
	/// </summary>
	internal ProprieteGeneraleDC(ReportPropertiesVM pVueModeleParent, ProprieteGenerale pModelePropriete, ReportVM pReportVM)
		{
		mVueModeleProprietaire = pReportVM;
		mElementsTableur = pReportVM.BuilderDC.ElementsTableur;
		mElementsTableur.ElementsChanged += ElementChanged;

		//On coche les feuilles de détails du model
		mFeuillesDetails = new(mElementsTableur.Feuilles, feuillesSelecteur);
		// Each sheet is checked when its name appears in the model's FeuillesDetail list; every
		// other sheet is left unchecked.
		foreach(var lFeuille in mFeuillesDetails)
			lFeuille.IsSelected = pModelePropriete.FeuillesDetail.Contains(lFeuille.Nom);

		//On initialise à partir des valeurs du model
		mHasHorodate = pModelePropriete.IsHorodate;
		mIsHorodateMax = pModelePropriete.IsHorodateMax;
		mHasLigneAddDel = pModelePropriete.IsAjoutSupprLigne;
		mHasColonneAddDel = pModelePropriete.IsAjoutSupprColonne;
		mIsAutoFit = pModelePropriete.IsAutoFit;
		mReserverEspaceRuptureVide = pModelePropriete.ReserverEspaceRuptureVide;
		mIsAfficherNomInvite = pModelePropriete.IsAfficherNomInvite;
		mIsMaitre = pModelePropriete.IsMaitre;
		mIsDetail = pModelePropriete.IsDetail;
		mIsForcerCalcul = pModelePropriete.IsForcerCalcul;
		mDistanceLargeurRupture = pModelePropriete.DistanceLargeurRupture;
		mDistanceHauteurRupture = pModelePropriete.DistanceHauteurRupture;
		mHauteurSegment = pModelePropriete.HauteurSegment;
		mLargeurSegment = pModelePropriete.LargeurSegment;




		mSelecteurPositionSegment = new SelecteurUnique<NommableValeurVM<EnumPositionSegment>>("");
		// Builds one entry per EnumPositionSegment value, labelled by GetLibelle and attached to
		// the single-selection selector, so only one position can be selected at a time.
		mListePositionsSegment = new(EnumHelper.GetValeurs<EnumPositionSegment>().ToList(), pValeur => pValeur.GetLibelle(), mSelecteurPositionSegment);
		// Selects the entry matching the model's PositionSegment; First throws
		// InvalidOperationException if the model holds a value absent from the list.
		mListePositionsSegment.First(pTmp => pModelePropriete.PositionSegment == pTmp.Valeur).IsSelected = true;

		#region Zone de rapport
		mHasZoneReport=pModelePropriete.HasZoneReport;
		mNomZoneReport=pModelePropriete.NomZoneReport;
		#endregion

		#region Position TCD
		//On initialise les valeurs sur le model
		mHasTCD=pModelePropriete.IsTcd;

		// Labels depend on the report type: GetLibelle receives true when the selected type is
		// Listing or ListingTcd. No selector is passed, so the selection is held in
		// mSelectedNommablePositionTcd instead.
		mPositionsTcd = new(EnumPositionTcdHelper.PositionsTcd.ToList(), pValeur => pValeur.GetLibelle(pReportVM.SelectedTypeReportVM.IsIn(EnumTypeReportVM.Listing, EnumTypeReportVM.ListingTcd)), null);
		// First throws if the model's PositionTcd is not among EnumPositionTcdHelper.PositionsTcd.
		mSelectedNommablePositionTcd = mPositionsTcd.First(pPosition => pPosition.Valeur == pModelePropriete.PositionTcd);
		// Assigned through the property, so PropertyChanged is raised here. Without a selector,
		// the chosen sheet is tracked by SelectedFeuillePositionTcd.
		FeuillesTcd = new(mElementsTableur.Feuilles, null);
		// Gives null when the model's sheet name matches no current sheet, for example when that
		// sheet no longer exists.
		mSelectedFeuillePositionTcd = FeuillesTcd.FirstOrDefault(pFeuille => pFeuille.Nom == pModelePropriete.FeuillePositionTcd);
		#endregion

		#region Listing depuis TCD
		//On initialise les valeurs sur le model
		mIsAgregerDonneesListingTCD = pModelePropriete.IsAgregerDonneesListingTCD;
		//On initialise
		IsLigne = pModelePropriete.AlignementIndicateur == EnumAlignementIndicateur.Ligne;
		// Both flags are derived independently from AlignementIndicateur, so a value that is
		// neither Ligne nor Colonne leaves both false.
		IsColonne = EnumAlignementIndicateur.Colonne == pModelePropriete.AlignementIndicateur;


		#endregion
		// The rule reads HasZoneReport and NomZoneReport through lambdas, so each Verifier call
		// sees the current values, not the ones present at construction.
		mRegleNomZone = new RegleNomZone(() => HasZoneReport, () => NomZoneReport, mElementsTableur,true,pReportVM.EnumerateLignes,false);
		// Registering the rule with the parent lets the parent's validity reflect the zone name.
		pVueModeleParent.Regles.Add(mRegleNomZone);


		// Also reads its inputs lazily: HasFeuille is recomputed from the selected position at
		// every check.
		mRegleFeuille = new TcdZoneRule(() => HasFeuille, () => HasTcd);
		pVueModeleParent.Regles.Add(mRegleFeuille);
		}
	#endregion Constructeurs


	#region Properties
	/// <summary>
	/// Like the other plain properties below, the setter stores the value and raises
	/// PropertyChanged on every assignment, even when the value is unchanged, and re-checks no
	/// rule.
	/// </summary>
	public bool IsHorodate
		{
		get
			{
			return mHasHorodate;
			}
		set
			{
			mHasHorodate = value;
			OnPropertyChanged(sPropertyNameHasHorodate);
			}
		}
	public bool IsHorodateMax
		{
		get
			{
			return mIsHorodateMax;
			}
		set
			{
			mIsHorodateMax = value;
			OnPropertyChanged(sPropertyNameHasHorodateMax);
			}
		}
	public bool IsAjoutSupprLigne
		{
		get
			{
			return mHasLigneAddDel;
			}
		set
			{
			mHasLigneAddDel = value;
			OnPropertyChanged(sPropertyNameHasLigneAddDel);
			}
		}
	public bool IsAjoutSupprColonne
		{
		get
			{
			return mHasColonneAddDel;
			}
		set
			{
			mHasColonneAddDel = value;
			OnPropertyChanged(sPropertyNameHasColonneAddDel);
			}
		}
	public bool IsAutoFit
		{
		get
			{
			return mIsAutoFit;
			}
		set
			{
			mIsAutoFit = value;
			OnPropertyChanged(sPropertyNameIsAutoFit);
			}
		}

	/// <summary>
	/// True when there is no owner or the owner is not a cell report. Nothing in this class raises
	/// a notification for it.
	/// </summary>
	public bool IsAutoFitVisible => mVueModeleProprietaire is null || mVueModeleProprietaire.IsCellule == false;

	public bool ReserverEspaceRuptureVide
		{
		get
			{
			return mReserverEspaceRuptureVide;
			}
		set
			{
			mReserverEspaceRuptureVide = value;
			OnPropertyChanged(sPropertyNameReserverEspaceRuptureVide);
			}
		}

	public bool IsAfficherNomInvite
		{
		get
			{
			return mIsAfficherNomInvite;
			}
		set
			{
			mIsAfficherNomInvite = value;
			OnPropertyChanged(sPropertyNameIsAfficherNomInvite);
			}
		}

	/// <summary>
	/// Read straight from the owner on each access; this class raises no change notification for
	/// it.
	/// </summary>
	public bool IsWaterfall => mVueModeleProprietaire.IsWaterfall;

	public bool IsMaitre
		{
		get
			{
			return mIsMaitre;
			}
		set
			{
			mIsMaitre = value;
			OnPropertyChanged(sPropertyNameIsMaitre);
			}
		}

	/// <summary>
	/// False when the bound object is a multi-report, regardless of IsDetail.
	/// </summary>
	public bool CanDetail => mVueModeleProprietaire.ObjetBinded.IsMultiReport == false;

	public bool IsDetail
		{
		get
			{
			return mIsDetail;
			}
		set
			{
			mIsDetail = value;
			OnPropertyChanged(sPropertyNameIsDetail);
			}
		}
	/// <summary>
	/// The private setter is used by ElementChanged, which replaces the whole collection so bound
	/// views receive a notification.
	/// </summary>
	public MyObservableValeurTexteCollection FeuillesDetails
		{
		get
			{
			return mFeuillesDetails;
			}
		private set
			{
			mFeuillesDetails = value;
			OnPropertyChanged(sPropertyNameFeuillesDetail);
			}
		}




	public bool IsForcerCalcul
		{
		get
			{
			return mIsForcerCalcul;
			}
		set
			{
			mIsForcerCalcul = value;
			OnPropertyChanged(sPropertyNameIsForcerCalcul);
			}
		}


	public int DistanceLargeurRupture
		{
		get
			{
			return mDistanceLargeurRupture;
			}
		set
			{
			mDistanceLargeurRupture = value;
			OnPropertyChanged(sPropertyNameDistanceLargeurRupture);
			}
		}


	public int DistanceHauteurRupture
		{
		get
			{
			return mDistanceHauteurRupture;
			}
		set
			{
			mDistanceHauteurRupture = value;
			OnPropertyChanged(sPropertyNameDistanceHauteurRupture);
			}
		}

	public int HauteurSegment
		{
		get
			{
			return mHauteurSegment;
			}
		set
			{
			mHauteurSegment = value;
			OnPropertyChanged(sPropertyNameHauteurSegment);
			}
		}

	public int LargeurSegment
		{
		get
			{
			return mLargeurSegment;
			}
		set
			{
			mLargeurSegment = value;
			OnPropertyChanged(sPropertyNameLargeurSegment);
			}
		}

	/// <summary>
	/// Read-only. The chosen position is held by SelecteurPositionSegment, not by this property.
	/// </summary>
	public MyObservableNommableValeurCollection<EnumPositionSegment> ListePositionsSegment
		{
		get
			{
			return mListePositionsSegment;
			}
		}
	public SelecteurUnique<NommableValeurVM<EnumPositionSegment>> SelecteurPositionSegment
		{
		get
			{
			return mSelecteurPositionSegment;
			}
		}


	/// <summary>
	/// Re-runs both rules and also raises a notification for NomZoneReport, so views bound to the
	/// name refresh their validation state when the zone is switched on or off.
	/// </summary>
	public bool HasZoneReport
		{
		get
			{
			return mHasZoneReport;
			}
		set
			{
			mHasZoneReport=value;
			mRegleNomZone.Verifier();
			mRegleFeuille.Verifier();
			OnPropertyChanged(sPropertyNameHasZoneReport);
			OnPropertyChanged(sPropertyNameNomZoneReport);
			}
		}

	/// <summary>
	/// Only the zone-name rule depends on the name, so only that rule is re-checked.
	/// </summary>
	public string NomZoneReport
		{
		get
			{
			return mNomZoneReport;
			}
		set
			{
			mNomZoneReport=value;
			mRegleNomZone.Verifier();
			OnPropertyChanged(sPropertyNameNomZoneReport);
			}
		}


	/// <summary>
	/// Switching the flag on calls SupprimerTCD on the owner's existing pivot-table view model, if
	/// there is one. Switching it off deletes nothing. In both cases the sheet rule is re-checked.
	/// </summary>
	public bool HasTcd
		{
		get
			{
			return mHasTCD;
			}
		set
			{
			mHasTCD=value;

			if(value)
                {
				mVueModeleProprietaire.TableauCroiseVM?.SupprimerTCD();

                }

			mRegleFeuille.Verifier();
			OnPropertyChanged(sPropertyNameHasTcd);
			}
		}


	public MyObservableNommableValeurCollection<EnumPositionTcd> PositionsTcd
		{
		get
			{
			return mPositionsTcd;
			}
		}

	/// <summary>
	/// HasFeuille depends on this selection, so its notification is raised along with this
	/// property's. Choosing FeuilleSuivante while no sheet is selected picks the first sheet: with
	/// sheets "A" and "B", "A" becomes selected. First throws if the workbook has no sheets.
	/// </summary>
	public NommableValeurVM<EnumPositionTcd> SelectedNommablePositionTcd
		{
		get
			{
			return mSelectedNommablePositionTcd;
			}
		set
			{
			mSelectedNommablePositionTcd=value;
			mRegleFeuille.Verifier();
			OnPropertyChanged(sPropertyNameSelectedNommablePositionTcd);
			OnPropertyChanged(sPropertyNameHasFeuille);
			//lors de la selection de la position dans une feuille on selectionne automatiquement la premiere feuille limite UX
			if(value != null && value.Valeur == EnumPositionTcd.FeuilleSuivante && SelectedFeuillePositionTcd == null)
				SelectedFeuillePositionTcd = FeuillesTcd.First();
			}
		}
	/// <summary>
	/// Computed rather than stored: true only while the selected position is FeuilleSuivante. The
	/// notification for it comes from the SelectedNommablePositionTcd setter.
	/// </summary>
	public bool HasFeuille
		{
		get
			{
			return SelectedNommablePositionTcd.Valeur==EnumPositionTcd.FeuilleSuivante;
			}
		}
	public MyObservableValeurTexteCollection FeuillesTcd
		{
		get
			{
			return mFeuillesTcd;
			}
		private set
			{
			mFeuillesTcd=value;
			OnPropertyChanged(sPropertyNameFeuillesTcd);
			}
		}

	/// <summary>
	/// Plain setter: changing the sheet re-runs no rule. It is also called by ElementChanged and by
	/// the position setter.
	/// </summary>
	public ValeurTexteVM SelectedFeuillePositionTcd
		{
		get
			{
			return mSelectedFeuillePositionTcd;
			}
		set
			{
			mSelectedFeuillePositionTcd=value;
			OnPropertyChanged(sPropertyNameSelectedFeuillePositionTcd);
			}
		}

	public bool IsAgregerDonneesListingTCD
		{
		get
			{
			return mIsAgregerDonneesListingTCD;
			}
		set
			{
			mIsAgregerDonneesListingTCD=value;
			OnPropertyChanged(sPropertyNameIsAgregerDonneesListingTCD);
			}
		}

	/// <summary>
	/// IsLigne and IsColonne are independent: setting one does not clear the other.
	/// </summary>
	public bool IsLigne
		{
		get
			{
			return mIsLigne;
			}
		set
			{
			mIsLigne=value;
			OnPropertyChanged(sPropertyNameIsLigne);
			}
		}

	public bool IsColonne
		{
		get
			{
			return mIsColonne;
			}
		set
			{
			mIsColonne=value;
			OnPropertyChanged(sPropertyNameIsColonne);
			}
		}

	#endregion Properties

	#region Events
	/// <summary>
	/// Reacts only to sheet changes. Both sheet lists are rebuilt from a single snapshot of
	/// mElementsTableur.Feuilles.
	/// </summary>
	private void ElementChanged(object sender, ElementsTableurEventArgs e)
		{
		if(e.IsFeuillesChanged)
			{
			var lFeuilles = mElementsTableur.Feuilles.ToList();

			//On gère la liste des feuilles de détails en réinstanciant la collection
			var lSelection = feuillesSelecteur.SelectedItems.Select(pTmp => pTmp.Nom).ToList();
			// The names of the checked sheets were captured just above. Clearing the shared
			// selector before rebuilding keeps items from the old collection from staying selected
			// in it.
			feuillesSelecteur.Deselectionner(true);
			// Rebuilding through the property notifies bindings. Only sheets whose name still
			// exists are checked again: with "A" and "B" checked and "B" removed, only "A" is
			// rechecked.
			FeuillesDetails = new(lFeuilles, feuillesSelecteur);
			//On coche les feuilles précédement selectionnées
			foreach(var lFeuille in FeuillesDetails.Where(pTmp => lSelection.Contains(pTmp.Nom)))
				lFeuille.IsSelected = true;

			//On gere la liste des feuilles de TCD
			var lFeuilleSelectionneeTcd = mSelectedFeuillePositionTcd;
			// The pivot-table sheet list is rebuilt without a selector; the previous choice is
			// restored by name below.
			FeuillesTcd = new(lFeuilles, null);
			// Runs only when a sheet was selected before. If that sheet has disappeared,
			// FirstOrDefault gives null and the selection is cleared.
			if(lFeuilleSelectionneeTcd != null)
				SelectedFeuillePositionTcd = FeuillesTcd.FirstOrDefault(pFeuilleTcd => pFeuilleTcd.Nom == lFeuilleSelectionneeTcd.Nom);
			}
		}
	#endregion Events

	#region methods

	/// <summary>
	/// Detaches the name rule's subscription and this class's handler from the shared
	/// ElementsTableur.
	/// </summary>
	internal void Unsubscribe()
        {
		mRegleNomZone.DetachElementsChanged();
		mElementsTableur.ElementsChanged -= ElementChanged;
        }

	/// <summary>
	/// Returns a new ReportPropertiesUndo built from this instance and the owning report each time
	/// it is called.
	/// </summary>
	public UndoRedoBase CreerUndoRedoPourModification()
		{
		return new ReportPropertiesUndo(this, mVueModeleProprietaire);
		}


	#endregion methods



	}
