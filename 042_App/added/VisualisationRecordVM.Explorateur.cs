using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using App.Views;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyData.RUI.VueModele;
using MyException.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Moteur.Classe.Zoom;
using MyKernel.BI.Service.Requeteur;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;

/// <summary>
/// The data explorer: the project's database connections as a tree (connection, database, tables); the selected
/// table's records are read through the server's SQL requester, blob columns blanked, shown in the grid, sorted on a
/// column and exported to a text or CSV file, or opened in the spreadsheet program.
/// </summary>
internal sealed partial class VisualisationRecordVM
{
    private readonly ProjetDataDC _ProjetDataDC;
    private readonly ConfigurationServeur _Configuration;
    private readonly TimeSpan? _TimeOut;
    private readonly SelecteurUnique<ISelectable> _Selecteur = new(string.Empty);
    private ConnexionBaseDeDonnee _Connexion;
    private BaseDeDonnee _BaseDeDonnee;
    private string _NomTable;
    private List<Enregistrement> _Lignes = new();
    private (string Colonne, bool IsDescendant) _Tri;

    internal VisualisationRecordVM(ProjetDataDC projetDataDC, EnumLangue langue, ConfigurationServeur configuration, EnumProduit produit, PersistanceProjetClient persistanceProjet, EnumTypeRequeteur typeRequeteur, TimeSpan? timeOut)
        : base(projetDataDC.DataDC.ManagerConfigurationDataVM.GetConfigurationInterface(), new ExecutionZoomMySystem(configuration, produit, persistanceProjet, typeRequeteur, timeOut))
    {
        _ProjetDataDC = projetDataDC;
        _Configuration = configuration;
        _TimeOut = timeOut;
        Connexions = new ObservableCollection<ConnexionNodeVM>(projetDataDC.ObjetBinded.Liste.EnumererArbreConnexionBaseDeDonnee().Select(connexion => new ConnexionNodeVM(connexion, this, _Selecteur)));
        _Selecteur.SelectionChanged += (sender, e) =>
        {
            if (_Selecteur.SelectedItem is TableItemViewModel table)
                OuvrirTable(table.GetParentGroup().GetParentNode().ObjetBinded, table.GetParentGroup().ObjetBinded, table.GetItemTable().GetNomComplet());
        };
    }

    public ObservableCollection<ConnexionNodeVM> Connexions { get; }

    /// <summary>The project's source: its server configuration, the logged user and the project's persistence.</summary>
    internal SourceProjetClient GetWindowManagerVM() => _ProjetDataDC.GetSourceProjet();

    /// <summary>A database opened in the tree closes the others, so one connection's tables show at a time.</summary>
    internal void CacherAutresSelecteurs()
    {
        foreach (var item in EnumerateItems(Connexions).OfType<DatabaseExplorerItem>().Where(item => !item.IsSelected))
            item.IsOuvert = false;
    }

    /// <summary>Opens a table of a connection of the project, named as the model editor names them.</summary>
    internal void DemarrerExplorateurDonnees(string nomTable, string typeRequeteur, string nomConnexion)
    {
        var connexion = Connexions.Select(node => node.ObjetBinded).FirstOrDefault(c => c.Nom == nomConnexion);
        if (connexion != null && !string.IsNullOrEmpty(nomTable))
            OuvrirTable(connexion, connexion.BaseDeDonnees.First(), nomTable);
    }

    internal void ActiverExplorateurDonnees() => WindowManager.MettreAuPremierPlan(this);

    /// <summary>On closing, the requester's connection is closed.</summary>
    internal void FermerConnexion() => _ExecutionSource.FermerConnexion();

    /// <summary>Sorts the records on a column; the same column again reverses the order.</summary>
    internal void TrierSurColonne(string colonne)
    {
        int index = Colonnes?.IndexOf(colonne) ?? -1;
        if (index < 0)
            return;
        _Tri = (colonne, _Tri.Colonne == colonne && !_Tri.IsDescendant);
        var ordre = _Tri.IsDescendant ? _Lignes.OrderByDescending(l => l[index]) : _Lignes.OrderBy(l => l[index]);
        Afficher(ordre.ToList());
    }

