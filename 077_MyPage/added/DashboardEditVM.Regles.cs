using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Helper;
using MyPersistance.FW.Persistance.Classe;
using MyTranslation.FW;
using VelmeRex.BI.Classe;

internal sealed partial class DashboardEditVM
{
    /// <summary>The name that the unique-name rule checks.</summary>
    private string NomPourRegleNomUnique() => Nom;

    /// <summary>The name that the file-name rule checks.</summary>
    private string NomPourRegleNomFichier() => Nom;

    /// <summary>The publication may not start after it ends.</summary>
    private IRetourAvecErreur VerifierPeriodePublication()
        => DebutPublication.HasValue && FinPublication.HasValue && DebutPublication > FinPublication
            ? new RetourAvecErreur(false, Traduction.rs_DateDebutPublicationSupDateFin)
            : RetourAvecErreur.OperationReussie;

    private sealed partial class DashboardEditCache
    {
        internal string GetNom(MyPage.RUI.VueModele.Interface.IDashboardBaseVM<DashboardBase> dashboard) => dashboard.Nom;
    }
}

internal sealed partial class ModifierOrdreCouleursUndo
{
    private sealed partial class OrdreCouleurCache
    {
        /// <summary>A colour of the edited palette, by its identifier in the theme's order.</summary>
        internal VelmeRex.BI.Classe.Theme.IdentifiantCouleur afm(MyPage.RUI.VueModele.NuancierVM couleur) => couleur.ObjetBinded.Identifiant;
    }
}

internal sealed partial class MoveToReportUndo
{
    /// <summary>
    /// The report that takes the KPI's slot: a copy of the chosen report with the slot's name and kind, its
    /// indicators as the KPI's cells, and an identifier of its own in the dashboard.
    /// </summary>
    private static ReportCenter aga(ReportCenter report, string nom, EnumTypeReport type, MyPage.RUI.VueModele.BuilderPageDC builderPageDC)
    {
        ReportCenter slot = report.Cloner();
        slot.Nom = nom;
        slot.TypeReport = type;
        slot.ChampIndicateurs.ForEach(champ => champ.Fonction = EnumFonction.Cellule);
        slot.ChampCellules.AddRange(slot.ChampIndicateurs);
        slot.ChampIndicateurs.Clear();
        GenerateurIdentifiant.GenererEtModifierId<ReportBase>(builderPageDC.GetConstructionDashboard(), slot, true, string.Empty, true, null);
        return slot;
    }
}

internal sealed partial class DashboardPersistenceUndo
{
    /// <summary>Applies a saved state of the dashboard's reports (a copy, as loading consumes it) and saves the dashboard.</summary>
    private void agm(GroupePersistantDico persistance)
    {
        IRetourAvecErreur retour = _projetPageDC.GetPersistanceCenter().EnregistrerDashboardFromGroupePersistantDico(_dashboard.ObjetBinded, (GroupePersistantDico)persistance.Clone(), false);
        if (!retour.IsOperationReussie)
        {
            GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(retour, string.Empty);
        }
    }
}
