/*
 * Undo/redo actions for a data-modelling UI, plus a WPF converter for connection types and a
 * static helper that opens a CData Connect connection. Each UndoRedoBase action records its old
 * and new state in its constructor, applies the new state in InternalDo and restores the old one
 * in InternalUnDo. InternalIsUtile reports whether the action changes anything, and GetLibelle
 * gives its label. Some actions drive others: ConfigurationChangeAction runs a
 * SupprimerChampsDestination through UndoRedoManager, and field property modifiers build one
 * sub-action per field through GetActionModifierProprieteChampData. Because old values are read at
 * construction, every action must be created before the model it describes is changed.
 */
using App.Views;
using MyCore.FW.Extension;
using MyCore.FW.Helper;
using MyData.BI.Persistance.Classe;
using MyData.RUI;
using MyData.RUI.UndoRedo;
using MyData.RUI.vue.UC.Settings.ParametreAccesGlobal;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Dataiku;
using MyData.RUI.VueModele.ETL;
using MyDatabase.Interface.Classe;
using MyException.FW.Classe;
using GalroVik.FW;
using MyIdentity.BI.Entities.EF;
using MyKernel.BI.BDD;
using MyKernel.BI.BDD.MyEnum;
using MyKernel.BI.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.DataWork;
using MyKernel.BI.BI.Dataiku;
using MyKernel.BI.BI.Enregistrement;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Helper.Internal;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;

/// <summary>
/// Swaps the whole configuration of a file model. The constructor clones the model, so it must run
/// while modeleFichierBase still holds the old configuration. Do applies the configuration held by
/// the configuration view model, and Undo reapplies the clone.
/// </summary>
internal sealed class ConfigurationChangeAction : UndoRedoBase
{
    private readonly ConfigurationFichierBaseVM _ConfigurationFichierBaseVM;
    /// <summary>
    /// Snapshot taken in the constructor. InternalUnDo passes it back to ChangerConfiguration to
    /// restore the old layout.
    /// </summary>
    private readonly ModeleFichier _ModeleFichierClone;
    private readonly ModeleFichier _ModeleFichier;
    private readonly bool _IsTableClassiqueAuMoinsUnechamp;

    private readonly ItemModeleDataVM _ModeleDataVM;
    private readonly SupprimerChampsDestination _UndoRedoAEnchainer;
    private readonly FileModelConstructionVM _Modele;
    /// <summary>
    /// Loading mode before and after the change. Both hold the clone's mode unless the
    /// consolidation case below switches the target.
    /// </summary>
    private readonly EnumChargementETL _ChargementETLBegin;
    private readonly EnumChargementETL _ChargementETLCible;

    /// <summary>
    /// Undo-Redo pour changement de disposition de l'entête dans le config de la vue
    /// </summary>
    internal ConfigurationChangeAction(ConfigurationFichierBaseVM configurationFichierBaseVM,
        ModeleFichier modeleFichierBase, bool isTableClassiqueAuMoinsUnechamp, List<Champ> arbreChampAncien,
        ItemModeleDataVM modeleDataVM, ProjetDataDC chargerProjetDataDC)
    {

        _ConfigurationFichierBaseVM = configurationFichierBaseVM;
        _ModeleFichierClone = Cloneur.Cloner(modeleFichierBase);
        _ModeleFichier = modeleFichierBase;
        _IsTableClassiqueAuMoinsUnechamp = isTableClassiqueAuMoinsUnechamp;

        _ModeleDataVM = modeleDataVM;

        // The cast throws InvalidCastException if the construction model is not a
        // FileModelConstructionVM.
        _Modele = (FileModelConstructionVM)_ModeleDataVM.GetConstructionModele();
        _ChargementETLBegin = _ModeleFichierClone.ChargementETL;
        _ChargementETLCible = _ModeleFichierClone.ChargementETL;

        // Example: the clone's mode is anything but ModeAdvanced and the configuration is a
        // ConfigurationFichierLocalBaseVM with IsConsoFichiers true. Do then sets ModeAdvanced,
        // and Undo puts the original mode back.
        if (_ModeleFichierClone.ChargementETL != EnumChargementETL.ModeAdvanced && _ConfigurationFichierBaseVM is ConfigurationFichierLocalBaseVM configurationFichierLocal && configurationFichierLocal.IsConsoFichiers)
        {
            _ChargementETLCible = EnumChargementETL.ModeAdvanced;
        }

        // Only the nullness of arbreChampAncien is used. Its content is never read, and when it is
        // null no chained deletion is created.
        if (arbreChampAncien is not null) //Cela signifie que structure a changé
        {
            // Selects the destination fields of the current tree whose bound object has no primary
            // referent link to the technical model. These are the fields the chained action
            // deletes.
            IEnumerable<ChampDestinationVM> arbreChampsCouranrt = ChampVMHelper.EnumererArbreChamp<ChampBaseDestinationBaseVM>(_Modele.ChampsDestinations).OfType<ChampDestinationVM>().Where(r => r.ObjetBinded.ChampsReferentPrimaireLienModeleTechnique.Count == 0);
            // Built now but executed only inside InternalDo, after the configuration and data have
            // been updated.
            _UndoRedoAEnchainer = new SupprimerChampsDestination(arbreChampsCouranrt, _Modele, chargerProjetDataDC, string.Empty);
        }
    }

