/*
 * Wraps a DiffusionVM as a job node of a selection tree and tracks one run of it: blocking and
 * warning rules, step text, percentage, state, timer and error texts. Each setter raises
 * PropertyChanged with a name cached in a static field, and also raises the names of properties
 * computed from the value it sets. The constructor builds and checks the rules only when the bound
 * object is loaded, then resets progress. A run goes through ResetProgression, StartProgression
 * and CompleteProgression, and all three share the timer that the reset creates.
 */
using GalroVik.FW.MyEnum;
using System.ComponentModel;
using System.Windows.Input;
using MyMessenger.BI.BI.Classe;
using MyMessenger.RUI.VueModele.Interface;
using MyCore.FW.Helper;
using GalroVik.FW.Classe;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyMessenger.RUI.VueModele.MyDiffusionVM;
using MyMessenger.RUI.VueModele.SearchFilterTree;
using MyMessenger.RUI.VueModele.SearchFilterTree.Interface;
using System;
using MyKernel.RUI.VueModele.Regle;

namespace MyMessenger.RUI.VueModele;

public sealed class SelectedDiffusionVM : SelectedDiffusionBaseVM, IRecherchable
{
    private readonly ProjetMessengerDC _projetMessengerDC;
    private readonly DiffusionVM _diffusionVM;
    private RegleBase _isRegleValide;
    /// <summary>
    /// Property names are computed once from member expressions and reused by every notification
    /// below.
    /// </summary>
    private static readonly string PropIsRegleValide = ReflexionHelper<SelectedDiffusionVM>.GetNomMembreAvecAjout(x => x.IsRegleValide);
    private RegleBase _isAvertissementValide;
    private static readonly string PropIsAvertissementValide = ReflexionHelper<SelectedDiffusionVM>.GetNomMembreAvecAjout(x => x.IsAvertissementValide);
    private static readonly string PropDateDerniereDiffusion = ReflexionHelper<SelectedDiffusionVM>.GetNomMembreAvecAjout(x => x.DateDerniereDiffusion);
    private string _etapeProgression;
    private static readonly string PropEtapeProgression = ReflexionHelper<SelectedDiffusionVM>.GetNomMembreAvecAjout(x => x.EtapeProgression);
    private int _progression;
    private static readonly string PropProgression = ReflexionHelper<SelectedDiffusionVM>.GetNomMembreAvecAjout(x => x.Progression);
    private ChronometreRUI _duree;
    private static readonly string PropDuree = ReflexionHelper<SelectedDiffusionVM>.GetNomMembreAvecAjout(x => x.Duree);
    private string _detailErreur;
    private static readonly string PropDetailErreur = ReflexionHelper<SelectedDiffusionVM>.GetNomMembreAvecAjout(x => x.DetailErreur);
    private string _erreur;
    private static readonly string PropErreur = ReflexionHelper<SelectedDiffusionVM>.GetNomMembreAvecAjout(x => x.Erreur);
    private static readonly string PropIsErreur = ReflexionHelper<SelectedDiffusionVM>.GetNomMembreAvecAjout(x => x.IsErreur);
    private static readonly string PropIsAnyMessageErreur = ReflexionHelper<SelectedDiffusionVM>.GetNomMembreAvecAjout(x => x.IsAnyMessageErreur);
    private EnumEtatProgression _etatProgression;
    private static readonly string PropEtatProgression = ReflexionHelper<SelectedDiffusionVM>.GetNomMembreAvecAjout(x => x.EtatProgression);
    private static readonly string PropLibelleEtatProgression = ReflexionHelper<SelectedDiffusionVM>.GetNomMembreAvecAjout(x => x.LibelleEtatProgression);
    internal static readonly string isChargedOpacityName = ReflexionHelper<SelectedDiffusionVM>.GetNomMembreAvecAjout(x => x.IsChargedOpacity);

    public DiffusionVM Diffusion => _diffusionVM;

    public RegleBase IsRegleValide
    {
        get => _isRegleValide;
        private set
        {
            _isRegleValide = value;
            OnPropertyChanged(PropIsRegleValide);
        }
    }

    public RegleBase IsAvertissementValide
    {
        get => _isAvertissementValide;
        private set
        {
            _isAvertissementValide = value;
            OnPropertyChanged(PropIsAvertissementValide);
        }
    }

    public EnumTypeDiffusion Type => Diffusion.Type;

    public DateTime? DateDerniereDiffusion
    {
        // Reads and writes go straight to the bound object, so the date is stored on the
        // diffusion, not in this wrapper.
        get => Diffusion.ObjetBinded.DateDerniereExpedition;
        set
        {
            Diffusion.ObjetBinded.DateDerniereExpedition = value;
            OnPropertyChanged(PropDateDerniereDiffusion);
        }
    }

    public string EtapeProgression
    {
        get => _etapeProgression;
        internal set
        {
            _etapeProgression = value;
            OnPropertyChanged(PropEtapeProgression);
        }
    }

    public int Progression
    {
        get => _progression;
        set
        {
            _progression = value;
            OnPropertyChanged(PropProgression);
        }
    }

    public ChronometreRUI Duree
    {
        get => _duree;
        private set
        {
            _duree = value;
            OnPropertyChanged(PropDuree);
        }
    }

    public string DetailErreur
    {
        get => _detailErreur;
        set
        {
            _detailErreur = value;
            OnPropertyChanged(PropDetailErreur);
            // Also raises Erreur, so bindings on Erreur refresh even when only the detail changes.
            OnPropertyChanged(PropErreur);
        }
    }

