/*
 * Provides a base for a step-by-step wizard view model whose steps are values of an enum. The
 * constructor registers the steps with a multi-selection selector and selects the first one. The
 * next and previous commands then grow or shrink that selection, and the current step is read back
 * from it. Every selection change raises notifications for the current step, its enum value, its
 * label and the displayed steps, so derived classes only supply step labels and, optionally,
 * per-step rules that are re-checked after each move.
 */
using System.Linq.Expressions;
using System.Windows.Input;
using GalroVik.RUI.VueModele;
using MyTranslation.FW;
using MyCore.FW.Helper;
using GalroVik.FW.Collection;
using GalroVik.FW.Collection.Selecteur;
using System.Collections.ObjectModel;

namespace MyKernel.RUI.VueModele;

public abstract class AssistantBaseDC<T> : ProprieteVueModeleDCBaseBase where T : Enum
{
    /// <summary>
    /// Selection grows as the user advances: moving forward selects one more step and moving back
    /// unselects the current one.
    /// </summary>
    private readonly SelecteurMultiple<EtapeAssistantVM<T>> _etapes = new(nameof(ListeEtapes));
    private readonly MyObservableCollectionSimple<EtapeAssistantVM<T>> _listeEtapes;

    /// <summary>
    /// Static fields in a generic class are computed once per closed type, so each enum gets its
    /// own cached names for the change notifications.
    /// </summary>
    private static readonly string _etapesAffichedName = ReflexionHelper<AssistantBaseDC<T>>.GetNomMembreAvecAjout(_ => _.EtapesAffiched);
    protected static readonly string _EtapeEnCoursName = ReflexionHelper<AssistantBaseDC<T>>.GetNomMembreAvecAjout(_ => _.EtapeEnCours);
    private static readonly string _EnumEtapeEnCoursName = ReflexionHelper<AssistantBaseDC<T>>.GetNomMembreAvecAjout(_ => _.EnumEtapeEnCours);
    private static readonly string _LibelleEtapeEnCoursPropertyName = ReflexionHelper<AssistantBaseDC<T>>.GetNomMembreAvecAjout(_ => _.LibelleEtapeEnCours);
    private static readonly string _ReglesEtapesName = ReflexionHelper<AssistantBaseDC<T>>.GetNomMembreAvecAjout(_ => _.ReglesEtape);

    protected abstract string GetLibelleEtape(T etape);

    protected AssistantBaseDC(Func<SelecteurMultiple<EtapeAssistantVM<T>>, IEnumerable<EtapeAssistantVM<T>>> initialiseurEtapes)
    {
        // The handler is attached before the steps are created so that selecting the first step
        // below already raises these notifications.
        _etapes.SelectionChanged += (_, _) =>
        {
            OnPropertyChanged(_EtapeEnCoursName);
            OnPropertyChanged(_EnumEtapeEnCoursName);
            OnPropertyChanged(_LibelleEtapeEnCoursPropertyName);
            OnPropertyChanged(_etapesAffichedName);
        };
        _listeEtapes = new MyObservableCollectionSimple<EtapeAssistantVM<T>>(initialiseurEtapes(_etapes));
        // The initializer must return at least one step, otherwise First throws.
        ListeEtapes.First().IsSelected = true;
    }

    public MyObservableCollectionSimple<EtapeAssistantVM<T>> ListeEtapes => _listeEtapes;

