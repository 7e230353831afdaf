using MyCore.FW.Helper;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.Regle;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

/// <summary>
/// Règle vérifiant que la formule d'un champ de modèle de conso ne référence que des champs source du modèle
/// </summary>
internal sealed class RegleFormuleChampSourceModeleConso : RegleBase
{
    /// <summary>
    /// Only one of these three sources is set, depending on which constructor ran. InternalVerifier
    /// reads the first non-null one in this order: calculated field, import filter, multi-field
    /// selection.
    /// </summary>
    private readonly FiltreChampsVM _import;
    private readonly IProprieteChampCalculedVM<Champ> _proprieteChampCalculedVM;
    private readonly ProprieteMultiChampsVM _proprieteMultiChampsVM;
    private readonly Modele _modele;

    /// <summary>
    /// Constructeur de la règle
    /// </summary>
    internal RegleFormuleChampSourceModeleConso(IProprieteChampCalculedVM<Champ> proprieteChampCalculedVM, Modele modele)
    {
        _proprieteChampCalculedVM = proprieteChampCalculedVM;
        _modele = modele;
    }

    /// <summary>
    /// Constructeur de la règle
    /// </summary>
    internal RegleFormuleChampSourceModeleConso(ProprieteMultiChampsVM proprieteMultiChampsVM, Modele modele)
    {
        _proprieteMultiChampsVM = proprieteMultiChampsVM;
        _modele = modele;
    }

    /// <summary>
    /// Constructeur de la règle
    /// </summary>
    internal RegleFormuleChampSourceModeleConso(FiltreChampsVM import, Modele modele)
    {
        _import = import;
        _modele = modele;
    }

    /// <summary>
    /// Règle de vérification
    /// </summary>
    protected override void InternalVerifier()
    {
        // The rule starts as respected with no message. A model that is not a ModeleConso, or a
        // formula that fails to interpret, therefore never breaks this rule.
        IsRespected = true;
        Description = string.Empty;
        if (_modele is ModeleConso modeleConso)
        {
            TexteFormule texteFormuleChamp = null;
            if (_proprieteChampCalculedVM != null)
            {
                texteFormuleChamp = _proprieteChampCalculedVM.ObjetBinded.TexteFormule;
            }
            else if (_import != null)
            {
                // The import filter text holds field identifiers. It is translated to field names
                // first, so it is interpreted the same way as the texts read from the two property
                // view models.
                string texte = MyKernel.BI.Moteur.MoteurTraductionChampFormule.TraduireIdentifiantEtNom(
                    new TexteFormule(_import.GetTexteFormule(), _import.Langue), _import.GenerateurIdentifiant,
                    MyKernel.BI.Moteur.EnumSensTraductionChamp.IdentifiantVersNom, (IReadOnlyTableCorrespondanceOwner)_modele.GetProjet());
                texteFormuleChamp = new TexteFormule(texte, _import.Langue);
            }
            else if (_proprieteMultiChampsVM != null)
            {
                texteFormuleChamp = _proprieteMultiChampsVM.SelectedChampUnique.ObjetBinded.TexteFormule;
            }
            MyException.FW.Interface.IRetourAvecErreur<MyKernel.BI.Execution.Formule.FormuleBase> interpretation = MyKernel.BI.Execution.Interpreteur.Interpreter(texteFormuleChamp, true, new ContainerGenerateurIdentifiantChamp(_modele), null, null, null, null, null);
            // A formula that is a single field reference is not checked, and neither is a formula
            // that failed to interpret. Only composite formulas must be built from source fields.
            if (interpretation.IsOperationReussie && !(interpretation.Retour is MyKernel.BI.Execution.Formule.FormuleChamp))
            {
                IEnumerable<MyKernel.BI.Execution.Formule.FormuleChamp> formulesCHamp = interpretation.Retour.EnumererFormulesChamp();
                // All returns true on an empty sequence, so a formula with no field reference
                // passes.
                IsRespected = formulesCHamp.All(_ => SourceForFormulaConsoHelper.IsSourcePourDefinitionFormuleConso(modeleConso, _));
                if (!IsRespected)
                {
                    Description = Traduction.rs_FormuleImpossibleChampSourceModeleConso;
                }
            }
        }
    }
}

