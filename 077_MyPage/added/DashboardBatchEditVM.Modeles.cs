using System.Collections.Generic;
using System.Linq;
using Dialogs;
using GalroVik.RUI.VueModele;
using MyBuilder.BI.BI.Classe;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyPersistance.FW.Persistance.Classe;
using MyTranslation.FW;

/// <summary>
/// Les reports en défaut d'un tableau de bord : ceux dont le modèle n'est plus publié dans le projet.
/// </summary>
internal sealed partial class DashboardBatchEditVM
{
    /// <summary>
    /// Clé d'un modèle enregistré (source, dossier, identifiant) : les reports de même clé forment un groupe.
    /// </summary>
    internal static string GetIdFonction(string source, string dossier, string modeleId) => source + "/" + dossier + "/" + modeleId;

    /// <summary>
    /// Chaque report (sous-reports compris) du groupe enregistré dont l'identifiant de modèle n'est plus publié.
    /// </summary>
    private IEnumerable<ReportDefautEntry> CreerReportsEnDefaut(GroupePersistantDico groupe)
    {
        IReadOnlyList<Modele> modelesPublied = ((SourceProjetBuilder)_projetPageDC.GetSourceProjet()).Modeles;
        foreach (GroupePersistantDico groupeReport in EnumererGroupes(groupe))
        {
            string modeleId = groupeReport.GetPropriete(ConstantePersistance.CLE_IDENTIFIANT_MODELE, null, string.Empty);
            if (!string.IsNullOrEmpty(modeleId) && !modelesPublied.Any(m => m.Identifiant == modeleId))
            {
                yield return new ReportDefautEntry(groupeReport);
            }
        }
    }

    private static IEnumerable<GroupePersistantDico> EnumererGroupes(MyPersistance.FW.Persistance.Interface.IGroupePersistance groupe)
    {
        foreach (DonneePersistanteBase donnee in groupe)
        {
            if (donnee is GroupePersistantDico dico)
            {
                yield return dico;
            }
            if (donnee is MyPersistance.FW.Persistance.Interface.IGroupePersistance sousGroupe)
            {
                foreach (GroupePersistantDico enfant in EnumererGroupes(sousGroupe))
                {
                    yield return enfant;
                }
            }
        }
    }

    /// <summary>
    /// Chaque report en défaut doit recevoir un modèle publié.
    /// </summary>
    private IRetourAvecErreur ValiderIdentifiantFonctionReplacement()
    {
        bool isComplet = ModelesEnDefaut.SelectMany(m => m.ReportsEnDefaut).All(r => r.ModeleSelectionne?.Valeur != null);
        return isComplet ? RetourAvecErreur.OperationReussie : new RetourAvecErreur(false, Traduction.rs_VeuillezSelectionnerModelePubliedPourChacunRapportsDefaut);
    }

    /// <inheritdoc/>
    public override UndoRedoBase CreerUndoRedoPourCreation()
    {
        // La modification par lot porte sur un tableau de bord existant.
        throw new InterneException(Traduction.rs_FonctionNonSupporte);
    }
}

/// <summary>
/// Un modèle en défaut et ses reports : le modèle publié choisi ici remplace le leur.
/// </summary>
internal sealed class ModeleDefautGroup : VueModeleBase
{
    private ModelePublicationChoice _modeleSelectionne;

    internal ModeleDefautGroup(string ancienneSource, string ancienDossier, string ancienModele, string ancienModeleId)
    {
        AncienneSource = ancienneSource;
        AncienDossier = ancienDossier;
        AncienModele = ancienModele;
        AncienModeleId = ancienModeleId;
    }

    public string AncienneSource { get; }

    public string AncienDossier { get; }

    public string AncienModele { get; }

    public string AncienModeleId { get; }

    public string IdFonctionUnique => DashboardBatchEditVM.GetIdFonction(AncienneSource, AncienDossier, AncienModeleId);

