using App.Views;
using MyData.BI.Classe;
using MyData.RUI.VueModele.Interface;
using IxbeRix.RUI.VueModele;
using IxbeRix.RUI.VueModele.Interface;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using GalroVik.FW.Win.MyConsol;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Service.Helper;
using MyKernel.BI.Service.Requeteur;
using MyKernel.Engine.Moteur;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using static MyTranslation.FW.Traduction;

namespace MyData.RUI.VueModele;

/// <summary>
/// Classe de vue modèle pour ModeleBI.
/// </summary>
public partial class ConstructionModeleVM : ConstructionModeleDataFriendsVM, IModeleEtTableDWVM, IFiltreGestionOwnerLight, IDroppablePreview<IList<ChampBaseTableBaseVM>>, IDroppablePreview, IConteneurDroppablePosition, IConteneurDroppable, IConteneurDroppable<IList<ChampBaseTableBaseVM>>, IDroppablePreview<IList<ChampBaseDestinationBaseVM>>, IConteneurDroppable<IList<ChampBaseDestinationBaseVM>>
{
    #region Methodes

    /// <summary>
    /// Calcule le nombre d'enregistrements distincts de la jointure entre deux tables.
    /// </summary>
    /// <param name="connexion">connexion à lancer.</param>
    /// <param name="baseDeDonnee">base de donné à lancer.</param>
    /// <param name="jointure">Jointure à lancer.</param>
    /// <param name="tableSource">table source à lancer.</param>
    /// <param name="tableDest">Table de destination à lancer.</param>
    /// <returns>La valeur calculée, ou null en cas d'erreur.</returns>
    private string ObtenirValeurJointure(ConnexionBaseDeDonnee connexion, BaseDeDonnee baseDeDonnee, Jointure jointure, Table tableSource, Table tableDest)
    {
        PreparationMoteurSQL preparationMoteurSQL = new(false);
        // -1 is passed as the destination field index.
        preparationMoteurSQL.AddIndexChampDestDansRequete(-1);
        preparationMoteurSQL.AjouterTable(tableSource);
        preparationMoteurSQL.AjouterTable(tableDest);
        // The only selected field is a SQL count. The query therefore returns one value, the
        // number of rows the join yields.
        Champ champCountDistinct = ChampHelper.CreerChampCount(GenerateurIdentifiant.GenererIdentifiant<IChampBase>(ObjetBinded, true, "Count", true, null, 6), EnumCalcul.SQL, null);
        // The field is given this model as owner before its formulas are generated below.
        champCountDistinct.ChangeOwner(ObjetBinded, false);

        EnumTypeExecution typeExecution = EnumTypeExecution.AvecInhibition;
        // Formulas must be generated before the field is added to the select and the used-field
        // list. On failure the error is shown and null is returned, and no SQL is built.
        IRetourAvecErreur<IFormuleExecutionBI<IFormuleBI>> retourGenerationListeChampFormuleExecution = ExecutionHelper.GenererFormulesChampsCalculed(champCountDistinct, false, true, false, _ProjetDataDC.ObjetBinded, connexion.IsTraductionFonctionSQL, typeExecution);
        if (!retourGenerationListeChampFormuleExecution.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retourGenerationListeChampFormuleExecution, string.Empty);
            return null;
        }

        preparationMoteurSQL.AjouterChampDansSelect(champCountDistinct, champCountDistinct, typeExecution);
        // The field is also recorded as a used field, with the same translation flag and execution
        // type as the select.
        preparationMoteurSQL.AjouterChampUtilise(FabriqueFormuleExecution.CreerChampFormuleExecutionBI(champCountDistinct, false, true, ObjetBinded, connexion.IsTraductionFonctionSQL, typeExecution));

        preparationMoteurSQL.AjouterJointure(jointure);