    protected override void InternalDo()
    {
        _ModeleFichier.ChangerConfiguration(_ConfigurationFichierBaseVM.ModeleFichier, _IsTableClassiqueAuMoinsUnechamp);
        // Reloads the model's data from the new visualisation right after the configuration
        // switch.
        _Modele.SetData(_ConfigurationFichierBaseVM.Visualisation);
        if (_IsTableClassiqueAuMoinsUnechamp)
        {
            // First() throws on an empty table list, so a table must exist whenever the flag is
            // true.
            _Modele.GetTables().First().UpdateData();
        }

        if (_UndoRedoAEnchainer is not null)
        {
            // Runs through UndoRedoManager rather than directly, so the chained deletion goes
            // through the manager's own Do handling.
            UndoRedoManager.Do(_UndoRedoAEnchainer);
        }

        _ModeleDataVM.ObjetBinded.ChargementETL = _ChargementETLCible;

        _ModeleDataVM.MettreAJourIconeModele();

        // Rules are checked again after each Do and Undo, once the loading mode and icon reflect
        // the new state.
        RegleHelper.Verifier(_ModeleDataVM.Regles);
    }

    protected override void InternalUnDo()
    {
        _ModeleFichier.ChangerConfiguration(_ModeleFichierClone, _IsTableClassiqueAuMoinsUnechamp);
        // Passing null clears the data loaded from the visualisation in InternalDo.
        _Modele.SetData(null);

        if (_IsTableClassiqueAuMoinsUnechamp)
        {
            _Modele.GetTables().First().UpdateData();
        }

        if (_UndoRedoAEnchainer is not null)
        {
            // The chained deletion is reverted after the old configuration and tables are
            // restored, before the loading mode is reset.
            UndoRedoManager.UnDo(_UndoRedoAEnchainer);
        }

        _ModeleDataVM.ObjetBinded.ChargementETL = _ChargementETLBegin;

        _ModeleDataVM.MettreAJourIconeModele();

        RegleHelper.Verifier(_ModeleDataVM.Regles);
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return string.Format(Traduction.rs_ConfigurationDuFichierSourceX, _ModeleDataVM.Nom);
    }
}

/// <summary>
/// Renames an ETL program both in memory and in persistence. The old name is read from the program
/// in the constructor.
/// </summary>
internal sealed class RenameEtlAction : UndoRedoBase
{
    private readonly ProgrammeEtl _ProgrammeEtl;
    private readonly string _NewValue;
    private readonly PersistanceMySystemClientLectureEcriture _PersistanceMySystemClientLectureEcriture;
    private readonly string _OldValue;