    public string Erreur
    {
        get => _erreur;
        set
        {
            _erreur = value;
            OnPropertyChanged(PropErreur);
            // IsAnyMessageErreur is computed from Erreur, so it is announced here.
            OnPropertyChanged(PropIsAnyMessageErreur);
        }
    }

    /// <summary>
    /// Null and empty both give false; any text gives true.
    /// </summary>
    public bool IsAnyMessageErreur => !string.IsNullOrEmpty(Erreur);

    /// <summary>
    /// Erreur and TermineAvecErreur count as errors; for example, EnCours gives false.
    /// </summary>
    public bool IsErreur => EtatProgression is EnumEtatProgression.Erreur or EnumEtatProgression.TermineAvecErreur;

    /// <summary>
    /// A job runs only while its blocking rules hold.
    /// </summary>
    public bool IsExecutable => IsRegleValide?.IsRespected == true;

    /// <summary>
    /// A job inside a group.
    /// </summary>
    public bool IsFille => ((GalroVik.FW.Interface.IMyComposite)this).Parent != null;

    public EnumEtatProgression EtatProgression
    {
        get => _etatProgression;
        set
        {
            _etatProgression = value;
            OnPropertyChanged(PropEtatProgression);
            OnPropertyChanged(PropIsErreur);
            OnPropertyChanged(PropLibelleEtatProgression);
        }
    }

    public string LibelleEtatProgression => EtatETLHelper.GetLibelle(EtatProgression);
    private ICommand _etatCommand;

    /// <summary>
    /// Unloaded diffusions are drawn at 0.6 opacity, loaded ones fully opaque.
    /// </summary>
    public double IsChargedOpacity => Diffusion.ObjetBinded.IsCharged ? 1 : 0.6;

    /// <summary>
    /// Created on first read and then reused.
    /// </summary>
    public ICommand EtatCommand => _etatCommand ?? (_etatCommand = new DelegateCommand(ExecuteEtatCommand));

    private void ExecuteEtatCommand()
    {
        // Shows the error text with the state label, and offers the detail panel only when
        // DetailErreur has text.
        Prompt.ShowMessage(Erreur, EnumCustomDialogIcons.Erreur, EnumBoutonsDialog.Ok, EtatETLHelper.GetLibelle(EtatProgression), DetailErreur, isOuvrirDetail: StringHelper.IsStringNotNullOrEmpty(DetailErreur));
    }

    internal void ResetProgression()
    {
        // Jobs whose blocking rules fail keep their current state, error text and timer, so the
        // failure set by InitializeRules stays visible.
        if (!IsRegleValide.IsRespected)
        {
            return;
        }

        // Every run field goes through its property, so each cleared value is announced to
        // bindings.
        EtapeProgression = string.Empty;
        Progression = 0;
        EtatProgression = EnumEtatProgression.EnAttente;
        DetailErreur = string.Empty;
        Erreur = string.Empty;
        // A fresh timer for each run; StartProgression and CompleteProgression act on this
        // instance.
        Duree = new ChronometreRUI();
    }

    internal void StartProgression()
    {
        // Uses the timer created by ResetProgression.
        Duree.Start();
        EtatProgression = EnumEtatProgression.EnCours;
    }

    internal void CompleteProgression(EnumEtatProgression enumEtatProgression)
    {
        Duree.Stop();
        EtatProgression = enumEtatProgression;
        // Whatever the outcome, the bar ends at 100 and the step text shows the label of the final
        // state.
        Progression = 100;
        EtapeProgression = EtatETLHelper.GetLibelle(enumEtatProgression);
    }

    internal SelectedDiffusionVM(DiffusionVM diffusion, SelectedDiffusionGroupeVM diffusionGroupeVM, ProjetMessengerDC projetMessengerDC, ISelecteur selecteur) : base(diffusion, diffusionGroupeVM, selecteur, diffusion.IsVisible)
    {
        _projetMessengerDC = projetMessengerDC;
        _diffusionVM = diffusion;
        
        // Only a loaded object gets its rules built; an unloaded one gets empty composites so
        // ResetProgression below has a rule to read.
        if (diffusion.ObjetBinded.IsCharged)
        {
            InitializeRules();
        }
        else
        {
            IsRegleValide = new RegleComposite([]);
            IsAvertissementValide = new RegleComposite([]);
        }
        // Runs after the rules are set because it reads IsRegleValide.IsRespected.
        ResetProgression();
    }

    internal void InitializeRules()
    {
        // The view model and both composites are built only when the diffusion is not yet
        // associated; otherwise the composites already held are verified again.
        if (!Diffusion.AssociedVueModele)
        {
            Diffusion.Initialiser(new ConstructionDiffusionVM(Diffusion, _projetMessengerDC));

            IsRegleValide = new RegleComposite(Diffusion.Regles.ToList());
            IsAvertissementValide = new RegleComposite(Diffusion.Avertissements.ToList());
        }
        
        // Both composites are verified before IsRespected and Description are read.
        IsRegleValide.Verifier();
        IsAvertissementValide.Verifier();
        
        // Only a failed blocking rule changes state, not a warning: the job is marked
        // TermineAvecErreur with the rule description as its error.
        if (!IsRegleValide.IsRespected)
        {
            EtatProgression = EnumEtatProgression.TermineAvecErreur;
            Erreur = IsRegleValide.Description;
        }
    }

    public bool IsMatchRecherche(string recherche, bool isRechercherGroupe = false)
    {
        // Case-insensitive substring match on Nom; for example "rap" matches "Rapport mensuel".
        return Nom.Contains(recherche, StringComparison.OrdinalIgnoreCase);
    }
}