        // Extra filters on the join are turned into formulas before SQL generation. A failure
        // stops the method here.
        RetourAvecErreur verifFiltreGroupe = ExecutionHelper.GenererFormuleFiltreGroupe(jointure.FiltresSupp, new ContainerGenerateurIdentifiantChamp(ObjetBinded), ObjetBinded, _ProjetDataDC.ObjetBinded, true, connexion.IsTraductionFonctionSQL, typeExecution);
        if (!verifFiltreGroupe.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(verifFiltreGroupe, string.Empty);
            return null;
        }

        // The engine gets only the two tables, the count field and this one join.
        MoteurSQL moteurSql = new(preparationMoteurSQL, connexion, baseDeDonnee, null, null, EnumTypeExecution.AvecInhibition);
        RetourAvecErreur<string> retour = moteurSql.GenererSQL(true, false, true);

        if (!retour.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retour, string.Empty);
            return null;
        }

        using RequeteurClientSQL requeteurClientSql = new(_ProjetDataDC.GetSourceProjetClient().Configuration, null);
        // The timeout comes from the bound model. Whether to stop on a select error is decided by
        // the execution type.
        RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> retourDonnee = GenerateurListeEnregistrementKernel.GenererListeEnregistrementUneRequeteSansCalculateur(retour.Retour, connexion, baseDeDonnee, requeteurClientSql, ObjetBinded.GetTimeOut(), typeExecution.IsArreterSelectSiErreur());

        if (!retourDonnee.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retourDonnee, string.Empty);
            return null;
        }

        // Reads the first cell of the first record in the first result set. The query selects a
        // single count-distinct field, so that cell holds the count.
        return retourDonnee.Retour.First().Retour[0].ToString();
    }

    #region SupprimerJointureLienCommand

    /// <summary>
    /// Command de suppression de la jointure sélectionnée.
    /// </summary>
    public ICommand SupprimerJointureLienCommand
    {
        get
        {
            // DelegateCommand<bool>: the parameter chooses between virtual links (true) and joins
            // (false). It is used by both CanExecute and Execute.
            return UndoCommand ??= new DelegateCommand<bool>(SupprimerJointureLien, CanSupprimerJointureLien);
        }
    }

    /// <summary>
    /// Permet de savoir si la commande est executable.
    /// </summary>
    /// <returns>True si la commande peut être executée, False autrement.</returns>
    private bool CanSupprimerJointureLien(bool isLienVirtuel)
    {
        if (IsVerrouilled)
        {
            return false;
        }

        // The command stays disabled while the model is locked, or when no join matches the
        // requested kind.
        return JointuresVM.Any(j => IsLienVirtuelOuJointureSimple(j, isLienVirtuel));
    }

    /// <summary>
    /// Action de l'événement de la commande SupprimerJointureCommand.
    /// </summary>
    private void SupprimerJointureLien(bool isLienVirtuel)
    {
        List<JointureVM> filtreJointure = JointuresVM.Where(j => IsLienVirtuelOuJointureSimple(j, isLienVirtuel)).ToList();
        // The preference flag skips the prompt. When it is set, the deletion goes ahead with no
        // confirmation.
        bool isConfirmation = !GetPreferenceData().IsMessageSuppressionElement;

        if (!isConfirmation)
        {
            string message;
            if (isLienVirtuel)
            {
                // Plural wording is used when more than one element will be deleted.
                message = filtreJointure.Count > 1 ?
                        rs_VoulezSupprimerLiensVirtuelsSelectionnes :
                        rs_VoulezVousSupprimerLienVirtuelSelectionne;
            }
            else
            {
                message = filtreJointure.Count > 1 ?
                          rs_VoulezSupprimerJointuresSelectionnes :
                          rs_VoulezVousSupprimerJointureSelectionne;
            }

            bool dontShowAgain = false;
            // dontShowAgain is kept only when the user answers Yes. A No leaves the preference
            // unchanged.
            isConfirmation = EnumDialogResult.Yes == Prompt.ShowMessageWithCheckBox(message, EnumCustomDialogIcons.Question, ref dontShowAgain, rs_NePlusAfficherCeMessage, EnumBoutonsDialog.YesNo);
            if (isConfirmation && dontShowAgain)
            {
                // The new preference is saved right away, so it lasts beyond this session.
                GetPreferenceData().IsMessageSuppressionElement = false;
                ProjetDataDC.DataDC.ManagerConfigurationDataVM.PreferenceModeleIhmConfiguration.EnregistrerPreference();
            }
        }

        if (isConfirmation)
        {
            // The join list goes in the third or fourth argument depending on whether links or
            // joins are being deleted.
            DeleteTablesAction undoRedo = isLienVirtuel ?
                                         new DeleteTablesAction(this, null, null, filtreJointure) :
                                         new DeleteTablesAction(this, null, filtreJointure, null);
            // JointuresPropertyName2 is raised on do and on undo, so the views refresh.
            undoRedo.AjouterPropertyChanged(this, JointuresPropertyName2);
            // The action is added to history and run in one step, so it can be undone.
            _UndoRedoManagerData.AjouterEtDo(undoRedo);
        }
    }

    #endregion SupprimerJointureLienCommand

    #region ConvertirJointureLienVirtuelCommand

    /// <summary>
    /// Command de conversion de la jointure sélectionnée en jointure virtuelle.
    /// </summary>
    public ICommand ConvertirJointureLienVirtuelCommand
    {
        get
        {
            return RedoCommand ??= new DelegateCommand<bool>(ConvertirJointureLienVirtuel, CanConvertirJointureLienVirtuel);
        }
    }

    /// <summary>
    /// Permet de savoir si la commande est executable.
    /// </summary>
    /// <returns>True si la commande peut être executée, False autrement.</returns>
    private bool CanConvertirJointureLienVirtuel(bool isLienVirtuel)
    {
        // Under a commercial licence, conversion is blocked as soon as any join is not a
        // propagation.
        if (ObjetBinded.InfoExtension.IsLicenceCommerciale)
        {
            if (JointuresVM.Any(j => !j.IsFiltreJointureGered))
            {
                return false;
            }
        }

        // Turning joins into virtual links is refused if any join has a filter or a custom
        // formula. These would not survive as a link.
        if (!isLienVirtuel)
        {
            foreach (JointureVM jointure in JointuresVM)
            {
                if (jointure.HasFiltre || jointure.ObjetBinded.IsFormule1Perso || jointure.ObjetBinded.IsFormule2Perso)
                {
                    return false;
                }
            }
        }

        // The candidates are of the opposite kind to isLienVirtuel, since these are the elements
        // to be converted.
        return !IsVerrouilled && JointuresVM.Any(j => IsLienVirtuelOuJointureSimple(j, !isLienVirtuel));
    }

    /// <summary>
    /// Action de l'événement de la commande ConvertirJointureLienVirtuelCommand.
    /// </summary>
    private void ConvertirJointureLienVirtuel(bool isLienVirtuel)
    {
        // Conversion is a single composite action, so undo restores every converted element
        // together.
        UndoRedoComposite jointureConvertirLienVirtuel = JointureTypeAction.OperationConvertirLienVirtuel(this, isLienVirtuel);
        jointureConvertirLienVirtuel.AjouterPropertyChanged(this, ConvertedLinksPropertyName);
        jointureConvertirLienVirtuel.AjouterPropertyChanged(this, LiensPropertyName);
        _UndoRedoManagerData.AjouterEtDo(jointureConvertirLienVirtuel);
    }

    #endregion ConvertirJointureLienVirtuelCommand

    #region VoirLiensVirtuelsCommand

    /// <summary>
    /// Commande d'affichage des liens virtuels existants.
    /// </summary>
    public ICommand VoirLiensVirtuelsCommand
    {
        get { return SaveCommand ??= new DelegateCommand(VoirLiensVirtuels, CanVoirLiensVirtuels); }
    }

    /// <summary>
    /// Permet de savoir si la commande est executable.
    /// </summary>
    /// <returns>True si la commande peut être executée, False autrement.</returns>
    private bool CanVoirLiensVirtuels()
    {
        // Enabled only when the model has at least one query.
        return Requetes.Any();
    }

    /// <summary>
    /// Execute la commande correspondante.
    /// </summary>
    private void VoirLiensVirtuels()
    {
        WindowManager.ShowWindow(new ChampDestinationMappingWindow(this), null, true, true);
    }

    #endregion VoirLiensVirtuelsCommand

    #region JointureSimpleCommand

    /// <summary>
    /// Commande de passage des jointures en mode simple.
    /// </summary>
    public ICommand JointureSimpleCommand
    {
        get
        {
            return CloseCommand ??= new DelegateCommand(ExecuteJointureSimple, CanModifierJointure);
        }
    }

    /// <summary>
    /// Execute la commande correspondante.
    /// </summary>
    private void ExecuteJointureSimple()
    {
        ChangerTypeJointures(EnumJointure.Simple, rs_JointureSimpleUnElement, rs_JointureSimplePlusieursElements);
    }

    /// <summary>
    /// Change le type de la ou des jointures sélectionnées.
    /// </summary>
    /// <param name="typeJointure">Le type de jointure à attribier.</param>
    /// <param name="messageUn">Le message si une seule jointure est affectée.</param>
    /// <param name="messageMultiple">Le message si plusieurs jointures sont affectées.</param>
    private void ChangerTypeJointures(EnumJointure typeJointure, string messageUn, string messageMultiple)
    {
        // Only joins whose Type is above zero are changed.
        List<JointureVM> listeJointure = JointuresVM.Where(j => j.Type > 0).ToList();
        // The undo description uses the plural message when more than one join is changed.
        string description = listeJointure.Count > 1 ? messageMultiple : messageUn;
        // Each join keeps its own previous type, so undo restores mixed types one by one.
        UndoRedoComposite undoRedoComposite = new(listeJointure.Select(jointure => new ChangerPropriete<JointureVM, EnumJointure>(jointure, (j, p) => j.Type = p, jointure.Type, typeJointure, description)), description);
        _UndoRedoManagerData.AjouterEtDo(undoRedoComposite);
    }

    /// <summary>
    /// Permet de savoir si la commande est executable.
    /// </summary>
    /// <returns>True si la commande peut être executée, False autrement.</returns>
    private bool CanModifierJointure()
    {
        // Under a commercial licence, any join that is not a propagation blocks type changes.
        if (ObjetBinded.InfoExtension.IsLicenceCommerciale)
        {
            if (JointuresVM.Any(j => !j.IsFiltreJointureGered))
            {
                return false;
            }
        }

        // Needs an editable model (not a file model and not locked), at least one join that is not
        // simple, and modify rights that take sharing into account.
        return !IsModeleFichier && !IsVerrouilled && JointuresVM.Any(j => j.Type != EnumJointure.Simple) && DroitChecker.PeutModifier(ItemModeleDataVM.DroitUtilisateurLogued, ProjetDataDC.ObtenirPartages(this));
    }

    /// <summary>
    /// Permet de savoir les jointures ont bien le type simple.
    /// </summary>
    public bool AreJointuresSimples
    {
        get
        {
            // False when there are no joins, even though All alone would return true.
            return JointuresVM.All(j => j.Type == EnumJointure.Simple) && JointuresVM.Any();
        }
    }
    #endregion JointureSimpleCommand

    #region JointureGaucheCommand

    /// <summary>
    /// Commande de passage des jointures en mode gauche.
    /// </summary>
    public ICommand JointureGaucheCommand
    {
        get { return OpenCommand ??= new DelegateCommand(ExecuteJointureGauche, CanModifierJointure); }
    }

    /// <summary>
    /// Action de l'événement de la commande JointureGaucheCommand.
    /// </summary>
    private void ExecuteJointureGauche()
    {
        ChangerTypeJointures(EnumJointure.Gauche, rs_JointureGaucheUnElement, rs_JointureGauchePlusieursElements);
    }

    /// <summary>
    /// Permet de savoir les jointures ont bien le type gauche.
    /// </summary>
    public bool AreJointuresGauche
    {
        get
        {
            // Same empty-list rule as AreJointuresSimples.
            return JointuresVM.All(j => j.Type == EnumJointure.Gauche) && JointuresVM.Any();
        }
    }
    #endregion JointureGaucheCommand

    #region JointureDroiteCommand

    /// <summary>
    /// Commande de passage des jointures en mode droite.
    /// </summary>
    public ICommand JointureDroiteCommand
    {
        get
        {
            return NewCommand ??= new DelegateCommand(ExecuteJointureDroite, CanModifierJointure);
        }
    }

    /// <summary>
    /// Action de l'événement de la commande JointureDroiteCommand.
    /// </summary>
    private void ExecuteJointureDroite()
    {
        ChangerTypeJointures(EnumJointure.Droite, rs_JointureDroiteUnElement, rs_JointureDroitePlusieursElements);
    }

    /// <summary>
    /// Permet de savoir les jointures ont bien le type droite.
    /// </summary>
    public bool AreJointuresDroite
    {
        get
        {
            // Same empty-list rule as AreJointuresSimples.
            return JointuresVM.All(j => j.Type == EnumJointure.Droite) && JointuresVM.Any();
        }
    }
    #endregion JointureDroiteCommand

    #region JointureTotaleCommand

    /// <summary>
    /// Commande de passage des jointures en mode totale.
    /// </summary>
    public ICommand JointureTotaleCommand
    {
        get
        {
            return DeleteRequeteCommand ??= new DelegateCommand(ExecuteJointureTotale, CanModifierJointure);
        }
    }

    /// <summary>
    /// Action de l'événement de la commande JointureTotaleCommand.
    /// </summary>
    private void ExecuteJointureTotale()
    {
        ChangerTypeJointures(EnumJointure.Totale, rs_JointureTotaleUnElement, rs_JointureTotalePlusieursElements);
    }

    /// <summary>
    /// Permet de savoir les jointures ont bien le type totale.
    /// </summary>
    public bool AreJointuresTotale
    {
        get
        {
            // Same empty-list rule as AreJointuresSimples.
            return JointuresVM.All(j => j.Type == EnumJointure.Totale) && JointuresVM.Any();
        }
    }
    #endregion JointureTotaleCommand

    #region RenommerCommand

    /// <summary>
    /// Commande de renommage du champ de destination sélectionné.
    /// </summary>
    public ICommand RenommerCommand
    {
        get { return EditRequeteCommand ??= new DelegateCommand(DebuterRenommage, () => BesoinChampsSelectedCanExecute(true)); }
    }

    /// <summary>
    /// Action de l'événement de la commande RenommerCommand.
    /// </summary>
    private void DebuterRenommage()
    {
        // Only the first selected destination field enters edit mode. If none is selected, nothing
        // happens.
        ChampBaseDestinationBaseVM champ = SelecteurChamps.SelectedItems.FirstOrDefault();
        if (champ != null)
        {
            champ.IsInEdition = true;
        }
    }

    #endregion RenommerCommand

    #region LibererSelectionCommand

    /// <summary>
    /// Commande de libération des tables sélectionnées.
    /// </summary>
    public ICommand LibererSelectionCommand
    {
        get
        {
            return ApplyRuleCommand ??= new DelegateCommand(LibererSelection, CanModifierSelectionTables);
        }
    }

    /// <summary>
    /// Permet de savoir si la commande est executable.
    /// </summary>
    private bool CanModifierSelectionTables()
    {
        if (!IsModeleFichier && !IsVerrouilled)
        {
            // Anchored tables in the selection must not be dimensions. If no selected table is
            // anchored, All over the empty set returns true.
            return TablesVMSelected.Where(t => t.IsAncree).All(t => !t.IsDimension);
        }
        return false;
    }

    /// <summary>
    /// Execute la commande correspondante.
    /// </summary>
    private void LibererSelection()
    {
        List<UndoRedoBase> undos = [];
        if (TablesVMSelected.Any(t => t.IsAncree))
        {
            // If any selected table is anchored, this pass only clears anchors; the dimension flag
            // is left for a later run of the command.
            undos.AddRange(TablesVMSelected.Where(t => t.IsAncree).Select(t => new ChangerPropriete<TableVM, bool>(t, (tableVM, isAncree) => tableVM.IsAncree = isAncree, t.IsAncree, false, LibererLibelle)));
        }
        else
        {
            // Reached only when no selected table is anchored: tables that are not dimensions get
            // IsDimension set to true.
            foreach (TableVM table in TablesVMSelected.Where(t => !t.IsDimension))
            {
                undos.Add(new ChangerPropriete<TableVM, bool>(table, static (tableVM, isDimension) => tableVM.IsDimension = isDimension, table.IsDimension, true, LibererLibelle));
            }
        }
        // The label counts tables whose IsDimension is true after the changes have run. Example:
        // with one anchored table selected, that table loses its anchor and no table is a
        // dimension, so the count is 0 and LibererLibelle is used.
        UndoRedoComposite undoRedo = new(undos, TablesVMSelected.Count(t => t.IsDimension) == 1 ? string.Format(rs_LibererTableX, TablesVMSelected.First(t => t.IsDimension).Nom) : LibererLibelle);
        _UndoRedoManagerData.AjouterEtDo(undoRedo);
    }

    /// <summary>
    /// Retourne le libellé de la commande.
    /// </summary>
    public string LibererLibelle
    {
        get
        {
            // "All" wording is used when every selected table shares the flag. An empty selection
            // also gives "all".
            if (TablesVMSelected.All(t => t.IsAncree) || TablesVMSelected.All(t => t.IsDimension))
            {
                return rs_LibererTout;
            }
            return rs_LibererSelection;
        }
    }
    #endregion LibererSelectionCommand

    #region AncrerSelectionCommand

    /// <summary>
    /// Commande pour ancrer la sélection.
    /// </summary>
    public ICommand AncrerSelectionCommand
    {
        get { return ToggleVisibilityCommand ??= new DelegateCommand(AncrerSelection, CanModifierSelectionTables); }
    }

    /// <summary>
    /// Exécute la commande correspondante.
    /// </summary>
    private void AncrerSelection()
    {
        List<UndoRedoBase> undos = [];
        // Any selected table that is not a dimension gets IsDimension set to true first. Anchors
        // are handled only when every selected table is already a dimension.
        if (TablesVMSelected.Any(t => !t.IsDimension))
        {
            undos.AddRange(TablesVMSelected.Where(t => !t.IsDimension).Select(t => new ChangerPropriete<TableVM, bool>(t, (tableVM, isDimension) => tableVM.IsDimension = isDimension, t.IsDimension, true, AncrerLibelle)));
        }
        else
        {
            // Each ChangerPropriete records the current value as the old value and false as the
            // new one.
            foreach (TableVM table in TablesVMSelected.Where(t => !t.IsAncree))
            {
                undos.Add(new ChangerPropriete<TableVM, bool>(table, static (tableVM, isAncee) => tableVM.IsAncree = isAncee, table.IsAncree, false, AncrerLibelle));
            }
        }
        // The label counts anchored tables after the changes have run. With exactly one, it is
        // formatted with that table's name; otherwise AncrerLibelle is used.
        UndoRedoComposite undoRedo = new(undos, TablesVMSelected.Count(t => t.IsAncree) == 1 ? string.Format(rs_AncrerTableX, TablesVMSelected.First(t => t.IsAncree).Nom) : AncrerLibelle);
        _UndoRedoManagerData.AjouterEtDo(undoRedo);
    }

    /// <summary>
    /// Retourne le libellé de la commande.
    /// </summary>
    public string AncrerLibelle
    {
        get
        {
            // "All" wording is used when every selected table shares the flag. An empty selection
            // also gives "all".
            if (TablesVMSelected.All(t => t.IsDimension) || TablesVMSelected.All(t => t.IsAncree))
            {
                return rs_AncrerTout;
            }
            return rs_AncrerSelection;
        }
    }
    #endregion AncrerSelectionCommand

    #endregion Methodes
}