    public RenameEtlAction(ProgrammeEtl ProgrammeEtl, string nouvelleValue, PersistanceMySystemClientLectureEcriture persistanceMySystemClientLectureEcriture)
    {
        _ProgrammeEtl = ProgrammeEtl;
        _NewValue = nouvelleValue;
        _PersistanceMySystemClientLectureEcriture = persistanceMySystemClientLectureEcriture;
        _OldValue = _ProgrammeEtl.Nom;
    }

    protected override void InternalDo()
    {
        _ProgrammeEtl.Nom = _NewValue;

        // The in-memory name is set before the persistence call. A failed call marks the action
        // aborted but does not reset Nom.
        if (!_PersistanceMySystemClientLectureEcriture.RenommerETL(_ProgrammeEtl.Identifiant, _OldValue, _NewValue).IsOperationReussie)
        {
            this.IsAborted = true;
        }
    }

    protected override void InternalUnDo()
    {
        _ProgrammeEtl.Nom = _OldValue;

        if (!_PersistanceMySystemClientLectureEcriture.RenommerETL(_ProgrammeEtl.Identifiant, _NewValue, _OldValue).IsOperationReussie)
        {
            this.IsAborted = true;
        }
    }

    protected override bool InternalIsUtile()
    {
        // Ordinal string comparison, so renaming to the identical name is not recorded as useful.
        return _NewValue != _OldValue;
    }

    public override string GetLibelle()
    {
        return string.Empty;
    }
}

/// <summary>
/// Country localisation modifier. Setting writes the bound object's PaysReferenceLocalisation,
/// while reading uses the view model's LocalisationPays.
/// </summary>
internal sealed class CountryPropertyAction : ModifierProprieteChampBase<EnumPays>
{
    private readonly ChampDestinationVM _ChampDestinationVM;

    public CountryPropertyAction(ChampDestinationVM ChampDestinationVM, EnumPays oldValue,
        EnumPays newValue, string nomPropriete, ConstructionModeleVM ConstructionModeleVM)
        : base(ChampDestinationVM, oldValue, newValue, nomPropriete, ConstructionModeleVM)
    {
        _ChampDestinationVM = ChampDestinationVM;
    }

    /// <summary>
    /// Used for fields that are not ChampDestinationVM. It wraps their bound object in a new
    /// ChampDestinationVM whose LocalisationPays is initialised with the new value, which the base
    /// constructor has already stored.
    /// </summary>
    private CountryPropertyAction(IChampModeleVM ChampDestinationVM, EnumPays oldValue,
        EnumPays newValue, string nomPropriete, ConstructionModeleVM ConstructionModeleVM)
        : base(ChampDestinationVM, oldValue, newValue, nomPropriete, ConstructionModeleVM)
    {
        _ChampDestinationVM = new ChampDestinationVM(ChampDestinationVM.ObjetBinded, null, null, null, null)
        {
            LocalisationPays = _NewValue
        };
    }

    protected override void SetPropriete(EnumPays newValue)
    {
        _ChampDestinationVM.ObjetBinded.PaysReferenceLocalisation = newValue;
    }

    protected override EnumPays GetPropriete()
    {
        return _ChampDestinationVM.LocalisationPays;
    }

    protected override ModifierProprieteChampBase<EnumPays> GetActionModifierProprieteChampData(IChampModeleVM champData, EnumPays oldValue, EnumPays newValue, string nomPropriete, ConstructionModeleVM ConstructionModeleVM, bool naPasProprieteHTML)
    {
        if (champData is ChampDestinationVM champDestination)
        {
            return new CountryPropertyAction(champDestination, oldValue, newValue, nomPropriete, ConstructionModeleVM);
        }
        else
        {
            // The new country is written to the field's view model at once, before the sub-action
            // itself is done.
            champData.LocalisationPays = newValue;
            return new CountryPropertyAction(champData, oldValue, newValue, nomPropriete, ConstructionModeleVM);
        }
    }
}

