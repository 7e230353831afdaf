using VelmeRex.BI.Classe.Theme;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyBuilder.Engine.MyEnum;
using VelmeRex.BI.Interface;
using VelmeRex.BI.MyEnum;
using MyException.FW.Classe;
using MyCore.FW.Classe;

namespace VelmeRex.BI.Classe;

[ClasseAutomatized(Cle = "CenterGraphicProp", HasPreCharger = true, HasPostCharger = true)]
public sealed partial class ProprieteGraphiqueCenter : IPositionLegende, MyPersistance.FW.Persistance.Interface.IEnregistrable, ICopyable
{
	/// <summary>
	/// Runs InitProp so the objects behind the private setters are never null, because Copy and
	/// Charger write into those objects and do not replace them.
	/// </summary>
	internal ProprieteGraphiqueCenter()
	{
		InitProp();
	}

	/// <summary>
	/// Six series colours at palette indexes 2 to 7, all with shade 100. Indexes 0 and 1 do not
	/// appear in this list, though the waterfall list below uses indexes 0 to 2.
	/// </summary>
	public static readonly List<CouleurCenter> DefautCouleursSeries = new()
	{
		new CouleurCenter() { IndexCouleur = 2, Nuance = 100 },
		new CouleurCenter() { IndexCouleur = 3, Nuance = 100 },
		new CouleurCenter() { IndexCouleur = 4, Nuance = 100 },
		new CouleurCenter() { IndexCouleur = 5, Nuance = 100 },
		new CouleurCenter() { IndexCouleur = 6, Nuance = 100 },
		new CouleurCenter() { IndexCouleur = 7, Nuance = 100 },
	};

	public static readonly List<CouleurCenter> DefaultCouleursWaterfall = new()
	{
		new CouleurCenter() { IndexCouleur = 0, Nuance = 100 },
		new CouleurCenter() { IndexCouleur = 1, Nuance = 100 },
		new CouleurCenter() { IndexCouleur = 2, Nuance = 100 },
	};

	[ProprieteAutomatized(Cle = "GraphicType", ValeurParDefaut = EnumTypeGraphiqueCenter.Courbe)]
	public EnumTypeGraphiqueCenter TypeGraphique { get; set; }

	[ProprieteAutomatized(Cle = "IsCombined", ValeurParDefaut = false)]
	public bool IsGraphiqueCombined { get; set; }

	[ProprieteAutomatized(Cle = "IsCombinedLineSecondaryAxis", ValeurParDefaut = false)]
	public bool IsGraphiqueCombinedCourbeAxeSecondaire { get; set; }

	[ProprieteAutomatized(Cle = "IsDisplayTargetValue", ValeurParDefaut = false)]
	public bool IsAfficherCible { get; set; }

	[ProprieteAutomatized(Cle = "TargetValue", ValeurParDefaut = 0.0, IsToujoursEnregistrer = true, ConditionEnregistrer = nameof(IsAfficherCible))]
	public double ValeurCible { get; set; }

