#region

using KellermanSoftware.CompareNetObjects;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
using VelmeRex.BI.Interface.Theme;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyIdentity.BI.MyEnum;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

#endregion

namespace VelmeRex.BI.Classe;

[ClasseAutomatized(HasPostCharger = true)]
public sealed partial class ChampReportCenter : ChampReport
#if CHAMP_ALERTE_AUTRE_VERSION
    , IChampAlerte
#endif
{
    #region Champs

    private EnumPositionIndicateurGraphique _positionIndicateurGraphique;

    /// <summary>
    /// Always replaced by a new instance in Initialiser, and Copy writes into it rather than
    /// swapping the reference, so it must be set before Copy runs.
    /// </summary>
    private ProprieteChampCarte map;

    #endregion

    #region Constructeurs

    private ChampReportCenter()
    {
    }

    private ChampReportCenter(ReportExecutableBase reportOwner) : base(reportOwner)
    {
    }

    private ChampReportCenter(Champ champ, ReportExecutableBase reportOwner) : base(champ, reportOwner)
    {
    }

    private ChampReportCenter(ReportExecutableBase reportOwner, EnumQualification qualification) : base(reportOwner,
        qualification)
    {
    }

    #endregion

    #region Methodes Statiques

    /// <summary>
    /// Registers the four constructor shapes under the ChampCenter category so the factory can
    /// build this type by any of them.
    /// </summary>
    public static void InitialiserFabriqueCenter()
    {
        FabriqueChampReport.Initialiser(EnumCategorieChampReport.ChampReportCenter, () => new ChampReportCenter());
        FabriqueChampReport.Initialiser(EnumCategorieChampReport.ChampReportCenter,
            reportOwner => new ChampReportCenter(reportOwner));
        FabriqueChampReport.Initialiser(EnumCategorieChampReport.ChampReportCenter,
            (Champ champ, ReportExecutableBase reportOwner) => new ChampReportCenter(champ, reportOwner));
        FabriqueChampReport.Initialiser(EnumCategorieChampReport.ChampReportCenter,
            (ReportExecutableBase reportOwner, EnumQualification qualification) => new ChampReportCenter(reportOwner, qualification));
    }

    /// <summary>
    /// Same registrations as the Center factory, but under the Report category, so report fields
    /// also produce this type.
    /// </summary>
    public static void InitialiserFabriqueReport()
    {
        FabriqueChampReport.Initialiser(EnumCategorieChampReport.ChampReport, () => new ChampReportCenter());
        FabriqueChampReport.Initialiser(EnumCategorieChampReport.ChampReport,
            reportOwner => new ChampReportCenter(reportOwner));
        FabriqueChampReport.Initialiser(EnumCategorieChampReport.ChampReport,
            (Champ champ, ReportExecutableBase reportOwner) => new ChampReportCenter(champ, reportOwner));
        FabriqueChampReport.Initialiser(EnumCategorieChampReport.ChampReport,
            (ReportExecutableBase reportOwner, EnumQualification qualification) => new ChampReportCenter(reportOwner, qualification));
    }

    #endregion

    #region Méthodes Publiques

    [ProprieteAutomatized(Cle = "PositionChartFieldReport",
        ValeurParDefaut = default(EnumPositionIndicateurGraphique))]
    public EnumPositionIndicateurGraphique PositionIndicateurGraphiqueCenter
    {
        get => _positionIndicateurGraphique;
        set => _positionIndicateurGraphique = value;
    }

    /// <summary>
    /// Map settings are only loaded and saved when the owning report is a map; for other report
    /// types the default instance stays in place.
    /// </summary>
    [ProprieteAutomatized(Cle = "MapFieldProperties", ValeurParDefaut = "$new ProprieteChampCarte()$",
        TypeDeCopie = EnumCasDeCopie.TypeDObjet,
        ConditionCharger = "_ReportOwner is not null && _ReportOwner.TypeReport.IsIn(EnumTypeReport.Carte)",
        ConditionEnregistrer = "_ReportOwner is not null && _ReportOwner.TypeReport.IsIn(EnumTypeReport.Carte)")]
    public ProprieteChampCarte ProprieteChampCarte
    {
        get => map;
        private set => map = value;
    }

    protected override Podium CreerPodium()
    {
        return new PodiumCenter(this);
    }
    #endregion

    #region
    public override EnumCategorieTypeAlerte GetCategorieTypeAlerte()
    {
        return EnumCategorieTypeAlerte.AlerteReportCenter;
    }
    #endregion

    #region Méthodes Privées
    /// <summary>
    /// Reads keys written by older formats and removes each one it consumes, so they are not read
    /// again as unknown properties.
    /// </summary>
    private RetourAvecListErreur ChargerPourChampCenter(GroupePersistantDico x, EnumEnregistrerArgs y, bool isChargerDepuisGray)
    {
        RetourAvecListErreur retour = new RetourAvecListErreur();

        // When present, overrides the map representation loaded from the map block, because this
        // runs after that block in Charger.
        if (x.Contains(nameof(ProprieteChampCarte.RepresentationCarte)))
        {
            ProprieteChampCarte.RepresentationCarte =
                x.GetProprieteAndRemove<EnumRepresentationCarte>(nameof(ProprieteChampCarte.RepresentationCarte));
        }

#if POSITION_AUTRE_VERSION
        //Ancien attribut sur les champs
        if (x.Contains("Histogramme") && x.GetProprieteAndRemove<bool>("Histogramme"))
        {
            PositionIndicateurGraphiqueCenter = EnumPositionIndicateurGraphique.Fixe;
        }
#endif

        return retour;
    }
    #endregion

    #region Méthodes


    public override ICopyable CreerInstance()
    {
        return new ChampReportCenter();
    }

    public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args,
        bool isChargerDepuisGray)
    {
        RetourAvecListErreur retour = new();

        // A failed base load stops here, leaving the position and map settings at their current
        // values.
        RetourAvecListErreur retourBase = base.Charger(groupe, args, isChargerDepuisGray);
        if (!retourBase.IsOperationReussie)
        {
            return retourBase;
        }

        // A missing key falls back to Dynamique, which matches the default that Enregistrer omits.
        PositionIndicateurGraphiqueCenter =
            groupe.GetProprieteAndRemove(nameof(PositionIndicateurGraphiqueCenter),
                default(EnumPositionIndicateurGraphique));

        // Must agree with the condition in Enregistrer, otherwise the map block would be written
        // but not read, or read but never written.
        if (_ReportOwner is not null && _ReportOwner.TypeReport.IsIn(EnumTypeReport.Carte))
        {
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args,
                ProprieteChampCarte, "MapProperties");
        }

        // Runs after the newer keys on purpose, so legacy values take precedence when both forms
        // are present.
        var retourLocDef = ChargerPourChampCenter(groupe, args, isChargerDepuisGray);
        if (!retourLocDef.IsOperationReussie)
        {
            retour.AddRange(retourLocDef);
        }

        return retour;
    }

    public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        base.Enregistrer(groupe, args);

        groupe.AjouterValeur(PositionIndicateurGraphiqueCenter, nameof(PositionIndicateurGraphiqueCenter),
            default(EnumPositionIndicateurGraphique));


        if (_ReportOwner is not null && _ReportOwner.TypeReport.IsIn(EnumTypeReport.Carte))
        {
            groupe.AjouterIEnregistrable(args, ProprieteChampCarte, false, "MapProperties");
        }
    }

    public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        // The base copy runs before the type check, so on a mismatched type the base state is
        // already overwritten before the exception is thrown.
        base.Copy(elementACopier, copyArgs);

        if (elementACopier is not ChampReportCenter x)
        {
            throw new InterneException("Impossible de convertir " + elementACopier.GetType() + " vers " +
                                       GetType());
        }

        PositionIndicateurGraphiqueCenter = x.PositionIndicateurGraphiqueCenter;
        // Copies into the existing map settings object instead of sharing the source's instance.
        ProprieteChampCarte.Copy(x.ProprieteChampCarte, copyArgs);
    }

    protected override void Initialiser()
    {
        base.Initialiser();

        PositionIndicateurGraphiqueCenter = default(EnumPositionIndicateurGraphique);
        ProprieteChampCarte = new ProprieteChampCarte();
    }


    #endregion

#if CHAMP_ALERTE_AUTRE_VERSION
    IReadOnlyCollection<IAlerteCenter> IChampAlerte.GetAlertesCenter() =>
        Alertes.OfType<IAlerteCenter>().ToList();
#endif
}