/// <summary>
/// One-way WPF converter from a ConnectionSearchItem to the display label of its database type.
/// </summary>
internal sealed class ConnectionTypeLabelConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Unset values and any other type give null rather than an error.
        if (value == DependencyProperty.UnsetValue || value is not ConnectionSearchItem r)
            return null;

        switch (r.EnumTypeConnexion)
        {
            case DatabaseType.Access:
                // Both Access file extensions appear in one label, separated by a semicolon.
                return "Access (.mdb);Access (.accdb)";
            case DatabaseType.AS400:
                return "AS/400";
            case DatabaseType.HyperFile:
                return "HyperFile";
            case DatabaseType.MySQL:
                return "MySQL";
            case DatabaseType.MariaDB:
                return "MariaDB";
            case DatabaseType.Oracle:
                // Oracle and OracleClient share the same label.
                return "Oracle (MyEnterpriseDataWork)";
            case DatabaseType.OracleClient:
                return "Oracle (MyEnterpriseDataWork)";
            case DatabaseType.PostgreSQL:
                return "PostgreSQL";
            case DatabaseType.SQLite:
                return "SQLite";
            case DatabaseType.SQLServer:
                return "SQL Server";
            case DatabaseType.SAPHana:
                return "SAP HANA";
            case DatabaseType.WebService:
                return "Fichier csv/json/xml";
            case DatabaseType.CDataRest:
                return "CData REST";
            case DatabaseType.CDataConnectCloud:
                return "CData Connect Cloud";
            case DatabaseType.Firebird:
                return "Firebird";
            case DatabaseType.CDataOData:
                return "CData OData";
            case DatabaseType.Generique:
                return "Générique";
            default:
                // Any database type not listed throws, so each new DatabaseType needs a case here.
                throw new ArgumentOutOfRangeException();
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // ConvertBack is not supported, so bindings must not write back through this converter.
        throw new NotImplementedException();
    }
}

/// <summary>
/// Default-value modifier. It delegates writing to the supplied setter and reads the current value
/// from the bound Champ.
/// </summary>
internal sealed class DefaultValuePropertyAction : DelegatePropertyModifier<string>
{
    public DefaultValuePropertyAction(IChampModeleVM ChampDestinationVM, Action<IChampModeleVM, string> setter, string sOldValue, string sNewValue, string nomPropriete, ConstructionModeleVM ConstructionModeleVM)
        : base(ChampDestinationVM, setter, sOldValue, sNewValue, nomPropriete, ConstructionModeleVM)
    {
    }

    protected override string GetPropriete()
    {
        // The cast throws if _Champ does not implement IVueModeleBase<Champ>.
        return ((IVueModeleBase<Champ>)_Champ).ObjetBinded.ValeurParDefautSiNonConforme;
    }

    protected override ModifierProprieteChampBase<string> GetActionModifierProprieteChampData(IChampModeleVM champData, string oldValue, string newValue, string nomPropriete, ConstructionModeleVM ConstructionModeleVM, bool naPasProprieteHTML)
    {
        // Sub-actions reuse the same Setter, so every field in a multi-field change is written the
        // same way.
        return new DefaultValuePropertyAction(champData, Setter, oldValue, newValue, nomPropriete, ConstructionModeleVM);
    }
}

/// <summary>
/// Le undo/redo pour le déplacement d'une hiérarchie vers un autre dossier de modèles publiés.
/// </summary>
internal sealed partial class MoveHierarchyAction : UndoRedoBase
{
    private readonly ProjetDataDC _ProjetDataDC;
    private readonly HierarchieVM _HierarchieVM;
    private readonly int _IndexCible;
    private readonly DossierPubliedHierarchieVM _DossierCible;
    private readonly int _IndexOrigine;
    private readonly DossierPubliedHierarchieVM _DossierOrigine;

    /// <summary>
    /// The origin folder and index are read from the hierarchy's current parent here, so the action
    /// must be built before the hierarchy moves.
    /// </summary>
    public MoveHierarchyAction(ProjetDataDC projetDataDC, HierarchieVM hierarchieVM, int indexCible, DossierPubliedHierarchieVM dossierCible)
    {
        _ProjetDataDC = projetDataDC;
        _HierarchieVM = hierarchieVM;
        _IndexCible = indexCible;
        _DossierCible = dossierCible;
        _DossierOrigine = _HierarchieVM.GetParent();
        _IndexOrigine = _DossierOrigine.Hierarchies.IndexOf(_HierarchieVM);
    }

