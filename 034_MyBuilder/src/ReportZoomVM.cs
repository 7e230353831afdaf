/*
 * Drives a zoom (drill-down) view on a report cell in a spreadsheet, and can export the zoomed
 * rows to a worksheet. GenererRecuperateur builds the WHERE and HAVING filters for the selected
 * cells and a fresh value collector. Calculer and Finaliser then build the field tree and, on the
 * first pass only, the zoom report. GenererRequeteZoom prepares the query, and its stored
 * preparation is reused by the multi-request branch of GenererEnregistrements. ExporterExcel
 * relies on _ReportZoom, so it needs Finaliser to have run first.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.BI.BI.Zoom;
using MyBuilder.BI.Interface;
using MyBuilder.BI.MyPreference.Classe;
using MyBuilder.Engine.Client.Moteur;
using MyBuilder.Engine.Moteur;
using MyBuilder.Engine.Moteur.BI;
using MyBuilder.Engine.Moteur.Helper;
using MyBuilder.RUI.VueModele;
using MyCore.FW.Classe;
using MyCore.FW.MyEnum;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.Moteur.Classe.Zoom;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Service.Requeteur;
using MyKernel.BI.Service.Requeteur.Interface;
using MyKernel.Engine.Moteur;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.RUI.Helper;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Enum;
using MyTableur.FW.FW.Helper;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.Struct;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

internal sealed partial class ReportZoomVM : ZoomBaseVM
{
  private readonly TableurBase _TableurBase;
  private readonly IMyRange _CelluleTete;
  private readonly IMyRange _CelluleActive;
  private readonly ReportBuilder _ReportBuilder;
  private readonly PreferenceBuilder _Preference;
  /// <summary>
  /// Built once in Finaliser and reused by ExporterExcel; it stays null until the first Finaliser
  /// call.
  /// </summary>
  private ReportBuilder _ReportZoom;
  /// <summary>
  /// Replaced on each GenererRecuperateur call, then filled by the formula generators there; export
  /// and multi-report row generation read it.
  /// </summary>
  private RecuperateurValeurs _Recuperateur;

  internal ReportZoomVM(TableurBase p_TableurBase, IMyRange p_CelluleTete, IMyRange p_CelluleActive, ManagerProjetClient p_ManagerProjetClient, ReportBuilder p_ReportBuilder, ExecutionZoomBase p_ExecutionSource)
    : base(p_ManagerProjetClient, p_ExecutionSource)
  {
    _TableurBase = p_TableurBase;
    _CelluleTete = p_CelluleTete;
    _CelluleActive = p_CelluleActive;
    _ReportBuilder = p_ReportBuilder;
    _TablesInitiales = new List<Table>();
    _TablesZoom = new List<Table>();
    // The cast yields null when the configuration holds another preference type; the display mask
    // helper is initialised only when the cast succeeds.
    _Preference = _ManagerConfiguration.Preference as PreferenceBuilder;
    if (_Preference != null)
    {
      MasqueAffichageVMHelper.Initialiser(_TableurBase.TraductionMasqueGeneral, _TableurBase.SeparateurDecimal, _TableurBase.SeparateurMillier);
    }
    // Filled from the report's fields, including fields that those fields themselves use, with
    // each field's Owner passed along.
    _ChampsInitiaux = new List<Champ>();
    foreach (Champ lItemChampTMP in _ReportBuilder.GetChampsReport(true, true, true).ToList())
    {
      lItemChampTMP.RemplirChampUtilise(_ChampsInitiaux, lItemChampTMP.Owner);
    }
    // Built by the same loop as _ChampsInitiaux, so the two lists start with equal content but are
    // separate list objects. Calculer and Finaliser tick fields from this one.
    _ChampsUtilised = new List<Champ>();
    foreach (Champ lItemChampTMP in _ReportBuilder.GetChampsReport(true, true, true).ToList())
    {
      lItemChampTMP.RemplirChampUtilise(_ChampsUtilised, lItemChampTMP.Owner);
    }
    // When the execution uses every field for the zoom, no initial tables are gathered here.
    // _Where and _Having are passed as they stand at construction, since GenererRecuperateur
    // assigns them later.
    if (!IsToutesTables)
    {
      _TablesInitiales.AddRange(_ExecutionSource.GetTablesDesChamps(_ReportBuilder.Modele, _ChampsUtilised, _Where, _Having, EnumTypeExecution.Affichage).ToList());
    }
  }

  public override bool IsCalculManuelZoom
  {
    get
    {
      // File models that are not preloaded always report manual calculation as off, whatever the
      // saved preference says.
      return _Preference.IsCalculManuelZoom && !Modele.IsModeleFichierSansChargement;
    }
    set
    {
      // The preference is saved on every change, before any refresh, so the choice persists even
      // if the refresh fails.
      _Preference.IsCalculManuelZoom = value;
      _ManagerConfiguration.EnregistrerPreference();
      // Turning manual mode off runs one refresh if one was pending, then clears the pending flag
      // either way.
      if (!value)
      {
        if (IsActualiserPossible)
        {
          RafraichirValeurs();
        }
        IsActualiserPossible = false;
      }
      OnPropertyChanged(_IsCalculManuelZoomName);
    }
  }

  public override bool IsRequeteAffiched => (_ReportBuilder.Source as SourceReportProjetBase) != null && !Modele.IsModeleFichierSansChargement;

  protected override bool IsAvecBOM => true;

  /// <summary>
  /// True only when a report is present and the execution says every field takes part in the zoom.
  /// The constructor then skips gathering initial tables.
  /// </summary>
  protected override bool IsToutesTables => _ReportBuilder != null && _ExecutionSource.IsUtiliseToutChampPourZoom(_ReportBuilder.Modele);

  protected override bool IsComparerAlias => (_ReportBuilder.Source as SourceReportProjetBase) != null;

  public override bool IsRecalculerPossible => !Modele.IsModeleFichierSansChargement;

  protected override bool IsProposerOuvrirExportZoom
  {
    get
    {
      return _Preference.IsProposerOuvrirExportZoom;
    }
    set
    {
      _Preference.IsProposerOuvrirExportZoom = value;
    }
  }

  public override bool IsNouveauClasseurPossible => true;

  public override bool IsAfficherCocherChampInitiaux => true;

  public override bool IsAfficherMesChampCalculed => true;

  public override bool IsChampColonneZoom(SelectedChampVM p_Champ, string p_ChampSelect)
  {
    if (!base.IsChampColonneZoom(p_Champ, p_ChampSelect))
    {
      // Fallback when the base match fails: the field's formula label, computed against this
      // report, is compared with the selected text ignoring case. For example, a label "Amount"
      // matches "AMOUNT".
      return string.Equals(p_Champ.ObjetBinded.LibellePourFormule(_ReportBuilder), p_ChampSelect, StringComparison.OrdinalIgnoreCase);
    }
    return true;
  }

  protected override IModeleSource Modele => _ReportBuilder.Modele;

  protected override EnumTypeExecution GetTypeExecution()
  {
    return EnumTypeExecution.Affichage;
  }

  protected override void ExporterExcel()
  {
    string lNomFeuille;
    string lMessage = string.Empty;
    // Asks again until the name is accepted. An empty name gets a "specify a name" message.
    // Otherwise the validator returns a message, and an empty message means the name is valid.
    // Cancelling the dialog ends the export.
    do
    {
      if (!Prompt.ShowInputDialog(Traduction.rs_NomDeLaFeuille + "\n" + lMessage, Traduction.rs_Information, string.Empty, out lNomFeuille))
      {
        return;
      }
      lMessage = (string.IsNullOrEmpty(lNomFeuille) ? Traduction.rs_VeuillezSpecifierNomFeuille : TableurHelper.IsNomFeuilleOuGraphiqueCompatibleTableur(lNomFeuille));
    }
    while (!string.IsNullOrEmpty(lMessage));
    using TableurBase lTableur = InitialiserClasseur(lNomFeuille);
    if (lTableur == null)
    {
      return;
    }
    SetPleinEcranApplicationPendantLExport();
    // Copies the auto-filter choice onto the zoom report before it runs, so the exported listing
    // follows the view's setting.
    _ReportZoom.ProprieteListing.IsFiltreAuto = IsFiltreAutomatique;
    // A new workbook is kept as is; in the current workbook the sheet is created after the active
    // sheet only when it does not already exist.
    if (IsNouveauClasseur)
    {
      lTableur.ConserverClasseur();
    }
    else if (!lTableur.IsFeuilleExiste(lNomFeuille))
    {
      lTableur.CreerFeuilleApresFeuilleActive(lNomFeuille);
    }
    // The listing is anchored at A1 of the chosen sheet; its active cell becomes the execution
    // cell below.
    lTableur.SetSelectionActive(new FeuillePlage(lNomFeuille, "A1"));
    // Wraps the zoom report in a ticked execution cell at the sheet's active cell, so the
    // execution treats it as one report to generate.
    MiseAJourReportElementVM p_ReportUpdateTMP = new MiseAJourReportElementVM(new ReportExecutionCellule(_ReportZoom, lTableur.GetCelluleActiveBasique())
    {
      IsChecked = true
    }, null, string.Empty, null, false, null);
    ReportExecutionVM lExecution = new ReportExecutionVM(lTableur, true, p_ReportUpdateTMP, (ManagerProjetBuilder)_ManagerConfiguration, null, base.WorkerManager, Traduction.rs_ExportEnCours, true);
    if (lExecution.IsAnnulationDemanded)
    {
      return;
    }
    // Runs with the collector filled by GenererRecuperateur, so the export uses the same values
    // and filters as the zoom.
    lExecution.Executer(_Recuperateur);
    lExecution.FinaliserGenerationExport(false, false, true);
    if (IsNouveauClasseur)
    {
      lTableur.Defiger();
    }
  }

  protected override bool IsETLEnCours()
  {
    return ReportExecutionVM.IsETLEnCours(_ReportBuilder);
  }

  protected override void InterneRafraichir(bool pForceRefresh)
  {
    // Order matters: Calculer builds the field tree, and Finaliser creates the zoom report on its
    // first call.
    Calculer();
    IsLoading = false;
    Finaliser();
  }

  internal async Task GenererRecuperateur()
  {
    // Forbidden fields are loaded only for project-builder sources, before any filter is
    // generated.
    if (_ReportBuilder.Source is SourceReportProjetBuilder lSourceProjet)
    {
      lSourceProjet.SourceProjet.ChargerChampsInterdit((Modele)_ReportBuilder.Modele);
    }
    GestionUtilisateurs lGestionUtilisateur = _ReportBuilder.Source.GetGestionUtilisateurs();
    Utilisateur lUtilisateurConnecte = _ReportBuilder.Source.GetUtilisateurLogged();
    Dictionary<ReportExecutableBase, FiltreGroupe> lDics = _ReportBuilder.GetFiltreWherePourZoom();
    // Turns the head cell and the active cell into per-report filters. A new, throwaway collector
    // is passed here; the field's own collector is created later.
    RetourAvecListErreurEtWarnings<IEnumerable<IGestionnaireChamp>> lResultat = await MoteurZoomBuilder.GenererFiltreCelluleSelectionned(_CelluleTete, _CelluleActive, _TableurBase, _ReportBuilder, _ManagerConfiguration as ManagerProjetBuilder, lDics, lUtilisateurConnecte, lGestionUtilisateur, new RecuperateurValeurs());
    // A null result stops loading silently. A failed result is stored in Result and shown.
    // Warnings are shown too, but processing goes on.
    if (lResultat == null)
    {
      IsLoading = false;
      return;
    }
    if (!lResultat.IsOperationReussie)
    {
      Result = lResultat.ToRetourAvecErreur();
      IsLoading = false;
      Prompt.ShowRetourAvecErreur(lResultat, string.Empty);
      return;
    }
    if (lResultat.Warnings.Any())
    {
      Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, lResultat.MessageWarnings, lResultat.DetailWarnings), string.Empty);
    }
    Result = RetourAvecErreur.OperationReussie;
    // Only model fields flagged for execution-time initialisation get their calculated-field
    // formulas generated, always in display mode.
    foreach (Champ lItemChampTMP in _ReportBuilder.Modele.EnumererChampDest<Champ>().Where((Champ x_Champ) => x_Champ.ChampAInitialiser(EnumTypeInitialisation.ChampExecution)))
    {
      ExecutionHelper.GenererFormulesChampsCalculed(lItemChampTMP, true, true, _ReportBuilder.Modele, _ReportBuilder.IsMultiReport, _ReportBuilder.GetProjet(), _ReportBuilder.Modele.IsTraductionSQLPossible(EnumTypeExecution.Affichage), EnumTypeExecution.Affichage);
    }
    _Recuperateur = new RecuperateurValeurs();
    // Each report or subreport that has a zoom filter gets that filter as its only WHERE content.
    // The clone is attached under the existing WHERE group after the group is emptied and
    // detached.
    foreach (ReportExecutableBase lItemReportSousJacentTMP in _ReportBuilder.GetReportEtSousReports().ToList())
    {
      if (lDics.TryGetValue(lItemReportSousJacentTMP, out var lFiltreTMP))
      {
        FiltreGroupe lClone = lFiltreTMP.Cloner();
        lItemReportSousJacentTMP.FiltreWhere.Liste.Clear();
        lItemReportSousJacentTMP.FiltreWhere.Parent = null;
        // Collects the nested filter groups inside the clone, leaving out the clone itself. Each
        // one is renamed WHERE1, WHERE2 and so on in enumeration order; for example, two nested
        // groups become WHERE1 and WHERE2.
        List<FiltreGroupe> lConditions = lClone.Enumerer().OfType<FiltreGroupe>().Where((FiltreGroupe x_FilGr) => x_FilGr != lClone)
          .ToList();
        for (int lInt = 0; lInt < lConditions.Count; lInt++)
        {
          lItemReportSousJacentTMP.ModifierId<FiltreBase>(lConditions[lInt], "WHERE" + (lInt + 1));
        }
        lItemReportSousJacentTMP.FiltreWhere.Liste.Add(lClone);
        lClone.Parent = lItemReportSousJacentTMP.FiltreWhere;
      }
    }
    // Both groups are built with the id "WHERE", including the HAVING one, and are then filled
    // from the report with the zoom flag set.
    _Where = new FiltreGroupe("WHERE", null);
    _ReportBuilder.RemplirFiltreWherePourExecution(_Where, true, lGestionUtilisateur, lUtilisateurConnecte);
    _Having = new FiltreGroupe("WHERE", null);
    _ReportBuilder.RemplirFiltreHavingPourExecution(_Having, true);
    // A failure here is shown and stops the loading indicator, but the second formula generation
    // below still runs.
    MyException.FW.Interface.IRetourAvecErreur lResultatTMP = GenerateurFormuleReportHelper.GenererToutesLesFormulesChampsModeles(_Recuperateur, true, _ReportBuilder);
    if (!lResultatTMP.IsOperationReussie)
    {
      IsLoading = false;
      Prompt.ShowRetourAvecErreur(lResultatTMP, string.Empty);
    }
    // Fills the collector using the filters just built and the spreadsheet's current active cell.
    lResultatTMP = GenerateurFormuleReportHelper.GenererToutesLesFormules_AvecRemplirRecuperateur(_ReportBuilder, _Recuperateur, lGestionUtilisateur, lUtilisateurConnecte, _Where, _Having, true, _TableurBase, _TableurBase.GetCelluleActiveAvanced());
    if (!lResultatTMP.IsOperationReussie)
    {
      IsLoading = false;
      Prompt.ShowRetourAvecErreur(lResultatTMP, string.Empty);
    }
  }

  protected override void Calculer()
  {
    base.Calculer();
    // The zoom fields come from the execution, while the active calculated fields come from the
    // model complement. That complement is loaded into the manager before it is read.
    List<ChampBase> lChampsSelected = _ExecutionSource.GetChampsZoom(Modele).ToList();
    ComplementModele lComplement = _ReportBuilder.Source.GetComplementModele(Modele);
    ((ManagerProjetBuilderBase)_ManagerConfiguration).ChargerComplementModele(lComplement, _ReportBuilder.Source.GetSource());
    List<ChampCalculed> lChampsCalculedSelected = lComplement.MesChampsCalculed.ChampsCalculed.Where((ChampCalculed pX) => pX.Actif).ToList();
    List<ChampBase> lChampsForViewModel = new List<ChampBase>();
    // A field with a parent adds that parent once, checked against the whole tree already built. A
    // field without a parent is added directly outside multi-report mode. In multi-report mode,
    // group fields are added whenever the first branch does not apply.
    foreach (ChampBase lItemChampBaseTMP in lChampsSelected)
    {
      if (lItemChampBaseTMP.Parent != null && !lChampsForViewModel.EnumererArbreChamp().Contains(lItemChampBaseTMP.Parent))
      {
        lChampsForViewModel.Add(lItemChampBaseTMP.Parent);
      }
      else if (lItemChampBaseTMP.Parent == null && !_ExecutionSource.IsExecutionMultiReport)
      {
        lChampsForViewModel.Add(lItemChampBaseTMP);
      }
      else if (_ExecutionSource.IsExecutionMultiReport && lItemChampBaseTMP is ChampGroupe)
      {
        lChampsForViewModel.Add(lItemChampBaseTMP);
      }
    }
    _ChampsDuZoom = GetChampsZoom(lChampsForViewModel);
    _ChampsCalculedDuZoom = GetChampsZoom(lChampsCalculedSelected);
    OnPropertyChanged(_ChampsDuZoomName);
    OnPropertyChanged(_ChampsCalculedDuZoomName);
    // Used fields are ticked before the groups are opened, and they are ticked again in Finaliser
    // on the first pass.
    CocherChampsUtilised(_ChampsUtilised);
    foreach (SelectedChampGroupeVM lItemCategorieTMP in _ChampsDuZoom.OfType<SelectedChampGroupeVM>())
    {
      OuvrirGroupe(lItemCategorieTMP);
    }
    // For MySystem models that are not preloaded, the column list becomes the formula labels of
    // every field node in the tree.
    if (Modele.IsModeleMySystem && Modele.IsModeleFichierSansChargement)
    {
      base.Colonnes = (from x_Champ in _ChampsDuZoom.EnumererArbre().OfType<SelectedChampVM>()
                       select x_Champ.ObjetBinded.LibellePourFormule(_ReportBuilder)).ToList();
    }
  }

  protected override void Finaliser()
  {
    base.Finaliser();
    // The zoom report is generated only once per view; later refreshes only ask for a column
    // refresh.
    if (!_IsInitialized)
    {
      _ReportZoom = GenererReportZoom();
      CocherChampsUtilised(_ChampsUtilised);
      _IsInitialized = true;
    }
    OnDemandeRafraichissementColonnes();
  }

  protected override RetourAvecErreur<string> GenererRequeteZoom(IReadOnlyCollection<Champ> p_Champ)
  {
    // Only MySystem executions build a query; every other execution gets an empty string.
    if (_ExecutionSource.IsExecutionMySystem)
    {
      Modele lModele = (Modele)Modele;
      List<IFormuleExecutionBI<Champ>> lChampUtilisesTMP = p_Champ.Select<Champ, IFormuleExecutionBI<Champ>>((Champ x_Fme) => (IFormuleExecutionBI<Champ>)x_Fme).ToList();
      // The preparation is kept in a field because GenererEnregistrements reuses its fields in the
      // multi-request branch.
      _Preparation = PreparateurMoteurSQL.PreparerGenererListeEnregistrementSourceOuDW(Modele, lModele, lChampUtilisesTMP, _Where, _Having, false, EnumTypeExecution.Affichage, false);
      ExecutionZoomMySystem? lExecutionZoomMySystem = _ExecutionSource as ExecutionZoomMySystem;
      // File models that are not preloaded first need a file manager. The requester parameter is
      // then chosen by requester type, and an unknown type throws. The result is an empty query
      // string.
      if (Modele.IsModeleFichierSansChargement)
      {
        IRetourAvecErreur lResultatTMP = _ReportBuilder.GenererGestionnaireFichier();
        if (!lResultatTMP.IsOperationReussie)
        {
          return new RetourAvecErreur<string>(lResultatTMP);
        }
        if (lExecutionZoomMySystem != null)
        {
          ModeleFichier lModeleFichier = (ModeleFichier)lModele;
          IParametreRequeteur lParamTMP;
          if (lModele.TypeRequeteur == MyKernel.BI.BI.MyEnum.EnumTypeRequeteur.Texte)
          {
            IdentifiantConnexion lIdCon = null;
            // A connection identifier is passed only for local files with an absolute path;
            // relative paths and other access types pass null.
            if (lModeleFichier.Configuration.AccesFichier is AccesLocal lAccesLocal && !lAccesLocal.IsCheminFichierRelatif())
            {
              lIdCon = lModeleFichier.GetProjet()?.IdentifiantConnexion;
            }
            lParamTMP = new ParametreRequeteurTexte(lIdCon, lModeleFichier, _Preparation.ChampUtilises.Select((IFormuleExecutionBI<Champ> x_Fme) => (Champ)x_Fme), _ReportBuilder.Gestionnaire);
          }
          else if (lModele.TypeRequeteur == MyKernel.BI.BI.MyEnum.EnumTypeRequeteur.Excel)
          {
            IdentifiantConnexion lIdCon = null;
            if (lModeleFichier.Configuration.AccesFichier is AccesLocal lAccesLocal && !lAccesLocal.IsCheminFichierRelatif())
            {
              lIdCon = lModeleFichier.GetProjet()?.IdentifiantConnexion;
            }
            lParamTMP = new ParametreRequeteurExcel(lIdCon, lModeleFichier, _Preparation.ChampUtilises.Select((IFormuleExecutionBI<Champ> x_Fme) => (Champ)x_Fme), _ReportBuilder.Gestionnaire);
          }
          else if (lModele.TypeRequeteur == MyKernel.BI.BI.MyEnum.EnumTypeRequeteur.WebService)
          {
            lParamTMP = new ParametreRequeteurWebService(lModeleFichier, _Preparation.ChampUtilises.Select((IFormuleExecutionBI<Champ> x_Fme) => (Champ)x_Fme));
          }
          else
          {
            throw new InterneException("Cas non prévu");
          }

          lResultatTMP = lExecutionZoomMySystem.InitialiserRequete(lParamTMP);
          if (!lResultatTMP.IsOperationReussie)
          {
            return new RetourAvecErreur<string>(lResultatTMP);
          }
        }
        return RetourAvecErreurHelper.Create<string>(string.Empty);
      }
      // For database models the display connection is used. First throws if the connection lists
      // no database, and with no connection both values stay null.
      EnumTypeExecution lTypeExec = EnumTypeExecution.Affichage;
      BaseDeDonnee? lBaseDeDonnee = null;
      ConnexionBaseDeDonnee? lConn = lModele.GetConnexionBaseDeDonneeModele(lTypeExec);
      if (lConn != null)
      {
        lBaseDeDonnee = lConn.BaseDeDonnees.First();
      }
      string pRequete = string.Empty;
      // The connection is loaded before the SQL is generated, and the generated text is what the
      // requester is initialised with. It is passed with a zero TimeSpan and a stop-on-error flag
      // taken from the execution type.
      if (lExecutionZoomMySystem != null)
      {
        IRetourAvecErreur lResultatTMP = lExecutionZoomMySystem.PersistanceProjet.GetPersistance().ChargerConnexion(lConn, true);
        if (!lResultatTMP.IsOperationReussie)
        {
          return new RetourAvecErreur<string>(lResultatTMP);
        }
        RetourAvecErreur<string> lRetourAvecErreur = GenerateurListeEnregistrementKernel.GenererRequeteSQL(lConn, lBaseDeDonnee, _Preparation, _Where, _Having, lModele.IsDistinct, false, true, lTypeExec);
        if (!lRetourAvecErreur.IsOperationReussie)
        {
          return lRetourAvecErreur;
        }
        pRequete = lRetourAvecErreur.Retour;
        lResultatTMP = lExecutionZoomMySystem.InitialiserRequete(new ParametreRequeteurSQL(pRequete, lConn, lBaseDeDonnee, _Preparation.ChampCalculeTelbeZa, TimeSpan.Zero, TypeExecutionHelper.IsArreterSelectSiErreur(lTypeExec)));
        if (!lResultatTMP.IsOperationReussie)
        {
          return new RetourAvecErreur<string>(lResultatTMP);
        }
      }
      // Returns the SQL text, or an empty string when the execution is not a MySystem zoom.
      return RetourAvecErreurHelper.Create(pRequete);
    }
    return RetourAvecErreurHelper.Create<string>(string.Empty);
  }

  protected override IReadOnlyCollection<Champ> GetChampRequete()
  {
    // The query fields cover both the initial tables from the constructor and the tables added by
    // the zoom.
    return _ExecutionSource.GetChampsDesTables(Modele, _TablesInitiales.Concat(_TablesZoom).ToList(), null).OfType<Champ>().ToList();
  }

  protected override RetourAvecErreur<IEnumerable<Enregistrement>> GenererEnregistrements(ExecutionZoomBase p_ExecutionZoom, IModeleSource p_Modele, FiltreGroupe p_Where, FiltreGroupe p_Having, IReadOnlyCollection<Champ> p_Champ)
  {
    // Multi-report mode keeps only report fields and builds fresh WHERE and HAVING filters from
    // the report, rather than using _Where and _Having. It records the row count on the execution.
    if (p_ExecutionZoom.IsExecutionMultiReport)
    {
      List<IFormuleExecutionBI<Champ>> lChampUtilisesTMP = p_Champ.OfType<ChampReport>().Select<ChampReport, IFormuleExecutionBI<Champ>>((ChampReport x_Champ) => (IFormuleExecutionBI<Champ>)x_Champ).ToList();
      FiltreGroupe lFiltreWhereTMP = new FiltreGroupe("WHERE", null);
      _ReportBuilder.RemplirFiltreWherePourExecution(lFiltreWhereTMP, true, _ReportBuilder.Source.GetGestionUtilisateurs(), _ReportBuilder.Source.GetUtilisateurLogged());
      FiltreGroupe lFiltreHavingTMP = new FiltreGroupe("WHERE", null);
      _ReportBuilder.RemplirFiltreHavingPourExecution(lFiltreHavingTMP, true);
      List<RetourAvecListErreur<Enregistrement>> lLignes = GenerateurListeEnregistrementMultiReport.GenererListeEnregistrementMultiReport(_ReportBuilder, (ModeleMultiReport)p_Modele, lChampUtilisesTMP, lFiltreWhereTMP, lFiltreHavingTMP, false, false, _Recuperateur, null, null, IsAnnulationEnCours, _Preference.MaxAllowedMemory, false, null, null).Retour.ToList();
      ((ExecutionZoomMultiReport)p_ExecutionZoom).NombreLigneZoom = lLignes.Count;
      return RetourAvecErreurHelper.Create(MyToT(lLignes));
    }
    // Multi-request sources use the fields prepared in GenererRequeteZoom instead of p_Champ, so
    // that method must have run first. Non-MySystem executions fall through to the checks below.
    if (p_Modele.IsSourceMultiRequete && p_Modele is Modele lModeleSource)
    {
      ExecutionZoomMySystem? lExecutionZoomMySystem = p_ExecutionZoom as ExecutionZoomMySystem;
      if (lExecutionZoomMySystem != null)
      {
        BaseDeDonnee? lBaseDeDonnee = null;
        ConnexionBaseDeDonnee? lConnexion = lModeleSource.GetConnexionBaseDeDonneeModele(EnumTypeExecution.Affichage);
        if (lConnexion != null)
        {
          lBaseDeDonnee = lConnexion.BaseDeDonnees.First();
        }
        RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> lResultatMultiRequeteEtendueTMP = GenerateurListeEnregistrementMultiRequete.GenererListeEnregistrementMultiRequete(lModeleSource, lBaseDeDonnee, _Preparation.ChampUtilises, p_Where, p_Having, false, lConnexion, false, lExecutionZoomMySystem.Configuration, EnumTypeExecution.Affichage, IsAnnulationEnCours);
        if (!lResultatMultiRequeteEtendueTMP.IsOperationReussie)
        {
          return new RetourAvecErreur<IEnumerable<Enregistrement>>(lResultatMultiRequeteEtendueTMP);
        }
        return new RetourAvecErreur<IEnumerable<Enregistrement>>(MyToT(lResultatMultiRequeteEtendueTMP.Retour));
      }
    }
    // File models with a file execution are enumerated locally; the server configuration is null
    // when the manager chain is missing.
    if (p_Modele is ModeleFichier lModeleFichier && p_ExecutionZoom is ExecutionZoomFichier lExecutionZoomFichier)
    {
      return EnumererZoomSourceLocale(lModeleFichier, p_Champ, p_Where, p_Having, lExecutionZoomFichier, lExecutionZoomFichier.Gestionnaire?.Manager?.ConfigurationServeur);
    }
    return base.GenererEnregistrements(p_ExecutionZoom, p_Modele, p_Where, p_Having, p_Champ);
  }
}
