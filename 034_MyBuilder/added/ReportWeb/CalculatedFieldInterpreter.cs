using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;

/// <summary>
/// The formula editor of a Builder calculated field: the kernel's field formula editor with a first list of the
/// complement's calculated fields (or, for a report field, of the report's fields), whose values are shown through
/// the given action.
/// </summary>
internal class CalculatedFieldInterpreter : InterpreteurFormuleChampBaseDC
{
    private readonly Action<Champ> _VoirValeursChamp;
    protected readonly ObservableCollectionAddRange<SelectedChampBaseVM> _Champs1 = new();

    internal CalculatedFieldInterpreter(Action<Champ> voirValeursChamp, IProprieteChampCalculedVM<Champ> champ, ComplementModele complement, bool isChampInitiaux, IModeleSource modele,
        UndoRedoManager undoRedoManager, ElementsTableur elementsTableur, bool isFiltrerChampsMasqued, IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner,
        bool isLibelleChampsDestination, bool isRemplirChampsModele, bool isAutoriserPreviousRecord)
        : base(champ, isChampInitiaux, isFiltrerChampsMasqued, modele, undoRedoManager, isLibelleChampsDestination, tableCorrespondanceOwner, elementsTableur, isAutoriserPreviousRecord, false)
    {
        _VoirValeursChamp = voirValeursChamp;
        ChampsFiltred1 = new ObservableCollectionAddRange<SelectedChampBaseVM>();
        HeaderChamps1 = Traduction.rs_ChampCalculed;
        if (complement != null)
        {
            GenerateurIdentifiantChamp = new ContainerGenerateurIdentifiantChamp(complement, (IChampOwner)modele);
            _Champs1.AddRange(complement.MesChampsCalculed.ChampsCalculed.Where(c => c.Identifiant != champ.Identifiant).Cast<ChampBase>().ConvertirToSelectedChampBaseVMCollection());
        }
        // A subclass whose field lists read its own members fills them once those are set.
        if (isRemplirChampsModele)
        {
            RemplirChamps(isChampInitiaux, isFiltrerChampsMasqued);
        }
    }

    public override ObservableCollection<SelectedChampBaseVM> Champs1 => _Champs1;

    /// <summary>
    /// The second list takes the model's fields, the edited field left disabled so that the formula cannot name it.
    /// </summary>
    protected void RemplirChamps(bool isChampInitiaux, bool isFiltrerChampsMasqued)
    {
        var champs = new List<ChampBase>();
        RemplirChampsModele(isChampInitiaux, champs, isFiltrerChampsMasqued);
        Champs2 = champs.ConvertirToSelectedChampBaseVMCollection();
        foreach (SelectedChampVM champ in Champs2.EnumererArbre().OfType<SelectedChampVM>().Where(c => Equals(c.Identifiant, _ChampVM.Identifiant)))
        {
            champ.IsEnabled = false;
        }
        AjouterTableCorrespondance();
        InitialiserZone();
    }

    /// <summary>
    /// A field of the first list matches the search text.
    /// </summary>
    protected bool Champ1_MiseAJourExpand(SelectedChampBaseVM champ) => champ.IsMatchRecherche(TexteRecherche, false);

    /// <summary>
    /// A field that the formula names and that neither list holds.
    /// </summary>
    protected bool IsChampIntrouvable(Champ champ) => !Champs1.EnumererArbre().Concat(Champs2.EnumererArbre()).Any(c => Equals(c.Identifiant, champ.Identifiant));

    public override void FiltrerChampsRecherche()
    {
        ChampsFiltred1.Clear();
        if (!string.IsNullOrEmpty(TexteRecherche))
        {
            ChampsFiltred1.AddRange(Champs1.EnumererArbre().Where(Champ1_MiseAJourExpand));
        }
        base.FiltrerChampsRecherche();
    }

    protected override bool VoirValeursChamps1CanExecute() => Champs1.EnumererArbre().OfType<SelectedChampVM>().Count(c => c.IsSelected) == 1;

    protected override void VoirValeursChamps1Execute() => _VoirValeursChamp(Champs1.EnumererArbre().OfType<SelectedChampVM>().First(c => c.IsSelected).ObjetBinded);

    protected override bool VoirValeursChamps2CanExecute() => Champs2 != null && Champs2.EnumererArbre().OfType<SelectedChampVM>().Count(c => c.IsSelected) == 1;

    protected override void VoirValeursChamps2Execute() => _VoirValeursChamp(Champs2.EnumererArbre().OfType<SelectedChampVM>().First(c => c.IsSelected).ObjetBinded);

    /// <summary>
    /// A new field's formula is recorded as the change of its formula.
    /// </summary>
    public override UndoRedoBase CreerUndoRedoPourCreation() => CreerUndoRedoPourModification();

    /// <summary>
    /// Builder formulas run with the workbook at hand.
    /// </summary>
    protected override EnumTypeExecution GetTypeExecution() => EnumTypeExecution.AvecTableuir;
}