    protected override void InternalDo()
    {
        Deplacer(_DossierCible, _IndexCible);
    }

    protected override void InternalUnDo()
    {
        Deplacer(_DossierOrigine, _IndexOrigine);
    }

    /// <summary>
    /// Refresh follows the base post-processing after both Do and Undo.
    /// </summary>
    protected override void InternalPostDo()
    {
        base.InternalPostDo();
        Rafraichir();
    }

    protected override void InternalPostUnDo()
    {
        base.InternalPostUnDo();
        Rafraichir();
    }

    protected override bool InternalIsUtile()
    {
        // Useful only when both the hierarchy and the target folder are set.
        return _HierarchieVM is not null && _DossierCible is not null;
    }

    public override string GetLibelle()
    {
        return Traduction.rs_DeplacerModelesPublies;
    }
}

/// <summary>
/// Property modifier whose target value can be changed after creation through UpdateValue.
/// </summary>
internal abstract class UpdatableValueAction<T0> : ModifierProprieteChampBase<T0>, IActionUpdatable<T0>
{
    protected UpdatableValueAction(IChampModeleVM champData, T0 sOldValue, T0 sNewValue, string nomPropriete, ConstructionModeleVM ConstructionModeleVM)
           : base(champData, sOldValue, sNewValue, nomPropriete, ConstructionModeleVM)
    {
    }

    public void UpdateValue(T0 value)
    {
        // Replaces the stored new value and forwards the same value to every sub-action that is
        // also updatable, keeping per-field sub-actions in step.
        _NewValue = value;

        EnumerableHelper.ForEach(SousActions.OfType<IActionUpdatable<T0>>(), r => r.UpdateValue(value));
    }
}

/// <summary>
/// Le undo/redo pour le renommage SQL d'une table liée à un modèle source.
/// </summary>
internal sealed class TableSqlNameAction : TableRenameUndoRedo
{
    /// <summary>
    /// Extends the base table rename by also switching the table's SQL name and its source-model
    /// link.
    /// </summary>
    private readonly TableDW _TableDW;
    private readonly string _NomSQLCible;
    private readonly Modele _ModeleSourceCible;
    private readonly string _NomSQLOrigine;
    private readonly Modele _ModeleSourceOrigine;

    public TableSqlNameAction(ConstructionModeleVM constructionModeleVM, TableVM tableVM, Modele modeleSource, string nouveauNom, List<ChampBase> champs)
        : base(constructionModeleVM, tableVM, modeleSource.NomComplet, nouveauNom, champs)
    {
        // The cast throws unless the bound table is a TableDW.
        _TableDW = (TableDW)tableVM.ObjetBinded;
        // The target SQL name comes from the source model's ETL configuration, not from
        // nouveauNom.
        _NomSQLCible = modeleSource.ConfigurationETL.GetNomTableSQL();
        _NomSQLOrigine = tableVM.ObjetBinded.NomSQL;
        _ModeleSourceCible = modeleSource;
        _ModeleSourceOrigine = _TableDW.ModeleSource;
    }

    protected override void InternalDo()
    {
        // SQL name and source link are set before the base rename runs, and the same order is used
        // in Undo.
        _TableDW.SetNomSQL(_NomSQLCible);
        _TableDW.SetLienModeleSource(_ModeleSourceCible);
        base.InternalDo();
    }

    protected override void InternalUnDo()
    {
        _TableDW.SetNomSQL(_NomSQLOrigine);
        _TableDW.SetLienModeleSource(_ModeleSourceOrigine);
        base.InternalUnDo();
    }
}

