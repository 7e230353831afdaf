using MyBuilder.BI.BI.Interface;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.MyEnum;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
// ReSharper disable ConvertSwitchStatementToSwitchExpression

namespace MyBuilder.BI.BI.Classe;

/// <summary>
/// Propriété d'une jauge.
/// </summary>
[ClasseAutomatized(
    Cle = "GaugeProperty",
    HasPostInitialiser = true,
    HasPostCharger = true
)]
public sealed class ProprieteJauge : IProprieteGraphe, IEnregistrable
{
    /// <summary>
    /// Hauteur d'un compteur.
    /// </summary>
    public const int HAUTEUR_COMPTEUR = 200;

    /// <summary>
    /// Largeur d'un compteur.
    /// </summary>
    public const int LARGEUR_COMPTEUR = 250;

    /// <summary>
    /// Hauteur d'un thermomètre horizontal.
    /// </summary>
    public const int HAUTEUR_THERMO_HORIZ = 100;

    /// <summary>
    /// Largeur d'un thermomètre horizontal.
    /// </summary>
    public const int LARGEUR_THERMO_HORIZ = 400;

    /// <summary>
    /// Hauteur d'un thermomètre vertical.
    /// </summary>
    public const int HAUTEUR_THERMO_VERT = 300;

    /// <summary>
    /// Largeur d'un thermomètre vertical.
    /// </summary>
    public const int LARGEUR_THERMO_VERT = 150;

    /// <summary>
    /// Internal constructor, so instances come from this assembly or from CreerInstance; the Init
    /// call means a new instance already holds the four default slices rather than an empty list.
    /// </summary>
    internal ProprieteJauge()
    {
        this.Init();
    }