/// <summary>
/// V.M de l'interpréteur de formule d'un champ de modèle de conso
/// </summary>
internal sealed partial class InterpreteurFormuleChampConsoVM : InterpreteurFormuleChampBaseDC
{
    private readonly ConstructionModeleVM _model;

    private readonly ObservableCollection<SelectedChampBaseVM> _champs1;
    public override ObservableCollection<SelectedChampBaseVM> Champs1 { get { return _champs1; } }

    /// <summary>
    /// Constructeur de la classe
    /// </summary>
    internal InterpreteurFormuleChampConsoVM(IProprieteChampCalculedVM<Champ> formule, bool afficherLibelle,
        ConstructionModeleVM model, UndoRedoManager undoRedoManager) :
        base(formule, afficherLibelle, false, model.ObjetBinded, undoRedoManager, true, model.ProjetDataDC.ObjetBinded, ElementsTableur.Vide, true, true)
    {
        _model = model;

        // Source groups are built only for models that are not Saisie. For Saisie models, Champs1
        // and ChampsFiltred1 stay unset.
        if (model.ObjetBinded.GetTypeModele() != MyKernel.BI.BI.MyEnum.EnumTypeModele.Saisie)
        {
            _champs1 = new ObservableCollection<SelectedChampBaseVM>();
            ChampsFiltred1 = new ObservableCollectionAddRange<SelectedChampBaseVM>();
            HeaderChamps1 = Traduction.rs_Sources;
            SelectedFormuleIndex = 0;
            foreach (TableVM tab in model.TablesNonAlias)
            {
                // Every field of the model's tables is a source of its formulas.
                SelectedChampGroupeVM selectedChampGroupe = new SelectedChampGroupeVM(new ChampGroupe(tab.ObjetBinded.Alias, tab.Alias, null, null), null, null, null, x => x is Champ);
                selectedChampGroupe.Liste.AddRange(tab.ObjetBinded.Champs.ConvertirToSelectedChampBaseVMCollection(null, null, _ => _ is Champ));
                Champs1.Add(selectedChampGroupe);
            }
        }

        // Correspondence tables are added before the source fields are initialised and before the
        // rules are registered.
        AjouterTableCorrespondance();

        InitChampSourceConso();
        Regles.Add(new RegleFormuleChampSourceModeleConso(formule, _model.ObjetBinded));
        Regles.Add(new RegleChampCalculedMultiRequete(() => formule.ObjetBinded, _model.ObjetBinded));
        // Source fields are computed again every time the colorised formula reports a field
        // change.
        FormuleColorised.MiseAJourChamp += InitChampSourceConso;
        InitialiserZone();
    }