/// <summary>
/// Links consolidated fields to the same-named destination fields of a table. Both the table's
/// field list and the set of candidate fields are fixed in the constructor.
/// </summary>
internal sealed class LinkSourceFieldsAction : UndoRedoBase
{
    private readonly List<ChampConso> _ListeInitiale_ChampConsoSansChampSource;

    private readonly List<Champ> _ListeInitiale_Declaratif;

    internal LinkSourceFieldsAction(TableDW table, ConstructionModeleConsoVM constructionModeleConsoVM)
    {
        // Snapshot of the table's destination fields, searched by name in Do and Undo.
        _ListeInitiale_Declaratif = table.EnumererChampDest<Champ>().ToList();

        _ListeInitiale_ChampConsoSansChampSource = new List<ChampConso>();

        foreach (Champ changeUneTableChampConso in constructionModeleConsoVM.ObjetBinded.EnumererChampDest<Champ>())
        {
            switch (changeUneTableChampConso)
            {
                // The switch with one case acts as a type filter: fields that are not ChampConso
                // are ignored.
                case ChampConso champConso:
                    // Example: sources named Montant and Montant on a field named Montant give one
                    // distinct name that matches, so the field is kept. Sources Montant and Total
                    // give two names and are skipped. No sources gives zero, so First() is never
                    // reached.
                    if (champConso.ChampSources.Select(r => r.Nom).Distinct().Count() == 1 &&
                        champConso.Nom == champConso.ChampSources.First().Nom)
                    {
                        _ListeInitiale_ChampConsoSansChampSource.Add(champConso);
                    }

                    break;
            }
        }
    }

    protected override void InternalDo()
    {
        foreach (ChampConso changeUneTableChampConsoSansChampSource in _ListeInitiale_ChampConsoSansChampSource)
        {
            string sNomChamp = changeUneTableChampConsoSansChampSource.Nom;
            // If several table fields share the name, the first one is used. If none matches,
            // nothing is added.
            var nouvellesSources = _ListeInitiale_Declaratif.FirstOrDefault(r => r.Nom == sNomChamp);

            if (nouvellesSources is not null)
            {
                changeUneTableChampConsoSansChampSource.ChampSources.Add(nouvellesSources);
            }

            // Locked inherited fields get their source override flag set to true, in Undo as well
            // as in Do.
            if (changeUneTableChampConsoSansChampSource.Heritage.IsItemVerrouilled)
            {
                changeUneTableChampConsoSansChampSource.HasSurchargeChampsSource = true;
            }
        }
    }

    protected override void InternalUnDo()
    {
        foreach (ChampConso changeUneTableChampConsoSansChampSource in _ListeInitiale_ChampConsoSansChampSource)
        {
            string sNomChamp = changeUneTableChampConsoSansChampSource.Nom;
            var champASuppr = _ListeInitiale_Declaratif.FirstOrDefault(r => r.Nom == sNomChamp);

            // Removes only the field this action could have added, and only if it is still in the
            // sources.
            if (champASuppr is not null && changeUneTableChampConsoSansChampSource.ChampSources.Contains(champASuppr))
            {
                changeUneTableChampConsoSansChampSource.ChampSources.Remove(champASuppr);
            }

            if (changeUneTableChampConsoSansChampSource.Heritage.IsItemVerrouilled)
            {
                changeUneTableChampConsoSansChampSource.HasSurchargeChampsSource = true;
            }
        }
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return string.Empty;
    }
}

/// <summary>
/// Le undo/redo pour la MAJ de la qualité donnée.
/// </summary>
internal sealed class QualitePlageAction : UndoRedoBase
{
    private readonly ChampDestinationVM _ChampDestinationVM;

    private readonly ProprieteMultiChampsVM _ProprieteMultiChampsVM;

    private readonly string? _OldValueQualitePageModelID;

    private readonly string? _OldValueQualitePageChampID;

    private readonly string? _NewValueQualitePageModelID;

    private readonly string? _NewValueQualitePageChampID;

    private readonly string _Libelle;

