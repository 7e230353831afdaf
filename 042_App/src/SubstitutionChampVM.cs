/*
 * Lets the user pick a replacement for a deleted field. The constructor starts the substitution at
 * the deleted field. It then builds one substitution item per destination field of the project's
 * model, drops unusable entries, and exposes the rest as ChampsModele. Selecting an item, or
 * applying, passes that item's bound field to TraitementSubstitution. An information-level rule
 * backed by VerifierChampsSubstitution is registered and checked once at the end of construction.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using App.Views;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using MyData.RUI.VueModele.VueModeleDataService;
using GalroVik.FW.Helper;
using GalroVik.FW.Intf;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.KBBase.VueModelBase.Interface;
using MyKernel.RUI.VueModele;
using GalroVik.RUI.VueModele.VueModeleDataService.Interface;
using MyKernel.BI.BI.Interface.MyEnum;
using MyKernel.RUI.VueModele.MyEnum;

internal sealed partial class SubstitutionChampVM : ProprieteVueModeleDCBaseBase
{
    private readonly SelecteurUnique<ChampSubstitutionBaseVM> _ChampSubstitutionSelecteur;
    private Champ _ChampSubstitution;
    private readonly MyObservableCollectionSimple<ChampSubstitutionBaseVM> _ChampsModele;

    internal SubstitutionChampVM(ProjetDataDC pProjetDataDC, IElementObsolete pObjetAvecUnChampSupprime, Champ pChampSupprime)
    {
        // Runs before the selector exists, so the deleted field is the starting substitution until
        // the user selects something.
        TraitementSubstitution(pChampSubstitution: pChampSupprime);
        
        _ChampSubstitutionSelecteur = new SelecteurUnique<ChampSubstitutionBaseVM>();
        _ChampSubstitutionSelecteur.SelectionChanged += (_, _) =>
        {
            // The handler expects the selected item to be a FieldSubstitutionVM, because it reads
            // its bound field.
            TraitementSubstitution(((FieldSubstitutionVM)_ChampSubstitutionSelecteur.SelectedItem)!.ObjetBinded);
        };
        
        // The factory can return null, and those entries are dropped. The entry equal to the
        // object that held the deleted field is dropped too.
        List<ChampSubstitutionBaseVM> lListeChampSubstitutionBase = Enumerable
            .Select<ChampBaseDestinationBaseVM, ChampSubstitutionBaseVM>(pProjetDataDC.ConstructionModele.ChampsDestinations, lChampBaseDestinationVM => ChampSubstitutionFactory.Factory(lChampBaseDestinationVM.ObjetBinded, null, _ChampSubstitutionSelecteur, pObjetAvecUnChampSupprime)).Where(pChampSubstitutionBaseVM => pChampSubstitutionBaseVM is not null && pChampSubstitutionBaseVM != pObjetAvecUnChampSupprime).ToList();

        // Loops over a separate copy, so removing groups from lListeChampSubstitutionBase does not
        // break the enumeration. Only groups with zero entries are removed.
        foreach (ChampSubstitutionGroupeVM oChampSubstitutionGroupe in lListeChampSubstitutionBase.ToList().OfType<ChampSubstitutionGroupeVM>().ToList())
        {
            if (oChampSubstitutionGroupe.Liste.Count == 0)
            {
                lListeChampSubstitutionBase.Remove(oChampSubstitutionGroupe);
            }
        }
        
        _ChampsModele = new MyObservableCollectionSimple<ChampSubstitutionBaseVM>(lListeChampSubstitutionBase);

        RegleLambda regleLambda = new RegleLambda(this.VerifierChampsSubstitution, EnumRegleIcone.Information);
        Regles.Add(regleLambda);
        
        // Verifies the rules once now, so the rule state is correct before any user action.
        RegleHelper.Verifier(Regles);
    }

    public MyObservableCollectionSimple<ChampSubstitutionBaseVM> ChampsModele => _ChampsModele;

    /// <summary>
    /// True whenever TraitementSubstitution, called without an argument, returns a non-null value.
    /// </summary>
    public bool HasChampSubtitution => TraitementSubstitution() is not null;

    protected override void Appliquer()
    {
        // Unlike the selection handler, this has no null-forgiving operator.
        TraitementSubstitution(pChampSubstitution: ((FieldSubstitutionVM)_ChampSubstitutionSelecteur.SelectedItem).ObjetBinded);
    }

    private ICommand _SupprimerChampCommand;
    public ICommand SupprimerChampCommand => _SupprimerChampCommand ?? (_SupprimerChampCommand = new DelegateCommand(Supprimer));
}
