/*
 * Applies one property edit, made in a single model editor, to one or more ETL models as an
 * undoable action, and restores the earlier values on undo. The constructor snapshots each model
 * by cloning its bound object, then registers sub-actions for renaming, load type changes and DW
 * properties. InternalDo copies the editor's values onto each model, where a null editor field
 * leaves the matching property untouched. It also pushes a new SQL table name to the DW tables of
 * other models that use the model as their source. InternalUnDo pairs each model with its snapshot
 * by index to put the old values back, and the post-do and post-undo hooks refresh the project's
 * construction model and notify listeners.
 */
using MyCore.FW.Helper;
using MyData.BI.BI.Classe;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using MyDatabase.Interface.Exceptions;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyPersistance.FW.Exceptions;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class ModelesEditUndoRedo : UndoRedoBase
{
    /// <summary>
    /// Editor view model holding the values to apply. Nullable fields on it mean "leave as is", so
    /// most steps in InternalDo check for null before comparing.
    /// </summary>
    private readonly ModeleEtlEditVM _modeleOrigine;
    /// <summary>
    /// Project used to build rename commands, to scan every item for DW tables that reference an
    /// edited model, and to refresh the construction model after do and undo.
    /// </summary>
    private readonly ProjetDataDC _projet;
    /// <summary>
    /// Models being edited. InternalUnDo reads this list by index alongside modelesavant, so its
    /// order and count must not change after construction.
    /// </summary>
    private readonly List<ItemModeleDataVM> _modeles;
    /// <summary>
    /// Deep copies of each model's bound object, taken in the constructor in the same order as
    /// _modeles. Entry i is the undo state for _modeles[i], and InternalDo also looks a copy up by
    /// Identifiant to compare insertion modes.
    /// </summary>
    private readonly List<Modele> modelesavant;
    public ModelesEditUndoRedo(ModeleEtlEditVM pModele, ProjetDataDC projet, List<ItemModeleDataVM> pListeModele) : base()
    {
        this._modeleOrigine = pModele;
        this._projet = projet;
        this._modeles = pListeModele;
        // The snapshot is taken before any sub-action is registered. It therefore holds the values
        // from the moment this action is built, and undo restores that state.
        this.modelesavant = this._modeles.Select(item => MyKernel.BI.BI.Helper.Cloneur.Cloner(item.ObjetBinded)).ToList();
        // mise à jour le nom si besoins.
        if (!this._modeleOrigine.IsPlusieursModelesSelected)
        {
            // Renaming runs only when a single model is selected. Each model whose name differs
            // from the edited name gets its own rename command from the project as a sub-action.
            foreach (var item in this._modeles)
            {
                if (item.Nom != this._modeleOrigine.Nom)
                {
                    this.AddSousAction(projet.RenommerModeleCmd((IItemProjetVM<ItemProjetBase>)item, this._modeleOrigine.Nom));
                }
            }
        }
        // A null NommableChargementETL means the load type was not set in the editor, so no load
        // type sub-action is created. Otherwise only the models whose current load type differs
        // get one.
        if (this._modeleOrigine.NommableChargementETL != null)
        {
            foreach (var item in this._modeles)
            {
                if (item.ChargementETL != this._modeleOrigine.NommableChargementETL.Valeur)
                {
                    this.AddSousAction(new ChangementChargementETLAction(projet, item, this._modeleOrigine.NommableChargementETL.Valeur));
                }
            }
        }
        // The property action covers only the models whose destination is DW. The lambda is handed
        // over unevaluated, so it reads the editor's selectors whenever the action calls it, not
        // at this point.
        ModelesPropertyAction command = new ModelesPropertyAction(projet, pListeModele.Where(item => item.ObjetBinded.IsDestinationDW).ToList(), () => this._modeleOrigine.SelectorPrincipal == this._modeleOrigine.SelectorPrincipalDW);
        // An action that reports it has nothing to change is dropped, so it never runs on do or
        // undo.
        if (command.IsUtile())
        {
            this.AddSousAction(command);
        }

    }


    /// <summary>
    /// Applies the editor's values to every model in turn. Each step writes only when the value
    /// differs, and nullable editor fields are skipped when null. For example, if IsFermerConnexion
    /// is null, the model keeps its setting. If it is true while the model holds false, a new
    /// ValeurHeritable(true) replaces the inherited value.
    /// </summary>
    protected override void InternalDo()
    {
        foreach (var modelevm in this._modeles)
        {
            // Every model in the edit is marked modified, even if none of its values change.
            modelevm.IsModified = true;
            Modele? modele = modelevm.ObjetBinded;
            if (this._modeleOrigine.Description != null && modele.Description != this._modeleOrigine.Description)
            {
                modele.Description = this._modeleOrigine.Description;
            }
            if (this._modeleOrigine.IsInclureSourceETL != null && modele.IsInclureSourceETL != this._modeleOrigine.IsInclureSourceETL)
            {
                modele.IsInclureSourceETL = (bool)this._modeleOrigine.IsInclureSourceETL;
            }

            // A new destination type recreates the destination object. The DW and CSV branches
            // below then cast the recreated object, so they use the new type.
            if (this._modeleOrigine.NommableDestination != null && modele.ConfigurationETL.DestinationETL.DestinationType != this._modeleOrigine.NommableDestination.Valeur)
            {
                modele.ConfigurationETL.CreerDestinationETL(this._modeleOrigine.NommableDestination.Valeur);
            }

            // Unlike most fields here, this flag has no null guard. It is compared and replaced
            // whenever it differs.
            if (modele.ConfigurationETL.IsTimeOutConnexion.Valeur != this._modeleOrigine.TimeoutVM.IsTimeOutDeLaConnexion)
            {
                {//uniquement lors des modifs ou l'on a changé le mode directement. => automatiquement en local dans ce cas.
                    modele.ConfigurationETL.IsTimeOutConnexion = new ValeurHeritable<bool>(this._modeleOrigine.TimeoutVM.IsTimeOutDeLaConnexion);
                }
            }

            if (this._modeleOrigine.IsFermerConnexion != null && modele.ConfigurationETL.IsFermerConnexion.Valeur != (bool)this._modeleOrigine.IsFermerConnexion)
            {
                modele.ConfigurationETL.IsFermerConnexion = new ValeurHeritable<bool>((bool)this._modeleOrigine.IsFermerConnexion);
            }

          
            if (this._modeleOrigine.IsTolererdErreurETL != null && modele.ConfigurationETL.IsTolererdErreurETL.Valeur != (bool)this._modeleOrigine.IsTolererdErreurETL)
            {
                modele.ConfigurationETL.IsTolererdErreurETL = new ValeurHeritable<bool>((bool)this._modeleOrigine.IsTolererdErreurETL);
            }

            #region DW
            // The cast assumes IsDestinationDW agrees with the runtime type of DestinationETL. If
            // they disagree, the cast throws InvalidCastException.
            if (modele.IsDestinationDW)
            {
                DestinationETLDW destinationDW = (DestinationETLDW)modele.ConfigurationETL.DestinationETL;
                if (this._modeleOrigine.IsConserverIndex != null && destinationDW.IsConserverIndex.Valeur != (bool)this._modeleOrigine.IsConserverIndex)
                {
                    {//uniquement lors des modifs ou l'on a changé le mode directement. => automatiquement en local dans ce cas.
                        destinationDW.IsConserverIndex = new ValeurHeritable<bool>((bool)this._modeleOrigine.IsConserverIndex);
                    }
                }
                if (this._modeleOrigine.NombreMultiLigne != null && destinationDW.NombreMultiLigne != (int)this._modeleOrigine.NombreMultiLigne)
                {
                    destinationDW.NombreMultiLigne = (int)this._modeleOrigine.NombreMultiLigne;
                }

            }
            #endregion
            #region CSV
            else //CSV
            {
                // CSV branch: the destination must be a DestinationETLCSV here, or the cast
                // throws.
                DestinationETLCSV destinationCSV = (DestinationETLCSV)modele.ConfigurationETL.DestinationETL;
                if (this._modeleOrigine.IsInclureLibelleCSV != null && destinationCSV.IsInclureLibelleCSV != (bool)this._modeleOrigine.IsInclureLibelleCSV)
                {
                    destinationCSV.IsInclureLibelleCSV = (bool)this._modeleOrigine.IsInclureLibelleCSV;
                }

                if (this._modeleOrigine.IsOptionSystem != null && destinationCSV.OptionRegionale.IsOptionSystem != (bool)this._modeleOrigine.IsOptionSystem)
                {
                    destinationCSV.OptionRegionale.IsOptionSystem = (bool)this._modeleOrigine.IsOptionSystem;
                }
                // From here to the date format, the delimiters and regional settings have no null
                // guard. Any differing editor value, null included, is written to the destination.
                if (destinationCSV.DelimiteurTexte != this._modeleOrigine.DelimiteurTexte)
                {
                    destinationCSV.DelimiteurTexte = this._modeleOrigine.DelimiteurTexte;
                }
                if (destinationCSV.DelimiteurCSV != this._modeleOrigine.DelimiteurCSV)
                {
                    destinationCSV.DelimiteurCSV = this._modeleOrigine.DelimiteurCSV;
                }
                if (destinationCSV.OptionRegionale.SeparateurDecimale != this._modeleOrigine.SeparateurDecimale)
                {
                    destinationCSV.OptionRegionale.SeparateurDecimale = this._modeleOrigine.SeparateurDecimale;
                }
                if (destinationCSV.OptionRegionale.SeparateurMillier != this._modeleOrigine.SeparateurMillier)
                {
                    destinationCSV.OptionRegionale.SeparateurMillier = this._modeleOrigine.SeparateurMillier;
                }
                if (destinationCSV.OptionRegionale.SeparateurDate != this._modeleOrigine.SeparateurDate)
                {
                    destinationCSV.OptionRegionale.SeparateurDate = this._modeleOrigine.SeparateurDate;
                }
                if (destinationCSV.OptionRegionale.FormatDate != this._modeleOrigine.FormatDate)
                {
                    destinationCSV.OptionRegionale.FormatDate = this._modeleOrigine.FormatDate;
                }

            }
            #endregion

            // The insertion mode is recreated rather than edited in place. The filter handling
            // further down reads the mode object as it stands after this step.
            if (this._modeleOrigine.NommableModeInsertion != null && modele.ConfigurationETL.ModeInsertion.Valeur.ModeInsertion != this._modeleOrigine.NommableModeInsertion.Valeur)
            {
                {//uniquement lors des modifs ou l'on a changé le mode directement. => automatiquement en local dans ce cas.
                    modele.ConfigurationETL.CreerModeInsertion(this._modeleOrigine.NommableModeInsertion.Valeur);
                }
            }

            // The timeout value is copied only when the connection timeout flag is off. When it is
            // on, the model's TimeOut stays as it was.
            if (!this._modeleOrigine.TimeoutVM.IsTimeOutDeLaConnexion && modele.ConfigurationETL.TimeOut.Valeur != this._modeleOrigine.TimeoutVM.TimeOut)
            {
                {//uniquement lors des modifs ou l'on a changé le mode directement. => automatiquement en local dans ce cas.
                    modele.ConfigurationETL.TimeOut = new ValeurHeritable<TimeSpan>(this._modeleOrigine.TimeoutVM.TimeOut);
                }
            }
            // The dynamic-name flag is always written as a new ValeurHeritable for DW models,
            // whether or not it changed.
            if (modele.IsDestinationDW)
            {
                ((DestinationETLDW)modele.ConfigurationETL.DestinationETL).IsNomTableSQLDynamique = new ValeurHeritable<bool>(this._modeleOrigine.IsNomTableSQLDynamique);
                // The table name is a per-model value, so it is set only when a single model is
                // being edited.
                if (!this._modeleOrigine.IsPlusieursModelesSelected)
                {
                    // An example: with the dynamic flag on and NomTableSQL empty, the name comes
                    // from GetNomTableSQLPAtern applied to the model name. With the flag off and
                    // NomTableSQL empty, newNomSQL is empty, and the check below skips the rename.
                    string newNomSQL = this._modeleOrigine.IsNomTableSQLDynamique && string.IsNullOrEmpty(this._modeleOrigine.NomTableSQL) ? this._modeleOrigine.GetNomTableSQLPAtern(this._modeleOrigine.Nom) : this._modeleOrigine.NomTableSQL;
                    if (!string.IsNullOrEmpty(newNomSQL) && modele.ConfigurationETL.GetNomTableSQL() != newNomSQL)
                    {
                        modele.ConfigurationETL.SetNomTableSQL(new ValeurHeritable<string>(newNomSQL));
                        // Searches every model in the project for DW tables whose source is this
                        // model. The Any check ensures a model is loaded with its connection only
                        // if it holds at least one such table.
                        foreach (ItemModeleDataVM modeleenglobe in ItemProjetHelper2.GetTousLesItems(this._projet.Liste).OfType<ItemModeleDataVM>())
                        {
                            if (modeleenglobe.ObjetBinded.Tables.OfType<TableDW>().Any(tableDW => tableDW.ModeleSource == modele))
                            {
                                // The enclosing model and its connection are loaded before its
                                // tables are renamed. The false argument is passed as the call's
                                // second parameter.
                                this._projet.GetCurrentProjetClient().ChargerModeleEtConnexion(modeleenglobe.ObjetBinded, false);
                                foreach (TableDW tableDW in modeleenglobe.ObjetBinded.Tables.OfType<TableDW>())
                                {
                                    if (tableDW.ModeleSource == modele)
                                    {
                                        tableDW.SetNomSQL(newNomSQL);
                                    }
                                }
                                // The enclosing model is marked modified because its tables now
                                // carry the new SQL name.
                                modeleenglobe.IsModified = true;
                            }
                        }
                    }
                }
            }
            else //destinationCSV mise à jour du chemin du fichier.
            {

                // For CSV models, the file path, the existing-file handling and the old file path
                // are always assigned, without the usual "only if different" check.
                DestinationETLCSV destinationCSV = (DestinationETLCSV)modele.ConfigurationETL.DestinationETL;
                string chemin = this._modeleOrigine.CheminDestinationCSV;
                // The extension check ignores case, so a path already ending in it in any case is
                // kept. A path like "out" becomes "out" followed by the CSV extension.
                if (!chemin.EndsWith(MyKernel.BI.BI.Constante.EXTENSION_CSV, StringComparison.InvariantCultureIgnoreCase))
                {
                    chemin += MyKernel.BI.BI.Constante.EXTENSION_CSV;
                }
                destinationCSV.CheminDestinationCSV = chemin;
                // NommableGestionFichierExistant is dereferenced without a null check, so the
                // editor must provide it whenever a CSV model is edited.
                destinationCSV.GestionFichierExistant = this._modeleOrigine.NommableGestionFichierExistant.Valeur;
                destinationCSV.PathAncienFichier = this._modeleOrigine.AncienFichier;
            }
            if (modele.IsReinitialiserETL != this._modeleOrigine.IsReinitialiserETL)
            {
                modele.IsReinitialiserETL = this._modeleOrigine.IsReinitialiserETL;
            }
            // Captured after the possible recreation of the mode above, so the filter steps below
            // act on the mode now in effect.
            ModeInsertionBase modeinsertion = modele.ConfigurationETL.ModeInsertion.Valeur;
            // The edited filter is copied only for a non-internal load to a CSV destination whose
            // insertion mode is not CreationNouvelleTable. Otherwise the filter is reset, but only
            // when the insertion mode differs from the snapshot, so an unchanged mode keeps its
            // filter. First throws if no snapshot has the model's identifier.
            if ((this._modeleOrigine.NommableChargementETL?.Valeur ?? modelevm.ChargementETL) != EnumChargementETL.Interne && modele.ConfigurationETL.DestinationETL.DestinationType == EnumDestinationType.CSV && modele.ConfigurationETL.ModeInsertion.Valeur.ModeInsertion != EnumModeInsertion.CreationNouvelleTable && this._modeleOrigine.FiltreModeInsertion != null)
            {
                // The editor's filter is copied into the mode's existing filter object rather than
                // replacing it.
                modeinsertion.FiltreETL.Copy(this._modeleOrigine.FiltreModeInsertion, CopyArgs.Defaut);
            }
            else if (this.modelesavant.First(item => item.Identifiant == modele.Identifiant).ConfigurationETL.ModeInsertion.Valeur.ModeInsertion != modeinsertion.ModeInsertion)
            {
                modeinsertion.FiltreETL.ReInitialiser();
            }

            // The reset day is applied only for the SupprLigneInsert mode, and only when the
            // effective load type is not internal.
            if (modele.ConfigurationETL.ModeInsertion.Valeur.ModeInsertion == EnumModeInsertion.SupprLigneInsert)
            {
                ModeInsertionSupprLigneInsert modSupInsert = (ModeInsertionSupprLigneInsert)modeinsertion;
                if ((this._modeleOrigine.NommableChargementETL?.Valeur ?? modelevm.ChargementETL) != EnumChargementETL.Interne)
                {
                    // An example: if Monday and Friday are selected, the flag becomes true and the
                    // day becomes Monday, the first selected entry in list order. If no day is
                    // selected, the flag becomes false and the stored day is left unchanged.
                    modSupInsert.IsJourReinitETL = this._modeleOrigine.ListJourSemaine.Any(item => item.IsSelected);
                    NommableValeurVM<DayOfWeek>? jourSelection = this._modeleOrigine.ListJourSemaine.FirstOrDefault(item => item.IsSelected);
                    if (jourSelection != null && modSupInsert.JourReinitETL != jourSelection.Valeur)
                    {
                        modSupInsert.JourReinitETL = jourSelection.Valeur;
                    }
                }
            }
            // REST-specific settings are copied whenever the model is a ModeleRest, without
            // comparing old and new values.
            if (modele is ModeleRest modelerest2)
            {
                // The connection string parameters are filled from the editor's connection string
                // through ConnectionStringHelper.
                ConnectionStringHelper.SetParametres(modelerest2.ParametresConnexionsString, this._modeleOrigine.ConnectionString);
                modelerest2.ComplementURL = this._modeleOrigine.ComplementURL;
                // The extra parameters are rebuilt from scratch. Only entries with a non-empty
                // label are kept, and each one is prepared by the editor before being added.
                modelerest2.ParametreSupplementaireConnecString.Clear();
                foreach (ParametreSupplementaireCDataVM parametre in this._modeleOrigine.ParametreSupplementaire)
                {
                    if (!StringHelper.IsStringNullOrEmpty(parametre.Libelle))
                    {
                        this._modeleOrigine.PreparerParametreSupplementaire(parametre.ObjetBinded);
                        modelerest2.ParametreSupplementaireConnecString.Add(parametre.ObjetBinded);
                    }
                }
                // Assigns the editor's RSD list to the model rather than copying its entries.
                modelerest2.ListRsd = this._modeleOrigine.RsdList;
                modelerest2.IsRsdModeAuto = this._modeleOrigine.IsRsdModeAuto;
                modelerest2.Format = this._modeleOrigine.SelectedTypeDonneeRest.Item;

                // The pagination type and all pagination parameters are copied as a group, so the
                // model matches the editor even for parameters the chosen type does not use.
                modelerest2.TypePagination = this._modeleOrigine.SelectedTypePaginationCData.Item;
                modelerest2.Pageoffsetparam = this._modeleOrigine.Pageoffsetparam;
                modelerest2.Pagenumberparam = this._modeleOrigine.Pagenumberparam;
                modelerest2.Pagesizeparam = this._modeleOrigine.Pagesizeparam;
                modelerest2.Pagesize = this._modeleOrigine.Pagesize;
                modelerest2.Pageurlpath = this._modeleOrigine.PageUrlPath;
                (modelevm.GetConstructionModele() as DestinationConstructionVM).ActualiserDestination();

            }



        }
    }

    /// <summary>
    /// Reverses InternalDo using the snapshot at the same index. It restores only the properties
    /// that InternalDo can change, and leaves the others as they are.
    /// </summary>
    protected override void InternalUnDo()
    {
        for (int i = 0; i < this._modeles.Count; i++)
        {
            ItemModeleDataVM modelevm = this._modeles[i];
            // This is the clone taken in the constructor. Its objects are assigned directly into
            // the live model in several steps below.
            Modele modelebackup = this.modelesavant[i];
            modelevm.IsModified = true;

            Modele? modele = modelevm.ObjetBinded;
            if (modele.Description != modelebackup.Description)
            {
                modele.Description = modelebackup.Description;
            }
            // If the destination type changed, the old type is recreated and then filled from the
            // snapshot's destination in one copy. The field-by-field steps that follow then find
            // the values already equal.
            if (modele.ConfigurationETL.DestinationETL.DestinationType != modelebackup.ConfigurationETL.DestinationETL.DestinationType)
            {
                modele.ConfigurationETL.CreerDestinationETL(modelebackup.ConfigurationETL.DestinationETL.DestinationType);
                modele.ConfigurationETL.DestinationETL.Copy(modelebackup.ConfigurationETL.DestinationETL, CopyArgs.Defaut);
            }
            if (modele.IsInclureSourceETL != modelebackup.IsInclureSourceETL)
            {
                modele.IsInclureSourceETL = modelebackup.IsInclureSourceETL;
            }
            // These inherited settings are compared and assigned as ValeurHeritable objects, so
            // the live model receives the snapshot's own instance.
            if (modele.ConfigurationETL.IsTimeOutConnexion != modelebackup.ConfigurationETL.IsTimeOutConnexion)
            {
                modele.ConfigurationETL.IsTimeOutConnexion = modelebackup.ConfigurationETL.IsTimeOutConnexion;
            }

            if (modele.ConfigurationETL.IsFermerConnexion != modelebackup.ConfigurationETL.IsFermerConnexion)
            {
                modele.ConfigurationETL.IsFermerConnexion = modelebackup.ConfigurationETL.IsFermerConnexion;
            }

            if (modele.ConfigurationETL.IsTolererdErreurETL != modelebackup.ConfigurationETL.IsTolererdErreurETL)
            {
                modele.ConfigurationETL.IsTolererdErreurETL = modelebackup.ConfigurationETL.IsTolererdErreurETL;
            }

            #region DW
            // Checked after the destination has been restored, so the branch follows the
            // snapshot's destination type. It casts both the live destination and the snapshot's
            // destination to that type.
            if (modele.IsDestinationDW)
            {
                DestinationETLDW destinationDW = (DestinationETLDW)modele.ConfigurationETL.DestinationETL;
                DestinationETLDW destinationDWBackup = (DestinationETLDW)modelebackup.ConfigurationETL.DestinationETL;
                if (destinationDW.IsConserverIndex != destinationDWBackup.IsConserverIndex)
                {
                    destinationDW.IsConserverIndex = destinationDWBackup.IsConserverIndex;
                }

                if (destinationDW.NombreMultiLigne != destinationDWBackup.NombreMultiLigne)
                {
                    destinationDW.NombreMultiLigne = destinationDWBackup.NombreMultiLigne;
                }

            }
            #endregion

            #region CSV
            else //CSV
            {
                DestinationETLCSV destinationCSV = (DestinationETLCSV)modele.ConfigurationETL.DestinationETL;
                DestinationETLCSV destinationCSVBackup = (DestinationETLCSV)modelebackup.ConfigurationETL.DestinationETL;
                if (destinationCSV.IsInclureLibelleCSV != destinationCSVBackup.IsInclureLibelleCSV)
                {
                    destinationCSV.IsInclureLibelleCSV = destinationCSVBackup.IsInclureLibelleCSV;
                }

                if (destinationCSV.OptionRegionale.IsOptionSystem != destinationCSVBackup.OptionRegionale.IsOptionSystem)
                {
                    destinationCSV.OptionRegionale.IsOptionSystem = destinationCSVBackup.OptionRegionale.IsOptionSystem;
                }
                if (destinationCSV.DelimiteurTexte != destinationCSVBackup.DelimiteurTexte)
                {
                    destinationCSV.DelimiteurTexte = destinationCSVBackup.DelimiteurTexte;
                }
                if (destinationCSV.DelimiteurCSV != destinationCSVBackup.DelimiteurCSV)
                {
                    destinationCSV.DelimiteurCSV = destinationCSVBackup.DelimiteurCSV;
                }
                if (destinationCSV.OptionRegionale.SeparateurDecimale != destinationCSVBackup.OptionRegionale.SeparateurDecimale)
                {
                    destinationCSV.OptionRegionale.SeparateurDecimale = destinationCSVBackup.OptionRegionale.SeparateurDecimale;
                }
                if (destinationCSV.OptionRegionale.SeparateurMillier != destinationCSVBackup.OptionRegionale.SeparateurMillier)
                {
                    destinationCSV.OptionRegionale.SeparateurMillier = destinationCSVBackup.OptionRegionale.SeparateurMillier;
                }
                if (destinationCSV.OptionRegionale.SeparateurDate != destinationCSVBackup.OptionRegionale.SeparateurDate)
                {
                    destinationCSV.OptionRegionale.SeparateurDate = destinationCSVBackup.OptionRegionale.SeparateurDate;
                }
                if (destinationCSV.OptionRegionale.FormatDate != destinationCSVBackup.OptionRegionale.FormatDate)
                {
                    destinationCSV.OptionRegionale.FormatDate = destinationCSVBackup.OptionRegionale.FormatDate;
                }
                // Undo restores the existing-file handling and the old path only when they differ,
                // while InternalDo always writes them.
                if (destinationCSV.GestionFichierExistant != destinationCSVBackup.GestionFichierExistant)
                {
                    destinationCSV.GestionFichierExistant = destinationCSVBackup.GestionFichierExistant;
                }
                if (destinationCSV.PathAncienFichier != destinationCSVBackup.PathAncienFichier)
                {
                    destinationCSV.PathAncienFichier = destinationCSVBackup.PathAncienFichier;
                }

            }
            #endregion

            // The mode is recreated with the snapshot's type, and the snapshot's filter is
            // installed in it. This must run before the SupprLigneInsert block below, which casts
            // both modes to the same type.
            if (modele.ConfigurationETL.ModeInsertion.Valeur.ModeInsertion != modelebackup.ConfigurationETL.ModeInsertion.Valeur.ModeInsertion)
            {
                modele.ConfigurationETL.CreerModeInsertion(modelebackup.ConfigurationETL.ModeInsertion.Valeur.ModeInsertion);
                modele.ConfigurationETL.ModeInsertion.Valeur.RemplacerFiltreETL(modelebackup.ConfigurationETL.ModeInsertion.Valeur.FiltreETL);
            }

            if (modele.ConfigurationETL.TimeOut != modelebackup.ConfigurationETL.TimeOut)
            {
                modele.ConfigurationETL.TimeOut = modelebackup.ConfigurationETL.TimeOut;
            }

            // This mirrors the table name propagation in InternalDo, but it runs for any number of
            // selected models, because the snapshot holds each model's own name.
            if (modele.IsDestinationDW)
            {
                ((DestinationETLDW)modele.ConfigurationETL.DestinationETL).IsNomTableSQLDynamique = ((DestinationETLDW)modelebackup.ConfigurationETL.DestinationETL).IsNomTableSQLDynamique;
                // Compares the current SQL name with the snapshot's name value. On a mismatch, the
                // snapshot's ValeurHeritable itself is set on the model, and its value is pushed
                // to every referencing DW table.
                if (modele.ConfigurationETL.GetNomTableSQL() != ((DestinationETLDW)modelebackup.ConfigurationETL.DestinationETL).NomTableSQL.Valeur)
                {
                    modele.ConfigurationETL.SetNomTableSQL(((DestinationETLDW)modelebackup.ConfigurationETL.DestinationETL).NomTableSQL);
                    foreach (ItemModeleDataVM modeleenglobe in ItemProjetHelper2.GetTousLesItems(this._projet.Liste).OfType<ItemModeleDataVM>())
                    {
                        if (modeleenglobe.ObjetBinded.Tables.OfType<TableDW>().Any(tableDW => tableDW.ModeleSource == modele))
                        {
                            this._projet.GetCurrentProjetClient().ChargerModeleEtConnexion(modeleenglobe.ObjetBinded, false);
                            foreach (TableDW tableDW in modeleenglobe.ObjetBinded.Tables.OfType<TableDW>())
                            {
                                if (tableDW.ModeleSource == modele)
                                {
                                    tableDW.SetNomSQL(((DestinationETLDW)modelebackup.ConfigurationETL.DestinationETL).NomTableSQL.Valeur);
                                }
                            }
                            modeleenglobe.IsModified = true;
                        }
                    }
                }
            }
            else //destinationCSV mise à jour du chemin du fichier.
            {

                // The CSV file path is restored on every undo, whether or not it changed.
                DestinationETLCSV destinationCSV = (DestinationETLCSV)modele.ConfigurationETL.DestinationETL;
                {
                    destinationCSV.CheminDestinationCSV = ((DestinationETLCSV)modelebackup.ConfigurationETL.DestinationETL).CheminDestinationCSV;
                }
            }
            // Assigned unconditionally, which has the same effect as InternalDo's
            // compare-then-assign.
            modele.IsReinitialiserETL = modelebackup.IsReinitialiserETL;
            if (modele.ConfigurationETL.ModeInsertion.Valeur.ModeInsertion == EnumModeInsertion.SupprLigneInsert)
            {

                // Because the mode was re-created from the snapshot above, both modes are
                // SupprLigneInsert here, so this cast succeeds. The filter is copied in place, and
                // the flag and day come from the snapshot.
                ModeInsertionSupprLigneInsert modSupInsertBackup = (ModeInsertionSupprLigneInsert)modelebackup.ConfigurationETL.ModeInsertion.Valeur;
                ModeInsertionSupprLigneInsert modSupInsert = (ModeInsertionSupprLigneInsert)modele.ConfigurationETL.ModeInsertion.Valeur;
                modSupInsert.FiltreETL.Copy(modSupInsertBackup.FiltreETL, CopyArgs.Defaut);
                modSupInsert.IsJourReinitETL = modSupInsertBackup.IsJourReinitETL;
                if (modSupInsert.JourReinitETL != modSupInsertBackup.JourReinitETL)
                {
                    modSupInsert.JourReinitETL = modSupInsertBackup.JourReinitETL;
                }
            }

            if (modele is ModeleRest modelerest1)
            {
                // The snapshot is a clone of a ModeleRest, so this cast assumes the clone keeps
                // the runtime type of the original.
                ModeleRest modelerest2 = (ModeleRest)modelebackup;
                ConnectionStringHelper.SetParametres(modelerest1.ParametresConnexionsString, modelerest2.ParametresConnexionsString);
                modelerest1.ComplementURL = modelerest2.ComplementURL;
                // The list is rebuilt from the backup's entries; the backup's list object is not shared.
                modelerest1.ParametreSupplementaireConnecString.Clear();
                modelerest1.ParametreSupplementaireConnecString.AddRange(modelerest2.ParametreSupplementaireConnecString);
                // Restores the snapshot's RSD list object by direct assignment, together with the
                // format and pagination settings.
                modelerest1.ListRsd = modelerest2.ListRsd;
                modelerest1.IsRsdModeAuto = modelerest2.IsRsdModeAuto;
                modelerest1.Format = modelerest2.Format;
                modelerest1.TypePagination = modelerest2.TypePagination;
                modelerest1.Pageoffsetparam = modelerest2.Pageoffsetparam;
                modelerest1.Pagesizeparam = modelerest2.Pagesizeparam;
                modelerest1.Pagenumberparam = modelerest2.Pagenumberparam;
                modelerest1.Pagesize = modelerest2.Pagesize;
                modelerest1.Pageurlpath = modelerest2.Pageurlpath;
            }
        }
    }
    /// <summary>
    /// After the base post-do logic, the project's construction model is refreshed if one exists,
    /// and then modifications are announced.
    /// </summary>
    protected override void InternalPostDo()
    {
        base.InternalPostDo();
        this._projet.ConstructionModele?.Actualiser(true);
        this.NotifierModifications();
    }

    /// <summary>
    /// Uses the same refresh and notification as after a do, so views update after undo too.
    /// </summary>
    protected override void InternalPostUnDo()
    {
        base.InternalPostUnDo();
        this._projet.ConstructionModele?.Actualiser(true);
        this.NotifierModifications();
    }

    /// <summary>
    /// Always reports the action as useful, so it is kept even when no value actually changed.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        // With exactly one model, the label is the translated text formatted with that model's
        // name. For zero or several models, the generic translated text is used.
        return this._modeles.Count == 1 ? string.Format(Traduction.rs_ModifcationDesProprietesModeleX, this._modeles[0].Nom) : Traduction.rs_ModifcationDesProprietesPlusieursModeles;
    }
}