    public MyObservableCollectionSimple<EtapeAssistantVM<T>> EtapesAffiched
    {
        get
        {
            List<EtapeAssistantVM<T>> etapesAffichedTemp = new();
            foreach (EtapeAssistantVM<T> etapeAssistantVM in ListeEtapes)
            {
                if (!etapesAffichedTemp.Any(_ => _.NumeroEtape == etapeAssistantVM.NumeroEtape))
                {
                    List<EtapeAssistantVM<T>> etapesTemp = ListeEtapes.Where(_ => _.NumeroEtape == etapeAssistantVM.NumeroEtape).ToList();
                    // Shows one step per step number: the first one at or after the current
                    // position, else the last one before it. With A(1), B(2), C(2), D(3) and C
                    // current, this yields A, C and D.
                    EtapeAssistantVM<T> etape = etapesTemp.FirstOrDefault(_ => ListeEtapes.IndexOf(_) >= ListeEtapes.IndexOf(EtapeEnCours)) ?? etapesTemp.LastOrDefault(_ => ListeEtapes.IndexOf(_) < ListeEtapes.IndexOf(EtapeEnCours));
                    if (etape is not null)
                    {
                        etapesAffichedTemp.Add(etape);
                    }
                }
            }
            return new MyObservableCollectionSimple<EtapeAssistantVM<T>>(etapesAffichedTemp);
        }
    }

    /// <summary>
    /// Throws when no step is selected, which the constructor prevents by selecting the first step.
    /// </summary>
    public EtapeAssistantVM<T> EtapeEnCours => _etapes.SelectedItems.Last(_ => _.IsSelected);

    public T EnumEtapeEnCours => EtapeEnCours.Valeur;

    protected void EtapePrecedente()
    {
        int etapeEnCoursIndex = ListeEtapes.IndexOf(EtapeEnCours);
        if (etapeEnCoursIndex > 0)
        {
            // The step before becomes current again, so it is no longer marked as done.
            ListeEtapes.ElementAt(etapeEnCoursIndex - 1).IsOK = false;
        }
        EtapeEnCours.IsSelected = false;
    }

    protected void EtapeSuivante()
    {
        int etapeEnCoursIndex = ListeEtapes.IndexOf(EtapeEnCours);
        // Assumes a following step exists, which CanEtapeSuivanteExecute checks before the command
        // runs.
        ListeEtapes.ElementAt(etapeEnCoursIndex + 1).IsSelected = true;
        ListeEtapes.ElementAt(etapeEnCoursIndex).IsOK = true;
    }

    public string LibelleEtapeEnCours => $"{Traduction.rs_Etape} {EtapeEnCours.NumeroEtape} : {GetLibelleEtape(EnumEtapeEnCours)}";

    private ObservableCollection<RegleBase> _reglesEtape;
    public virtual ObservableCollection<RegleBase> ReglesEtape { get => _reglesEtape; set => _reglesEtape = value; }

    private ICommand _etapeSuivanteCommand;
    public ICommand EtapeSuivanteCommand => _etapeSuivanteCommand ??= new DelegateCommand(EtapeSuivanteExecute, CanEtapeSuivanteExecute);

    protected virtual void EtapeSuivanteExecute()
    {
        EtapeSuivante();
        // Rules are re-checked after the move so that they reflect the new step before the UI is
        // notified.
        RegleHelper.Verifier(ReglesEtape);
        RegleHelper.Verifier(Regles);
        OnPropertyChanged(_ReglesEtapesName);
    }

    /// <summary>
    /// Moving forward requires a following step and every rule of the current step to be respected.
    /// </summary>
    bool CanEtapeSuivanteExecute() => ListeEtapes.IndexOf(EtapeEnCours) < (ListeEtapes.Count - 1) && ReglesEtape.All(_ => _.IsRespected);

    private ICommand _etapePrecedenteCommand;
    public ICommand EtapePrecedenteCommand => _etapePrecedenteCommand ??= new DelegateCommand(EtapePrecedenteExecute, CanEtapePrecedenteExecute);

    protected virtual void EtapePrecedenteExecute()
    {
        EtapePrecedente();
        RegleHelper.Verifier(ReglesEtape);
        RegleHelper.Verifier(Regles);
        OnPropertyChanged(_ReglesEtapesName);
    }

    /// <summary>
    /// Going back is blocked on the first step, whose unselection would leave no current step.
    /// </summary>
    bool CanEtapePrecedenteExecute() => ListeEtapes.IndexOf(EtapeEnCours) > 0;
}