	[ProprieteAutomatized(Cle = "TargetValueColor", ValeurParDefaut = "$new CouleurNuancier(EnumTypeCouleur.Palette, 0)$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, IsToujoursEnregistrer = true, ConditionEnregistrer = nameof(IsAfficherCible))]
	public CouleurNuancier ValeurCibleCouleur { get; private set; }

	[ProprieteAutomatized(Cle = "IsLabelFixed", ValeurParDefaut = false)]
	public bool IsEtiquetteFixe { get; set; }

	[ProprieteAutomatized(Cle = "IsDisplayPercentLabel", ValeurParDefaut = false)]
	public bool IsEtiquetteAfficherPourcentage { get; set; }

	[ProprieteAutomatized(Cle = "IsDisplayLabelValueToolTip", ValeurParDefaut = true)]
	public bool IsInfoBulleAfficherLibelleValeur { get; set; }

	[ProprieteAutomatized(Cle = "IsDisplayValueToolTip", ValeurParDefaut = true)]
	public bool IsInfoBulleAfficherValeur { get; set; }

	[ProprieteAutomatized(Cle = "IsDisplayPercentToolTip", ValeurParDefaut = false)]
	public bool IsInfoBulleAfficherPourcentage { get; set; }

	[ProprieteAutomatized(Cle = "LegendLocation", ValeurParDefaut = EnumPositionLegendeGraphique.Bottom)]
	public EnumPositionLegendeGraphique PositionLegende { get; set; }

	[ProprieteAutomatized(Cle = "IsDisplayYAxisLabel", ValeurParDefaut = false)]
	public bool IsAfficherLibelleOrdonnees { get; set; }

	[ProprieteAutomatized(Cle = "IsDisplayPoints", ValeurParDefaut = false)]
	public bool IsAfficherPoints { get; set; }

	[ProprieteAutomatized(Cle = "ChartArgumentAxisLabelsDisplay", ValeurParDefaut = EnumAffichageLabelsAxeGraphique.Auto)]
	public EnumAffichageLabelsAxeGraphique AffichageLabelsAxeGraphique { get; set; }

	[ProprieteAutomatized(Cle = "ChartArgumentAxisLabelsOrientation", ValeurParDefaut = EnumOrientationLabelsAxeGraphique.Horizontale)]
	public EnumOrientationLabelsAxeGraphique OrientationLabelsAxeGraphique { get; set; }

	[ProprieteAutomatized(Cle = "ChartArgumentAxisLongLabels", ValeurParDefaut = EnumTexteLongLabelsAxeGraphique.Tronquer)]
	public EnumTexteLongLabelsAxeGraphique TexteLongLabelsAxeGraphique { get; set; }

	[ProprieteAutomatized(Cle = "ThemeChart", TypeDeCopie = EnumCasDeCopie.TypeDObjet, ValeurParDefaut = "$new ThemeGraphique()$")]
	public ThemeGraphique ThemeGraphique { get; private set; }

	[ProprieteAutomatized(Cle = "ThemeWaterfall", TypeDeCopie = EnumCasDeCopie.TypeDObjet, ValeurParDefaut = "$new ThemeWaterfall()$")]
	public ThemeWaterfall ThemeWaterfall { get; private set; }

	[ProprieteAutomatized(Cle = "MainAxisRange", TypeDeCopie = EnumCasDeCopie.TypeDObjet, ValeurParDefaut = "$new EchelleAxeGraphique()$", IsToujoursEnregistrer = true)]
	public EchelleAxeGraphique EchelleAxePrincipal { get; private set; }

	[ProprieteAutomatized(Cle = "SecondaryAxisRange", TypeDeCopie = EnumCasDeCopie.TypeDObjet, ValeurParDefaut = "$new EchelleAxeGraphique()$", IsToujoursEnregistrer = true)]
	public EchelleAxeGraphique EchelleAxeSecondaire { get; private set; }

	public ICopyable CreerInstance()
	{
		return new ProprieteGraphiqueCenter();
	}

	public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
	{
		// Resets every property to its default first, so any key missing from the group keeps its
		// default rather than a value from an earlier load.
		InitProp();

		RetourAvecListErreur res = new();

		// The other properties are loaded first. On failure the method returns at once, and none
		// of the chart properties below are read.
#if AUTRE_VERSION_GRAPHIQUE // ChargerProprieteAutres and ChargerPropriete, the hooks around this loading, are pieces not in the snapshot
		RetourAvecErreur r = ChargerProprieteAutres(groupe, args, isChargerDepuisGray);

		if (!r.IsOperationReussie)
		{
			res.Add(r);
			return res;
		}
#endif

		// GetProprieteAndRemove takes each key out of the group, so ChargerPropriete at the end
		// does not read these keys a second time. Each fallback value here must match the default
		// used in InitProp and in Enregistrer.
		TypeGraphique = groupe.GetProprieteAndRemove(Mybi.Const.PropEnregCenterPopup_TypeGraphique, null, EnumTypeGraphiqueCenter.Courbe, null);

		IsGraphiqueCombined = groupe.GetProprieteAndRemove(Mybi.Const.PropEnregCenterPopup_IsCombine, null, false, null);

		IsGraphiqueCombinedCourbeAxeSecondaire = groupe.GetProprieteAndRemove(Mybi.Const.PropEnregCenterPopup_IsCombineCourbeAxeSecondaire, null, false, null);

		IsAfficherCible = groupe.GetProprieteAndRemove(Mybi.Const.PropEnregCenterPopup_IsAfficherCible, null, false, null);

		ValeurCible = groupe.GetProprieteAndRemove(Mybi.Const.PropEnregCenterPopup_ValeurCible, null, 0.0, null);

		// The colour object is filled in place. It must already exist, which holds because
		// InitProp ran above.
		groupe.ChargerIEnregistrable(isChargerDepuisGray, args, ValeurCibleCouleur, Mybi.Const.PropEnregCenterPopup_ValeurCibleCouleur);

		IsEtiquetteFixe = groupe.GetProprieteAndRemove(Mybi.Const.PropEnregCenterPopup_IsEtiquetteFixe, null, false, null);

		IsEtiquetteAfficherPourcentage = groupe.GetProprieteAndRemove(Mybi.Const.PropEnregCenterPopup_IsEtiquetteAfficherPourcentage, null, false, null);

		IsInfoBulleAfficherLibelleValeur = groupe.GetProprieteAndRemove(Mybi.Const.PropEnregCenterPopup_IsInfoBulleAfficherLibelleValeur, null, true, null);

		IsInfoBulleAfficherValeur = groupe.GetProprieteAndRemove(Mybi.Const.PropEnregCenterPopup_IsInfoBulleAfficherValeur, null, true, null);

		IsInfoBulleAfficherPourcentage = groupe.GetProprieteAndRemove(Mybi.Const.PropEnregCenterPopup_IsInfoBulleAfficherPourcentage, null, false, null);

		PositionLegende = groupe.GetProprieteAndRemove(Mybi.Const.PropEnregCenterPopup_PositionLegende, null, EnumPositionLegendeGraphique.Bottom, null);

		IsAfficherLibelleOrdonnees = groupe.GetProprieteAndRemove(Mybi.Const.PropEnregCenterPopup_IsAfficherLibelleOrdonnees, null, false, null);

		IsAfficherPoints = groupe.GetProprieteAndRemove(Mybi.Const.PropEnregCenterPopup_IsAfficherPoints, null, false, null);

		AffichageLabelsAxeGraphique = groupe.GetProprieteAndRemove(Mybi.Const.PropEnregCenterPopup_AffichageLabelsAxeGraphique, null, EnumAffichageLabelsAxeGraphique.Auto, null);

		OrientationLabelsAxeGraphique = groupe.GetProprieteAndRemove(Mybi.Const.PropEnregCenterPopup_OrientationLabelsAxeGraphique, null, EnumOrientationLabelsAxeGraphique.Horizontale, null);

		TexteLongLabelsAxeGraphique = groupe.GetProprieteAndRemove(Mybi.Const.PropEnregCenterPopup_TexteLongLabelsAxeGraphique, null, EnumTexteLongLabelsAxeGraphique.Tronquer, null);

		// Themes and axis ranges are loaded into the instances InitProp has just created, again
		// filled in place.
		groupe.ChargerIEnregistrable(isChargerDepuisGray, args, ThemeGraphique, Mybi.Const.PropEnregCenterPopup_ThemeGraphique);

		groupe.ChargerIEnregistrable(isChargerDepuisGray, args, ThemeWaterfall, Mybi.Const.PropEnregCenterPopup_ThemeWaterfall);

		groupe.ChargerIEnregistrable(isChargerDepuisGray, args, EchelleAxePrincipal, Mybi.Const.PropEnregCenterPopup_EchelleAxePrincipal);

		groupe.ChargerIEnregistrable(isChargerDepuisGray, args, EchelleAxeSecondaire, Mybi.Const.PropEnregCenterPopup_EchelleAxeSecondaire);

		// Loads the properties the generated code handles, from whatever keys are still left in
		// the group. Its errors are added to the result, but they do not undo the values already
		// set.
#if AUTRE_VERSION_GRAPHIQUE
		RetourAvecListErreur retGray = ChargerPropriete(groupe, args, isChargerDepuisGray);
		if (!retGray.IsOperationReussie)
		{
			res.AddRange(retGray);
		}
#endif

		return res;
	}

	public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
	{
		// The third argument is the default. It is the same one used in Charger and InitProp, so a
		// change to it must be made in all three places.
		groupe.AjouterValeur(TypeGraphique, Mybi.Const.PropEnregCenterPopup_TypeGraphique, EnumTypeGraphiqueCenter.Courbe);
		groupe.AjouterValeur(IsGraphiqueCombined, Mybi.Const.PropEnregCenterPopup_IsCombine, false);
		groupe.AjouterValeur(IsGraphiqueCombinedCourbeAxeSecondaire, Mybi.Const.PropEnregCenterPopup_IsCombineCourbeAxeSecondaire, false);
		groupe.AjouterValeur(IsAfficherCible, Mybi.Const.PropEnregCenterPopup_IsAfficherCible, false);
		// The target value and its colour are written only while the target is shown. When it is
		// off, the next load gives 0.0 and palette colour 0.
		if (IsAfficherCible)
		{
			groupe.AjouterValeur(ValeurCible, Mybi.Const.PropEnregCenterPopup_ValeurCible);
		}
		if (IsAfficherCible)
		{
			// The true argument pairs with IsToujoursEnregistrer on the attribute, and the same
			// holds for the axis ranges below. Themes pass false.
			groupe.AjouterIEnregistrable(args, ValeurCibleCouleur, true, Mybi.Const.PropEnregCenterPopup_ValeurCibleCouleur);
		}
		groupe.AjouterValeur(IsEtiquetteFixe, Mybi.Const.PropEnregCenterPopup_IsEtiquetteFixe, false);
		groupe.AjouterValeur(IsEtiquetteAfficherPourcentage, Mybi.Const.PropEnregCenterPopup_IsEtiquetteAfficherPourcentage, false);
		groupe.AjouterValeur(IsInfoBulleAfficherLibelleValeur, Mybi.Const.PropEnregCenterPopup_IsInfoBulleAfficherLibelleValeur, true);
		groupe.AjouterValeur(IsInfoBulleAfficherValeur, Mybi.Const.PropEnregCenterPopup_IsInfoBulleAfficherValeur, true);
		groupe.AjouterValeur(IsInfoBulleAfficherPourcentage, Mybi.Const.PropEnregCenterPopup_IsInfoBulleAfficherPourcentage, false);
		groupe.AjouterValeur(PositionLegende, Mybi.Const.PropEnregCenterPopup_PositionLegende, EnumPositionLegendeGraphique.Bottom);
		groupe.AjouterValeur(IsAfficherLibelleOrdonnees, Mybi.Const.PropEnregCenterPopup_IsAfficherLibelleOrdonnees, false);
		groupe.AjouterValeur(IsAfficherPoints, Mybi.Const.PropEnregCenterPopup_IsAfficherPoints, false);
		groupe.AjouterValeur(AffichageLabelsAxeGraphique, Mybi.Const.PropEnregCenterPopup_AffichageLabelsAxeGraphique, EnumAffichageLabelsAxeGraphique.Auto);
		groupe.AjouterValeur(OrientationLabelsAxeGraphique, Mybi.Const.PropEnregCenterPopup_OrientationLabelsAxeGraphique, EnumOrientationLabelsAxeGraphique.Horizontale);
		groupe.AjouterValeur(TexteLongLabelsAxeGraphique, Mybi.Const.PropEnregCenterPopup_TexteLongLabelsAxeGraphique, EnumTexteLongLabelsAxeGraphique.Tronquer);
		groupe.AjouterIEnregistrable(args, ThemeGraphique, false, Mybi.Const.PropEnregCenterPopup_ThemeGraphique);
		groupe.AjouterIEnregistrable(args, ThemeWaterfall, false, Mybi.Const.PropEnregCenterPopup_ThemeWaterfall);
		groupe.AjouterIEnregistrable(args, EchelleAxePrincipal, true, Mybi.Const.PropEnregCenterPopup_EchelleAxePrincipal);
		groupe.AjouterIEnregistrable(args, EchelleAxeSecondaire, true, Mybi.Const.PropEnregCenterPopup_EchelleAxeSecondaire);
	}

	public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
	{
		// Only a ProprieteGraphiqueCenter can be copied from. Any other type throws
		// InterneException, and nothing has been changed by then.
		if (elementACopier is not ProprieteGraphiqueCenter elementSource)
		{
			throw new InterneException(string.Format(Mybi.Const.CopieCaPropertyDifferent, elementACopier.GetType(), GetType()));
		}

		TypeGraphique = elementSource.TypeGraphique;
		IsGraphiqueCombined = elementSource.IsGraphiqueCombined;
		IsGraphiqueCombinedCourbeAxeSecondaire = elementSource.IsGraphiqueCombinedCourbeAxeSecondaire;
		IsAfficherCible = elementSource.IsAfficherCible;
		ValeurCible = elementSource.ValeurCible;
		// The nested objects are copied into this instance's own objects, not shared by reference,
		// so later changes to the source do not show up here.
		ValeurCibleCouleur.Copy(elementSource.ValeurCibleCouleur, copyArgs);
		IsEtiquetteFixe = elementSource.IsEtiquetteFixe;
		IsEtiquetteAfficherPourcentage = elementSource.IsEtiquetteAfficherPourcentage;
		IsInfoBulleAfficherLibelleValeur = elementSource.IsInfoBulleAfficherLibelleValeur;
		IsInfoBulleAfficherValeur = elementSource.IsInfoBulleAfficherValeur;
		IsInfoBulleAfficherPourcentage = elementSource.IsInfoBulleAfficherPourcentage;
		PositionLegende = elementSource.PositionLegende;
		IsAfficherLibelleOrdonnees = elementSource.IsAfficherLibelleOrdonnees;
		IsAfficherPoints = elementSource.IsAfficherPoints;
		AffichageLabelsAxeGraphique = elementSource.AffichageLabelsAxeGraphique;
		OrientationLabelsAxeGraphique = elementSource.OrientationLabelsAxeGraphique;
		TexteLongLabelsAxeGraphique = elementSource.TexteLongLabelsAxeGraphique;
		ThemeGraphique.Copy(elementSource.ThemeGraphique, copyArgs);
		ThemeWaterfall.Copy(elementSource.ThemeWaterfall, copyArgs);
		EchelleAxePrincipal.Copy(elementSource.EchelleAxePrincipal, copyArgs);
		EchelleAxeSecondaire.Copy(elementSource.EchelleAxeSecondaire, copyArgs);
	}

	/// <summary>
	/// These defaults must match the ValeurParDefaut attributes and the fallbacks used in Charger
	/// and Enregistrer.
	/// </summary>
	private void InitProp()
	{
		TypeGraphique = EnumTypeGraphiqueCenter.Courbe;
		IsGraphiqueCombined = false;
		IsGraphiqueCombinedCourbeAxeSecondaire = false;
		IsAfficherCible = false;
		ValeurCible = 0.0;
		// The colour starts as palette index 0 with shade 100, the same as the
		// DefautCouleursSeries entries, which also use shade 100.
		ValeurCibleCouleur = new CouleurNuancier(VelmeRex.BI.MyEnum.Theme.EnumTypeCouleur.Palette, 0, 100);
		IsEtiquetteFixe = false;
		IsEtiquetteAfficherPourcentage = false;
		IsInfoBulleAfficherLibelleValeur = true;
		IsInfoBulleAfficherValeur = true;
		IsInfoBulleAfficherPourcentage = false;
		PositionLegende = EnumPositionLegendeGraphique.Bottom;
		IsAfficherLibelleOrdonnees = false;
		IsAfficherPoints = false;
		AffichageLabelsAxeGraphique = EnumAffichageLabelsAxeGraphique.Auto;
		OrientationLabelsAxeGraphique = EnumOrientationLabelsAxeGraphique.Horizontale;
		TexteLongLabelsAxeGraphique = EnumTexteLongLabelsAxeGraphique.Tronquer;
		ThemeGraphique = new();
		ThemeWaterfall = new();
		EchelleAxePrincipal = new();
		EchelleAxeSecondaire = new();
	}

	public string Cle => Mybi.Const.CleCenterGraphicProp;
}