    /// <summary>
    /// Vérifie si on peut voir les valeurs des champs
    /// </summary>
    /// <returns>True si possible sinon false</returns>
    protected override bool VoirValeursChamps1CanExecute()
    {
        if (this.Champs1 != null)
        {
            // The command is enabled only when exactly one matching field is in the tree. With
            // zero or several matches it stays disabled, which lets the Execute method use First.
            return this.Champs1.EnumererArbre().OfType<SelectedChampVM>().Count(_ =>
                _.ObjetBinded is Champ)
                == 1;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Détail d'exécution du clic sur le bouton permettant de visualiser les valeurs
    /// </summary>
    protected override void VoirValeursChamps1Execute()
    {
        SelectedChampVM selchampVM = this.Champs1.EnumererArbre().OfType<SelectedChampVM>()
            .First(_ => _.ObjetBinded is Champ);
        TableVM tableVM = _model.TablesNonAlias.GetByNomOrDefault(((Table)selchampVM.ObjetBinded.Owner).Alias, _ => _.Alias);
        tableVM.VoirValeursDuChamp(selchampVM.ObjetBinded);
    }

    /// <summary>
    /// The formula of a field is only ever modified here, never created.
    /// </summary>
    public override UndoRedoBase CreerUndoRedoPourCreation() => throw new MyCore.FW.Classe.InterneException(Traduction.rs_FonctionNonSupporte);

    /// <summary>
    /// Vérifie si on peut voir les valeurs des champs
    /// </summary>
    /// <returns>True si possible sinon false</returns>
    protected override bool VoirValeursChamps2CanExecute()
    {
        if (this.Champs2 != null)
        {
            // This uses the same one-match rule as Champs1, applied to the preview fields.
            return this.Champs2.EnumererArbre().OfType<SelectedChampVM>().Count(_ =>
            _.ObjetBinded is Champ)
            == 1;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Détail d'exécution du clic sur le bouton permettant de visualiser les valeurs
    /// </summary>
    protected override void VoirValeursChamps2Execute()
    {
        SelectedChampVM selchampVM = this.Champs2.EnumererArbre().OfType<SelectedChampVM>()
            .First(_ => _.ObjetBinded is Champ);
        _model.VoirValeurChampsPreview(selchampVM.ObjetBinded);
    }

    /// <summary>
    /// Retourne une collection de champs description nommed enfants
    /// </summary>
    /// <returns>Une collection de champs description nommed enfants</returns>
    protected override IEnumerable<IDescriptionNommed> GetDescriptionNommed()
    {
        // Preview fields (Champs2) come first in the list, then source fields (Champs1). Only
        // entries whose owner is a Champ are described.
        List<ChampDescriptionNommed> champs = this.Champs2.EnumererArbre().Where(_ => _ is SelectedChampVM champ
                        && champ.ObjetBinded.Owner is Champ).Select(_ => (ChampBase)_.ObjetBinded).OfType<Champ>().Select(_ => new ChampDescriptionNommed(_, new ContainerGenerateurIdentifiantChamp(_model.ObjetBinded), _model.ObjetBinded.GetProjet())).ToList();
        champs.AddRange(this.Champs1.EnumererArbre().Where(_ =>
                    _ is SelectedChampVM champ
                    && champ.ObjetBinded.Owner is Champ).Select(_ => (ChampBase)_.ObjetBinded).OfType<Champ>().
                    Select(_ => new ChampDescriptionNommed(_, new ContainerGenerateurIdentifiantChamp(_model.ObjetBinded), _model.ObjetBinded.GetProjet())).ToList());

        return champs;
    }

    /// <summary>
    /// Retourne une liste de formule
    /// </summary>
    /// <returns>Une liste de formule</returns>
    protected override IEnumerable<MyKernel.RUI.VueModele.MyEnum.EnumThemeFormule> ListeFormules() => MyKernel.RUI.VueModele.MyEnum.EnumThemeFormuleHelper.GetThemesStandard().Where(_ => _ != MyKernel.RUI.VueModele.MyEnum.EnumThemeFormule.Recherche);

    /// <summary>
    /// Filtre les champs selon ce qui est saisie dans le champ de recherche
    /// </summary>
    public override void FiltrerChampsRecherche()
    {
        // Only models that are not Saisie have Champs1 to filter. The filtered list is cleared
        // every time, so an empty search text leaves it empty.
        if (_model.ObjetBinded.GetTypeModele() != MyKernel.BI.BI.MyEnum.EnumTypeModele.Saisie)
        {
            this.ChampsFiltred1.Clear();
            if (!string.IsNullOrEmpty(this.TexteRecherche))
            {
                this.ChampsFiltred1.AddRange(this.Champs1.EnumererArbre().Where(_ => _ is SelectedChampVM champVM
                    && champVM.ObjetBinded.Owner is Champ
                    && ((ChampBase)champVM.ObjetBinded).Nom.Contains(this.TexteRecherche, StringComparison.OrdinalIgnoreCase)));
            }
        }

        base.FiltrerChampsRecherche();
    }

    /// <summary>
    /// Retourne le type d'exécution de la formule
    /// </summary>
    /// <returns>Le type d'exécution de la formule</returns>
    protected override MyKernel.BI.Moteur.MyEnum.EnumTypeExecution GetTypeExecution() => MyKernel.BI.Moteur.MyEnum.EnumTypeExecution.QueryOptimise;
}