    public QualitePlageAction(
        MultiChampEditorVM cb_QualitePlageChamp_MonModele,
        ChampDestinationVM champDestinationVM,
        ProprieteMultiChampsVM proprieteMultiChampsVM)
    {
        _ChampDestinationVM = champDestinationVM;
        _ProprieteMultiChampsVM = proprieteMultiChampsVM;
        _OldValueQualitePageModelID = _ChampDestinationVM.ObjetBinded.QualitePlageModeleId;
        _OldValueQualitePageChampID = _ChampDestinationVM.ObjetBinded.QualitePlageChampId;
        // Both selectors must have a selected item here, or dereferencing SelectedItem throws.
        _NewValueQualitePageModelID = cb_QualitePlageChamp_MonModele.ItemProjetSelector.SelectedItem.ObjetBinded.Identifiant;
        _NewValueQualitePageChampID = cb_QualitePlageChamp_MonModele.ChampSelector.SelectedItem.ObjetBinded.Identifiant;
        // The label needs the selected project item to be an ItemModeleDataVM, since that is the
        // type used for its full name.
        _Libelle = ((ItemModeleDataVM)cb_QualitePlageChamp_MonModele.ItemProjetSelector.SelectedItem).NomComplet + " -> " + cb_QualitePlageChamp_MonModele.ChampSelector.SelectedItem.Nom;
    }

    protected override void InternalDo()
    {
        _ChampDestinationVM.ObjetBinded.QualitePlageModeleId = _NewValueQualitePageModelID;
        _ChampDestinationVM.ObjetBinded.QualitePlageChampId = _NewValueQualitePageChampID;

        // Notification happens only after both identifiers are written, so listeners see a
        // consistent pair.
        _ProprieteMultiChampsVM.NotifyQualiteChanged(false);
    }

    protected override void InternalUnDo()
    {
        _ChampDestinationVM.ObjetBinded.QualitePlageModeleId = _OldValueQualitePageModelID;
        _ChampDestinationVM.ObjetBinded.QualitePlageChampId = _OldValueQualitePageChampID;

        _ProprieteMultiChampsVM.NotifyQualiteChanged(false);
    }

    protected override bool InternalIsUtile()
    {
        // Useful if either identifier differs. Two null values count as equal.
        if (_OldValueQualitePageModelID != _NewValueQualitePageModelID) return true;

        if (_OldValueQualitePageChampID != _NewValueQualitePageChampID) return true;

        return false;
    }

    public override string GetLibelle()
    {
        return string.Format(Traduction.rs_SetQualitePlageChamp, _Libelle);
    }
}

internal static partial class TokenConnectionInitializer
{
    /// <summary>
    /// Shared by all callers: each successful call replaces the previous connection.
    /// </summary>
    private static System.Data.CData.Connect.ConnectConnection s_ConnectConnection;

    private static bool _A_Deja_Demande_Autorisations;

    /// <summary>
    /// Connecte à Iceberg via un compte inconnu.
    /// 
    /// A appeler de manière asynchrone pour ne pas bloquer l'UI.
    /// </summary>
    public static async Task<RetourAvecErreur<TokenCData>> ConnexionIcebergUserInconnu(

        )
    {
        // The token store factory is registered on every call, before any connection is created,
        // and fetches tokens through CD_Helper's REST method.
        System.Data.CData.Connect.ConnectConnection.SetTokenStoreFactory(new MyCData.Data.Factory.MyTokenStoreFactory((s) => CD_Helper.GetTokenFromServiceREST(s)));

        var port = AssignPort();

        // A port of -1 means no port was assigned, so an error result is returned without creating
        // a connection.
        if (port == -1)
        {
            return new RetourAvecErreur<TokenCData>(new RetourAvecErreur(false, true, string.Empty, null, false, null));
        }

        // The connection targets the local loopback address on the assigned port.
        s_ConnectConnection = new System.Data.CData.Connect.ConnectConnection($"Server=127.0.0.1;Port={port};Aggregation=true;Inferaggregation=true");

        // Token retrieval runs on a thread pool task, and its result is returned as is.
        return await Task.Run(CD_Helper.GetTokenFromService);
    }
}