    private void OuvrirTable(ConnexionBaseDeDonnee connexion, BaseDeDonnee baseDeDonnee, string nomTable)
    {
        _Connexion = connexion;
        _BaseDeDonnee = baseDeDonnee;
        _NomTable = nomTable;
        _Tri = default;
        Requete = $"SELECT * FROM {nomTable}";
        RafraichirValeurs();
    }

    protected override bool IsProposerOuvrirExportZoom { get; set; }

    public override bool IsNouveauClasseurPossible => false;

    protected override bool IsETLEnCours() => false;

    protected override void InterneRafraichir(bool isGenererRequete)
    {
        InitialiserNbreEnregistrement();
        var worker = new AbortableBackgroundWorker(WorkerManager, Traduction.rs_ChargementEnCours, false, true);
        worker.DoWork += (sender, e) => Result = Lire();
        worker.RunWorkerCompleted += InterneRafraichirCompleted;
        worker.RunWorkerAsync();
    }

    /// <summary>The table's fields, then its records, read on the worker.</summary>
    private RetourAvecErreur Lire()
    {
        using (var requeteur = new RequeteurClientSQL(_Configuration, _TimeOut))
        {
            var champs = requeteur.GetMetaChamps(_NomTable, false, false, _Connexion, _BaseDeDonnee);
            if (!champs.IsOperationReussie)
                return champs;
            Champs = champs.Retour;
        }
        var execution = (ExecutionZoomMySystem)_ExecutionSource;
        var retour = execution.InitialiserRequete(new ParametreRequeteurSQL(Requete, _Connexion, _BaseDeDonnee, new List<int>(), _TimeOut ?? TimeSpan.Zero, false));
        if (!retour.IsOperationReussie)
            return retour;
        var lignes = new List<Enregistrement>();
        foreach (var ligne in execution.EnumererEnregistrement())
        {
            if (!ligne.IsOperationReussie)
                return new RetourAvecErreur(false, ligne.MessageErreur, ligne.DetailErreur);
            lignes.Add(ligne.Retour);
        }
        _Lignes = BlankBlobFields(lignes).ToList();
        return RetourAvecErreur.OperationReussie;
    }

    protected override void Calculer()
    {
        Colonnes = Champs.Select(champ => champ.Nom).ToList();
        OrdreColonnesVisiblesFromGrille = new List<string>(Colonnes);
        Afficher(_Lignes);
    }

    private void Afficher(List<Enregistrement> lignes)
    {
        _EnregistrementsMemoized = new MemoizedEnumerable<EnregistrementVM>(lignes.EnumererAvecIndex(1).Select(ligne => new EnregistrementVM(ligne)));
        Enregistrements = new TemporisationSansCountCollectionView<EnregistrementVM>(_EnregistrementsMemoized);
    }

    protected override void Finaliser() => OnDemandeRafraichissementColonnes();

    protected override void ExporterCsvOuTxt()
    {
        bool isTexte = SelectedFormatExport.Valeur == EnumFormatExport.Texte;
        string extension = isTexte ? "*.txt" : "*.csv";
        string filtre = isTexte ? Traduction.rs_FormatExportTexte + " (*.txt)|*.txt" : Traduction.rs_FormatExportCsv + " (*.csv)|*.csv";
        if (Prompt.ShowSaveFileDialog(Traduction.rs_ExporterDansFichier, _CheminOuFeuilleExport, extension, filtre, false, out string chemin) != EnumDialogResult.Ok)
            return;
        _CheminOuFeuilleExport = chemin;
        Ecrire(chemin, SelectedSeparateurColonnes.Valeur.GetSeparateur(CaracEchappement));
        Prompt.ShowInformation(Traduction.rs_ExportTermined);
    }

    /// <summary>The records are written to a CSV file that the spreadsheet program opens.</summary>
    protected override void ExporterExcel()
    {
        string chemin = Path.Combine(Path.GetTempPath(), Path.ChangeExtension(Path.GetRandomFileName(), ".csv"));
        Ecrire(chemin, ";");
        ProcessHelper.Start(chemin, string.Empty, true);
    }

    private void Ecrire(string chemin, string separateur)
    {
        var lignes = _Lignes.Select(ligne => string.Join(separateur, Enumerable.Range(0, Colonnes.Count).Select(i => Convert.ToString(ligne[i]))));
        File.WriteAllLines(chemin, IsInclureLibelle ? lignes.Prepend(string.Join(separateur, Colonnes)) : lignes);
    }
}