    /// <summary>
    /// Les tranches de la jauge.
    /// </summary>
    [ProprieteAutomatized(Cle = "Slices", ValeurParDefaut = "$d => new Tranche(0)$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
    public List<Tranche> Tranches { get; private set; } = null!;

    /// <summary>
    /// Indique si la jauge doit s'exécuter avec le graphe.
    /// </summary>
    [ProprieteAutomatized(ConditionEnregistrer = "false", Cle = "IsExecuteWithGauge", CleGray = "IsExecuterAvecGraphe", ValeurParDefaut = false)]
    public bool IsExecuterAvecGraphe { get; set; }

    /// <summary>
    /// Indique si le graphique est autonome.
    /// </summary>
    [ProprieteAutomatized(Cle = "IsAutonomous", ValeurParDefaut = false)]
    public bool IsGraphiqueAutonome { get; set; }

    /// <summary>
    /// En mode graphique ?
    /// </summary>
    public bool IsModeGraphique => false;

    /// <summary>
    /// Hauteur du graphique en pixels.
    /// </summary>
    [ProprieteAutomatized(Cle = "GaugeHeight", CleGray = "HauteurGraphe", ValeurParDefaut = HAUTEUR_COMPTEUR)]
    public int HauteurGraphe { get; set; }

    /// <summary>
    /// Indique si le graphique doit conserver ses proportions lors du dimensionnement manuel.
    /// </summary>
    [ProprieteAutomatized(Cle = "GaugehKeepProportion", ValeurParDefaut = true)]
    public bool IsConserverProportion { get; set; }

    /// <inheritdoc />
    [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = 1d)]
    public double Proportion { get; set; }

    /// <summary>
    /// Largeur du graphe en pixels.
    /// </summary>
    [ProprieteAutomatized(Cle = "GaugeWidth", CleGray = "LargeurGraphe", ValeurParDefaut = LARGEUR_COMPTEUR)]
    public int LargeurGraphe { get; set; }

    /// <summary>
    /// Type de la jauge.
    /// </summary>
    [ProprieteAutomatized(Cle = "GaugeType", ValeurParDefaut = EnumTypeJauge.Compteur)]
    public EnumTypeJauge TypeJauge { get; set; }

    /// <summary>
    /// Position du graphique.
    /// </summary>
    [ProprieteAutomatized(Cle = "GaugePosition", ValeurParDefaut = EnumPositionGraphique.Droite)]
    public EnumPositionGraphique PositionGraphe { get; set; }

    /// <summary>
    /// Position du titre du graphique.
    /// </summary>
    [ProprieteAutomatized(Cle = "GaugeTitlePosition", ValeurParDefaut = EnumPositionTitreGraphique.Haut)]
    public EnumPositionTitreGraphique PositionTitreGraphe { get; set; }

    /// <summary>
    /// Titre du graphique.
    /// </summary>
    [ProprieteAutomatized(
        Cle = "GaugeTitle",
        CleGray = "TitreGraphe",
        NomFonctionConvertionGrayPink = "ConvertTitreJaugeGray",
        ValeurParDefaut = ""
    )]
    public string TitreGraphe { get; set; } = null!;

    /// <summary>
    /// Indique si la taille du graphique doit être ajustée.
    /// </summary>
    [ProprieteAutomatized(Cle = "GaugeIsAjustSize", ValeurParDefaut = false)]
    public bool IsAjusterTaille { get; set; }

    /// <summary>
    /// Indique la manière dont les valeurs sont affichées.
    /// </summary>
    [ProprieteAutomatized(Cle = "GaugeShowValue", ValeurParDefaut = EnumAffichageJauge.ValeursTranches)]
    public EnumAffichageJauge AffichageValeur { get; set; }

    /// <summary>
    /// Couleur 1.
    /// </summary>
    [ProprieteAutomatized(Cle = "BackColor1", ValeurParDefaut = null)]
    public Color? BackColor1 { get; set; }

    /// <summary>
    /// Couleur 2.
    /// </summary>
    [ProprieteAutomatized(Cle = "BackColor2", ValeurParDefaut = null)]
    public Color? BackColor2 { get; set; }

    /// <summary>
    /// Couleur de la bordure.
    /// </summary>
    [ProprieteAutomatized(Cle = "BorderColor", ValeurParDefaut = null)]
    public Color? BorderColor { get; set; }

    /// <summary>
    /// Couleur du total.
    /// </summary>
    [ProprieteAutomatized(Cle = "TotalColor", ValeurParDefaut = null)]
    public Color? TotalColor { get; set; }

    /// <summary>
    /// Couleur des valeurs positives.
    /// </summary>
    [ProprieteAutomatized(Cle = "PositiveColor", ValeurParDefaut = null)]
    public Color? PositiveColor { get; set; }

    /// <summary>
    /// Couleur des valeurs négatives.
    /// </summary>
    [ProprieteAutomatized(Cle = "NegativeColor", ValeurParDefaut = null)]
    public Color? NegativeColor { get; set; }

    /// <summary>
    /// Épaisseur de la bordure.
    /// </summary>
    [ProprieteAutomatized(Cle = "Border", ValeurParDefaut = EnumEpaisseurBordure.Fine)]
    public EnumEpaisseurBordure Border { get; set; }

    /// <summary>
    /// Coin arrondi ?
    /// </summary>
    [ProprieteAutomatized(Cle = "RoundedCorners", ValeurParDefaut = false)]
    public bool IsCoinsArrondi { get; set; }

    #region Private

    /// <summary>
    /// Traite le titre du graphique.
    /// </summary>
    /// <param name="titreGraphe">Titre.</param>
    /// <returns>Titre après traitement.</returns>
    private string TraiterTitreGraphe(string titreGraphe)
    {
        // A non-empty title loaded from storage moves the title to the left and overrides any
        // GaugeTitlePosition read earlier. The title is read after the position in Charger, so
        // swapping those two reads would change the result.
        if (!string.IsNullOrEmpty(titreGraphe))
            PositionTitreGraphe = EnumPositionTitreGraphique.Gauche;
        return titreGraphe;
    }

    /// <summary>
    /// Provides a default set of gauge slices used when no custom slices are configured.
    /// </summary>
    /// <returns>
    /// A list of four <see cref="Tranche"/> instances starting at 0, 33, 66 and 100
    /// with predefined colors.
    /// </returns>
    private static List<Tranche> CreerTranchesParDefaut() =>
    [
        new (0, Color.FromArgb(0xFF, 0xd9, 0x53, 0x4f)),
        new (33, Color.FromArgb(0xFF, 0xff, 0xA2, 0x00)),
        new (66, Color.FromArgb(0xFF, 0x5C, 0xb8, 0x5C)),
        new (100, Color.FromArgb(0xFF, 0xff, 0xff, 0xff))
    ];

    /// <summary>
    /// Initialise les tranches.
    /// </summary>
    private void InitTranches() => Tranches = CreerTranchesParDefaut();

    /// <summary>
    /// Post chargement.
    /// </summary>
    /// <returns>Résultat du post-chargement.</returns>
    private RetourAvecListErreur PostCharger()
    {
        // A stored group with no slices would leave an empty list after loading, so the defaults
        // are restored here. A gauge never leaves loading with zero slices.
        if (!Tranches.Any())
            Tranches = CreerTranchesParDefaut();

        // The ratio is computed from the loaded sizes, because Proportion itself is not persisted.
        // For example, 250 wide by 200 high gives 1.25. A stored height of zero gives infinity or
        // NaN here, since the division is done in floating point and does not throw. When
        // IsConserverProportion is false, Proportion keeps the value 1 set by Init.
        if (IsConserverProportion)
            Proportion = LargeurGraphe / (float)HauteurGraphe;

        return new();
    }

    #endregion

    #region Implementation d'interface

    /// <inheritdoc />
    public ICopyable CreerInstance() => new ProprieteJauge();

    /// <summary>
    /// Charge l'élément.
    /// </summary>
    /// <param name="groupe">Le groupe d'objets.</param>
    /// <param name="args">Les arguments de l'enregistrement.</param>
    /// <param name="isChargerDepuisGray">Charge les données depuis Gray.</param>
    /// <returns>Informations à l'issue du chargement.</returns>
    public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        // The reset comes first so that every property, including Proportion and
        // IsExecuterAvecGraphe, starts from its default before the stored values are read.
        Init();
        var retourAll = new RetourAvecListErreur();
        // Slices are read into the list that Init just filled with the four defaults. Whether the
        // read items are added to those defaults or replace them depends on GetListAndRemove.
        retourAll.AddRange(groupe.GetListAndRemove(Tranches, isChargerDepuisGray, args, "Slice", default, d => new Tranche(0)));
        // IsExecuteWithGauge is read, but Enregistrer never writes it, so it only comes back from
        // older saved data.
        IsExecuterAvecGraphe = groupe.GetProprieteAndRemove("IsExecuteWithGauge", "IsExecuterAvecGraphe", false);
        IsGraphiqueAutonome = groupe.GetProprieteAndRemove("IsAutonomous", default, false);
        HauteurGraphe = groupe.GetProprieteAndRemove("GaugeHeight", "HauteurGraphe", HAUTEUR_COMPTEUR);
        IsConserverProportion = groupe.GetProprieteAndRemove("GaugehKeepProportion", default, true);
        LargeurGraphe = groupe.GetProprieteAndRemove("GaugeWidth", "LargeurGraphe", LARGEUR_COMPTEUR);
        // The fallback here is the enum's default value, not the Compteur, Droite and Haut values
        // that Enregistrer uses as its defaults. If those defaults are omitted on save, reloading
        // gives whatever those enums define as zero.
        TypeJauge = groupe.GetProprieteAndRemove<EnumTypeJauge>("GaugeType", default, default);
        PositionGraphe = groupe.GetProprieteAndRemove<EnumPositionGraphique>("GaugePosition", default, default);
        PositionTitreGraphe = groupe.GetProprieteAndRemove<EnumPositionTitreGraphique>("GaugeTitlePosition", default, default);
        // The fourth argument is the conversion hook TraiterTitreGraphe, which has a side effect
        // on PositionTitreGraphe.
        TitreGraphe = groupe.GetProprieteAndRemove("GaugeTitle", "TitreGraphe", string.Empty, TraiterTitreGraphe);
        IsAjusterTaille = groupe.GetProprieteAndRemove("GaugeIsAjustSize", default, false);
        AffichageValeur = groupe.GetProprieteAndRemove("GaugeShowValue", default, EnumAffichageJauge.ValeursTranches);
        // Colours are nullable, and a missing key leaves the colour unset.
        BackColor1 = groupe.GetProprieteAsNullableAndRemove<Color>("BackColor1", default, default);
        BackColor2 = groupe.GetProprieteAsNullableAndRemove<Color>("BackColor2", default, default);
        BorderColor = groupe.GetProprieteAsNullableAndRemove<Color>("BorderColor", default, default);
        TotalColor = groupe.GetProprieteAsNullableAndRemove<Color>("TotalColor", default, default);
        PositiveColor = groupe.GetProprieteAsNullableAndRemove<Color>("PositiveColor", default, default);
        NegativeColor = groupe.GetProprieteAsNullableAndRemove<Color>("NegativeColor", default, default);
        Border = groupe.GetProprieteAndRemove("Border", default, EnumEpaisseurBordure.Fine);
        IsCoinsArrondi = groupe.GetProprieteAndRemove<bool>("RoundedCorners", default, default);

        // PostCharger must run after both sizes and IsConserverProportion are read, because it
        // uses all three.
        var retour = PostCharger();
        // Errors from post-loading are added only when it fails; today PostCharger always returns
        // a fresh result.
        if (!retour.IsOperationReussie)
            retourAll.AddRange(retour);
        return retourAll;
    }