    public List<ModelePublicationChoice> ModelesPublied { get; } = new List<ModelePublicationChoice>();

    public List<ReportDefautEntry> ReportsEnDefaut { get; } = new List<ReportDefautEntry>();

    /// <summary>
    /// Le choix du groupe s'applique à chacun de ses reports.
    /// </summary>
    public ModelePublicationChoice ModeleSelectionne
    {
        get => _modeleSelectionne ?? ModelesPublied.FirstOrDefault();
        set
        {
            _modeleSelectionne = value;
            OnPropertyChanged(nameof(ModeleSelectionne));
            foreach (ReportDefautEntry report in ReportsEnDefaut)
            {
                report.ModeleSelectionne = value;
            }
        }
    }
}

/// <summary>
/// Un report en défaut, dans le groupe enregistré du tableau de bord : sa source, son dossier et son modèle.
/// </summary>
internal sealed class ReportDefautEntry : VueModeleBase
{
    private readonly GroupePersistantDico _groupeReport;
    private ModeleDefautGroup _modeleEnDefaut;
    private ModelePublicationChoice _modeleSelectionne;

    internal ReportDefautEntry(GroupePersistantDico groupeReport)
    {
        _groupeReport = groupeReport;
        AncienneSource = groupeReport.GetPropriete(ConstantePersistance.CLE_DOSSIER_PUBLIED, null, string.Empty);
        AncienDossier = groupeReport.GetPropriete(ConstantePersistance.CLE_LIST_DOSSIER_PARENT, null, string.Empty);
        AncienModeleId = groupeReport.GetPropriete(ConstantePersistance.CLE_IDENTIFIANT_MODELE, null, string.Empty);
        AncienModele = groupeReport.GetPropriete(ConstantePersistance.CLE_NOM_ORIGNAL_MODELE, null, AncienModeleId);
    }

    public string Nom => _groupeReport.GetPropriete("Name", "Nom", _groupeReport.Cle);

    public string AncienneSource { get; }

    public string AncienDossier { get; }

    public string AncienModele { get; }

    public string AncienModeleId { get; }

    public string IdFonctionEtat => DashboardBatchEditVM.GetIdFonction(AncienneSource, AncienDossier, AncienModeleId);

    public List<ModelePublicationChoice> ModelesPublied { get; } = new List<ModelePublicationChoice>();

    public ModelePublicationChoice ModeleSelectionne
    {
        get => _modeleSelectionne;
        set
        {
            _modeleSelectionne = value;
            OnPropertyChanged(nameof(ModeleSelectionne));
        }
    }

    internal void SetModeleEnDefaut(ModeleDefautGroup modeleEnDefaut)
    {
        _modeleEnDefaut = modeleEnDefaut;
    }

    /// <summary>
    /// Le report prend le modèle choisi pour son groupe.
    /// </summary>
    internal void PublierReportSource()
    {
        ModeleSelectionne = _modeleEnDefaut.ModeleSelectionne;
    }

    /// <summary>
    /// Écrit la source, le dossier et le modèle choisis sous les clés où le report les relit.
    /// </summary>
    internal void Enregistrer()
    {
        Modele modele = ModeleSelectionne?.Valeur;
        if (modele == null)
        {
            return;
        }
        _groupeReport.RemplacerValeur(ModeleSelectionne.GetSourceProjectBuilder().Nom, ConstantePersistance.CLE_DOSSIER_PUBLIED);
        _groupeReport.RemplacerValeur(((IDossierPublied)ModeleSelectionne.GetPublishedFolder()).GetNomOriginal(), ConstantePersistance.CLE_LIST_DOSSIER_PARENT);
        _groupeReport.RemplacerValeur(modele.Identifiant, ConstantePersistance.CLE_IDENTIFIANT_MODELE);
        _groupeReport.RemplacerValeur(modele.GetModelName(), ConstantePersistance.CLE_NOM_ORIGNAL_MODELE);
    }
}