    /// <summary>
    /// Graphe à enregistrer.
    /// </summary>
    /// <param name="groupe">Le groupe d'objets.</param>
    /// <param name="args">Les arguments de l'enregistrement.</param>
    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        // Each slice is written under the "Slice" key, the same key Charger reads them back from.
        groupe.AjouterFromList(args, Tranches, "Slice");
        // IsExecuterAvecGraphe is deliberately absent, matching its ConditionEnregistrer =
        // "false".
        groupe.AjouterValeur(IsGraphiqueAutonome, "IsAutonomous", false);
        groupe.AjouterValeur(HauteurGraphe, "GaugeHeight", HAUTEUR_COMPTEUR);
        groupe.AjouterValeur(IsConserverProportion, "GaugehKeepProportion", true);
        groupe.AjouterValeur(LargeurGraphe, "GaugeWidth", LARGEUR_COMPTEUR);
        groupe.AjouterValeur(TypeJauge, "GaugeType", EnumTypeJauge.Compteur);
        groupe.AjouterValeur(PositionGraphe, "GaugePosition", EnumPositionGraphique.Droite);
        groupe.AjouterValeur(PositionTitreGraphe, "GaugeTitlePosition", EnumPositionTitreGraphique.Haut);
        groupe.AjouterValeur(TitreGraphe, "GaugeTitle", string.Empty);
        groupe.AjouterValeur(IsAjusterTaille, "GaugeIsAjustSize", false);
        groupe.AjouterValeur(AffichageValeur, "GaugeShowValue", EnumAffichageJauge.ValeursTranches);
        // A colour is written only when set, so an unset colour has no key and loads back as null.
        if (BackColor1.HasValue)
            groupe.AjouterValeur(BackColor1.Value, "BackColor1");
        if (BackColor2.HasValue)
            groupe.AjouterValeur(BackColor2.Value, "BackColor2");
        if (BorderColor.HasValue)
            groupe.AjouterValeur(BorderColor.Value, "BorderColor");
        if (TotalColor.HasValue)
            groupe.AjouterValeur(TotalColor.Value, "TotalColor");
        if (PositiveColor.HasValue)
            groupe.AjouterValeur(PositiveColor.Value, "PositiveColor");
        if (NegativeColor.HasValue)
            groupe.AjouterValeur(NegativeColor.Value, "NegativeColor");
        groupe.AjouterValeur(Border, "Border", EnumEpaisseurBordure.Fine);
        groupe.AjouterValeur(IsCoinsArrondi, "RoundedCorners", false);
    }

    /// <inheritdoc />
    /// <exception cref="MyCore.FW.Classe.InterneException">
    /// Thrown when the source object is not a <see cref="ProprieteJauge"/>.
    /// </exception>
    public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        // The source must be exactly this sealed type; any other ICopyable throws
        // InterneException.
        if (elementACopier is not ProprieteJauge sourceObj)
            throw new MyCore.FW.Classe.InterneException($"L'objet source doit obligatoirement hériter du type {elementACopier.GetType()}! elementACopier.GetType() != {GetType()}");

        // ReSharper disable once ComplexConditionExpression
        MyKernel.BI.BI.Helper.Cloneur.CopyList(Tranches, sourceObj.Tranches, copyArgs);
        IsExecuterAvecGraphe = sourceObj.IsExecuterAvecGraphe;
        IsGraphiqueAutonome = sourceObj.IsGraphiqueAutonome;
        HauteurGraphe = sourceObj.HauteurGraphe;
        IsConserverProportion = sourceObj.IsConserverProportion;
        // Proportion is copied as well, even though it is not persisted, so a copy keeps the ratio
        // without having to reload.
        Proportion = sourceObj.Proportion;
        LargeurGraphe = sourceObj.LargeurGraphe;
        TypeJauge = sourceObj.TypeJauge;
        PositionGraphe = sourceObj.PositionGraphe;
        PositionTitreGraphe = sourceObj.PositionTitreGraphe;
        TitreGraphe = sourceObj.TitreGraphe;
        IsAjusterTaille = sourceObj.IsAjusterTaille;
        AffichageValeur = sourceObj.AffichageValeur;
        BackColor1 = sourceObj.BackColor1;
        BackColor2 = sourceObj.BackColor2;
        BorderColor = sourceObj.BorderColor;
        TotalColor = sourceObj.TotalColor;
        PositiveColor = sourceObj.PositiveColor;
        NegativeColor = sourceObj.NegativeColor;
        Border = sourceObj.Border;
        IsCoinsArrondi = sourceObj.IsCoinsArrondi;
    }

    #endregion

    /// <summary>
    /// Initialiser.
    /// </summary>
    private void Init()
    {
        // The empty list is replaced at the end by InitTranches, so after Init there are always
        // the four default slices.
        Tranches = [];
        IsExecuterAvecGraphe = false;
        IsGraphiqueAutonome = false;
        HauteurGraphe = HAUTEUR_COMPTEUR;
        IsConserverProportion = true;
        Proportion = 1;
        LargeurGraphe = LARGEUR_COMPTEUR;
        TypeJauge = EnumTypeJauge.Compteur;
        PositionGraphe = EnumPositionGraphique.Droite;
        PositionTitreGraphe = EnumPositionTitreGraphique.Haut;
        TitreGraphe = string.Empty;
        IsAjusterTaille = false;
        AffichageValeur = EnumAffichageJauge.ValeursTranches;
        BackColor1 = null;
        BackColor2 = null;
        BorderColor = null;
        TotalColor = null;
        PositiveColor = null;
        NegativeColor = null;
        Border = EnumEpaisseurBordure.Fine;
        IsCoinsArrondi = false;
        InitTranches();
    }

    /// <inheritdoc />
    public string Cle => nameof(ProprieteJauge);
}
