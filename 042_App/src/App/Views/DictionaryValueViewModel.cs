/*
 * Wraps one ValeurDictionnaire so an editor can bind to its key, label, description, active flag,
 * qualification, field type and display mask. The three texts are held in ValeurTexteModifiableVM
 * objects, and their NomChanged events copy the edited text back onto the bound object. The mask
 * is edited through three linked choices: category, decimals and currency. Changing any one of
 * them rebuilds a MasqueAffichage from all three, stores it, and refills the decimal and currency
 * option lists for the resulting category. A selection change notifies the owning DicoVM, and an
 * accepted key change raises a NomChanged event whose handler list this class manages itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MyCore.FW.Helper;
using MyData.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Helper;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using EnumMasqueCategorie = MyKernel.RUI.VueModele.MyEnum.EnumMasqueCategorie;
using EnumMasqueDecimale = MyKernel.RUI.VueModele.MyEnum.EnumMasqueDecimale;
using EnumMasqueDevise = MyKernel.RUI.VueModele.Interface.EnumMasqueDevise;

#nullable enable
namespace App.Views;

internal sealed class DictionaryValueViewModel : VueModeleBase<ValeurDictionnaire>
{
    /// <summary>
    /// Owning dictionary view model; each IsSelected assignment calls it so it can refresh its set
    /// of selected values.
    /// </summary>
    private readonly DicoVM dico;

    /// <summary>
    /// Plain flag read and written through GetIsHighlighted/SetIsHighlighted; unlike IsSelected,
    /// changing it raises no property change.
    /// </summary>
    private bool isHighlighted;

    private bool isSelected;

    private static readonly string IsSelectedPropertyName;

    internal static readonly string IsActifPropertyName;

    private ValeurTexteModifiableVM libelle;

    private static readonly string LibellePropertyName;

    public static readonly string LibelleNomPropertyPath;

    private ValeurTexteModifiableVM description;

    private static readonly string DescriptionPropertyName;

    public static readonly string DescriptionNomPropertyPath;

    internal static readonly string QualificationPropertyName;

    private readonly MyObservableNommableValeurCollection<EnumQualification> qualificationsPossibles;

    internal static readonly string TypePropertyName;

    private readonly MyObservableNommableValeurCollection<EnumChamp> typesPossibles;

    internal static readonly string MasquePropertyName;

    private static readonly string CategorieMasquePropertyName;

    private static readonly string DecimaleMasquePropertyName;

    private static readonly string DeviseMasquePropertyName;

    private ValeurTexteModifiableVM clef;

    private static readonly string ClefPropertyName;

    public static readonly string ClefNomPropertyPath;

    private readonly MyObservableCollectionSimple<NommableValeurVM<EnumMasqueDecimale>> decimaleMasques = new MyObservableCollectionSimple<NommableValeurVM<EnumMasqueDecimale>>();

    private readonly MyObservableCollectionSimple<NommableValeurVM<EnumMasqueDevise>> deviseMasques = new MyObservableCollectionSimple<NommableValeurVM<EnumMasqueDevise>>();

    private EventHandler? nomChanged;

    /// <summary>
    /// Property names are resolved once from lambdas rather than typed as literals, so a rename of
    /// a property keeps its change notifications matching.
    /// </summary>
    static DictionaryValueViewModel()
    {
        IsSelectedPropertyName = ReflexionHelper<DictionaryValueViewModel>.GetNomMembreAvecAjout<bool>(e => e.IsSelected);
        IsActifPropertyName = ReflexionHelper<DictionaryValueViewModel>.GetNomMembreAvecAjout<bool>(e => e.IsActif);
        LibellePropertyName = ReflexionHelper<DictionaryValueViewModel>.GetNomMembreAvecAjout<ValeurTexteModifiableVM>(e => e.Libelle);
        // Binding path to the Nom of the Libelle wrapper, built from the property name, the string
        // returned by StringDecoder and NommableValeurBaseVM.NomName; the Description and Clef
        // paths are built the same way.
        LibelleNomPropertyPath = string.Concat(LibellePropertyName, StringDecoder.GetText(-1034664065), NommableValeurBaseVM.NomName);
        DescriptionPropertyName = ReflexionHelper<DictionaryValueViewModel>.GetNomMembreAvecAjout<ValeurTexteModifiableVM>(e => e.Description);
        DescriptionNomPropertyPath = string.Concat(DescriptionPropertyName, StringDecoder.GetText(-1034664065), NommableValeurBaseVM.NomName);
        QualificationPropertyName = ReflexionHelper<DictionaryValueViewModel>.GetNomMembreAvecAjout<NommableValeurVM<EnumQualification>>(e => e.Qualification!);
        TypePropertyName = ReflexionHelper<DictionaryValueViewModel>.GetNomMembreAvecAjout<NommableValeurVM<EnumChamp>>(e => e.Type!);
        MasquePropertyName = ReflexionHelper<DictionaryValueViewModel>.GetNomMembreAvecAjout<MasqueAffichage>(e => e.Masque!);
        CategorieMasquePropertyName = ReflexionHelper<DictionaryValueViewModel>.GetNomMembreAvecAjout<NommableValeurVM<EnumMasqueCategorie>>(e => e.CategorieMasque!);
        DecimaleMasquePropertyName = ReflexionHelper<DictionaryValueViewModel>.GetNomMembreAvecAjout<NommableValeurVM<EnumMasqueDecimale>>(e => e.DecimaleMasque!);
        DeviseMasquePropertyName = ReflexionHelper<DictionaryValueViewModel>.GetNomMembreAvecAjout<NommableValeurVM<EnumMasqueDevise>>(e => e.DeviseMasque!);
        ClefPropertyName = ReflexionHelper<DictionaryValueViewModel>.GetNomMembreAvecAjout<ValeurTexteModifiableVM>(e => e.Clef);
        ClefNomPropertyPath = string.Concat(ClefPropertyName, StringDecoder.GetText(-1034664065), NommableValeurBaseVM.NomName);
    }

    internal DictionaryValueViewModel(DicoVM e, ValeurDictionnaire n)
        : base(n)
    {
        dico = e;
        // Each text wrapper is created from the bound object's current value and subscribed
        // straight away, so edits made through it reach ObjetBinded.
        Clef = new ValeurTexteModifiableVM(ObjetBinded.Clef, null);
        Clef.NomChanged += OnClefNomChanged;
        Libelle = new ValeurTexteModifiableVM(ObjetBinded.Libelle, null);
        Libelle.NomChanged += OnLibelleNomChanged;
        Description = new ValeurTexteModifiableVM(ObjetBinded.Description, null);
        Description.NomChanged += OnDescriptionNomChanged;
        // Only Dimension and Indicateur are offered as qualifications, whereas every EnumChamp
        // from EnumChampHelper is offered as a type.
        List<EnumQualification> y = new List<EnumQualification>
        {
            EnumQualification.Dimension,
            EnumQualification.Indicateur
        };
        qualificationsPossibles = new MyObservableNommableValeurCollection<EnumQualification>(y, (EnumQualification enu) => enu.GetLibelle());
        typesPossibles = new MyObservableNommableValeurCollection<EnumChamp>(EnumChampHelper.GetAllEnumChamp().ToList(), (EnumChamp enu) => enu.GetLibelle());
        // Fills DecimaleMasques and DeviseMasques from the starting mask, so the decimal and
        // currency choices can be matched before the user edits anything.
        OnMasqueChanged(ObjetBinded.Masque);
    }

    internal bool GetIsHighlighted()
    {
        return isHighlighted;
    }

    internal void SetIsHighlighted(bool e)
    {
        isHighlighted = e;
    }

    /// <summary>
    /// The setter raises its change even when the value is the same, and then always asks the
    /// dictionary to re-evaluate the selection.
    /// </summary>
    public bool IsSelected
    {
        get
        {
            return isSelected;
        }
        set
        {
            isSelected = value;
            OnPropertyChanged(IsSelectedPropertyName);
            dico.NotifierValeursSelectionnees();
        }
    }

    public bool IsActif
    {
        get
        {
            return ObjetBinded.IsActif;
        }
        set
        {
            ObjetBinded.IsActif = value;
            OnPropertyChanged(IsActifPropertyName);
        }
    }

    public ValeurTexteModifiableVM Libelle
    {
        get
        {
            return libelle;
        }
        private set
        {
            libelle = value;
            OnPropertyChanged(LibellePropertyName);
        }
    }

    private void OnLibelleNomChanged(object? e, EventArgs n)
    {
        ValeurTexteModifiableVM valeurTexteModifiableVM = (ValeurTexteModifiableVM)e;
        // An empty or null label is ignored, so the bound object keeps its previous label.
        if (!string.IsNullOrEmpty(valeurTexteModifiableVM.Nom))
        {
            ObjetBinded.Libelle = valeurTexteModifiableVM.Nom;
        }
    }

    public ValeurTexteModifiableVM Description
    {
        get
        {
            return description;
        }
        private set
        {
            description = value;
            OnPropertyChanged(DescriptionPropertyName);
        }
    }

    private void OnDescriptionNomChanged(object? e, EventArgs n)
    {
        ValeurTexteModifiableVM valeurTexteModifiableVM = (ValeurTexteModifiableVM)e;
        // Unlike the label and key handlers, this one has no emptiness check, so a cleared
        // description is written through as is.
        ObjetBinded.Description = valeurTexteModifiableVM.Nom;
    }

    public NommableValeurVM<EnumQualification>? Qualification
    {
        get
        {
            // The qualification shown is looked up in the list of choices; a stored value outside
            // Dimension and Indicateur shows as null.
            return QualificationsPossibles.FirstOrDefault(IsCurrentQualification);
        }
        set
        {
            // The enum value is stored on the bound object; the getter then finds the matching
            // entry again through IsCurrentQualification.
            ObjetBinded.Qualification = value.Valeur;
            OnPropertyChanged(QualificationPropertyName);
        }
    }

    public MyObservableNommableValeurCollection<EnumQualification> QualificationsPossibles
    {
        get
        {
            return qualificationsPossibles;
        }
    }

    public NommableValeurVM<EnumChamp>? Type
    {
        get
        {
            // Returns the choice whose value equals the bound type, or null if none matches.
            return TypesPossibles.FirstOrDefault(IsCurrentType);
        }
        set
        {
            ObjetBinded.Type = value.Valeur;
            OnPropertyChanged(TypePropertyName);
        }
    }

    public MyObservableNommableValeurCollection<EnumChamp> TypesPossibles
    {
        get
        {
            return typesPossibles;
        }
    }

    public MasqueAffichage? Masque
    {
        get
        {
            return ObjetBinded.Masque;
        }
        set
        {
            // A null mask is ignored: the stored mask stays unchanged and no notification is
            // raised.
            if (value != null)
            {
                ObjetBinded.Masque = value;
                OnPropertyChanged(MasquePropertyName);
                OnMasqueChanged(value);
            }
        }
    }

    /// <summary>
    /// The three mask sub-properties are derived from Masque, so all three are re-announced after
    /// the option lists are refilled.
    /// </summary>
    private void OnMasqueChanged(MasqueAffichage e)
    {
        RefreshMasqueOptions(e);
        OnPropertyChanged(CategorieMasquePropertyName);
        OnPropertyChanged(DecimaleMasquePropertyName);
        OnPropertyChanged(DeviseMasquePropertyName);
    }

    private void RefreshMasqueOptions(MasqueAffichage e)
    {
        // The category decides which decimal and currency choices are valid, so both lists are
        // cleared and rebuilt from it; the display name of each entry comes from GetStringValue,
        // given the enum name.
        EnumMasqueCategorie enumMasqueCategorie = e.ToEnumMasqueCategorie(EditeurRUI.Produit);
        DecimaleMasques.Clear();
        DecimaleMasques.AddRange(enumMasqueCategorie.GetMasqueDecimales().Select((EnumMasqueDecimale enu) => new NommableValeurVM<EnumMasqueDecimale>(enu, d => d.GetStringValue(d.ToString()))));
        DeviseMasques.Clear();
        DeviseMasques.AddRange(enumMasqueCategorie.GetMasqueDevises().Select((EnumMasqueDevise enu) => new NommableValeurVM<EnumMasqueDevise>(enu, d => d.GetStringValue(d.ToString()))));
    }

    private void ApplyMasque(EnumMasqueCategorie e, EnumMasqueDecimale? n, EnumMasqueDevise? y)
    {
        // Goes through the Masque setter, so a non-null result is stored, announced and triggers
        // the option refresh; a null result leaves everything unchanged.
        Masque = MyKernel.RUI.Helper.ConversionMasqueAffichageHelper.GetMasqueCorrespondant(e, n, y, null);
    }

    public NommableValeurVM<EnumMasqueCategorie>? CategorieMasque
    {
        get
        {
            // Checked first because IsCurrentCategorieMasque converts Masque without a null check.
            if (Masque == null)
            {
                return null;
            }
            return CollectionProprieteChamp.CategoriesMasquesAffichage.FirstOrDefault(IsCurrentCategorieMasque);
        }
        set
        {
            // Keeps the decimal and currency read from the current mask type and combines them
            // with the new category; the combined mask comes from GetMasqueCorrespondant.
            if (value != null)
            {
                EnumMasqueCategorie valeur = value.Valeur;
                EnumMasqueDecimale? n = Masque?.TypeMasque.ToEnumMasqueDecimale();
                EnumMasqueDevise? y = Masque?.TypeMasque.ToEnumMasqueDevise();
                ApplyMasque(valeur, n, y);
            }
            // Raised even when value is null or no mask results, so the bound control re-reads the
            // real category.
            OnPropertyChanged(CategorieMasquePropertyName);
        }
    }

    public MyObservableCollectionSimple<NommableValeurVM<EnumMasqueDecimale>> DecimaleMasques
    {
        get
        {
            return decimaleMasques;
        }
    }

    /// <summary>
    /// Returns null when the current mask's decimal setting is not among the options built for its
    /// category.
    /// </summary>
    public NommableValeurVM<EnumMasqueDecimale>? DecimaleMasque
    {
        get
        {
            return DecimaleMasques.FirstOrDefault(IsCurrentDecimaleMasque);
        }
        set
        {
            if (value != null)
            {
                // The category is recomputed from the current mask, so only the decimal part
                // changes; the currency part is carried over from the existing mask type.
                EnumMasqueCategorie n = Masque.ToEnumMasqueCategorie(EditeurRUI.Produit);
                EnumMasqueDecimale? y = value.Valeur;
                EnumMasqueDevise? n2 = Masque?.TypeMasque.ToEnumMasqueDevise();
                ApplyMasque(n, y, n2);
            }
            OnPropertyChanged(DecimaleMasquePropertyName);
        }
    }

    public MyObservableCollectionSimple<NommableValeurVM<EnumMasqueDevise>> DeviseMasques
    {
        get
        {
            return deviseMasques;
        }
    }

    /// <summary>
    /// Mirrors DecimaleMasque: the category and decimals are kept from the current mask and only
    /// the currency is replaced.
    /// </summary>
    public NommableValeurVM<EnumMasqueDevise>? DeviseMasque
    {
        get
        {
            return DeviseMasques.FirstOrDefault(IsCurrentDeviseMasque);
        }
        set
        {
            if (value != null)
            {
                EnumMasqueCategorie n = Masque.ToEnumMasqueCategorie(EditeurRUI.Produit);
                EnumMasqueDecimale? n2 = Masque?.TypeMasque.ToEnumMasqueDecimale();
                EnumMasqueDevise? y = value.Valeur;
                ApplyMasque(n, n2, y);
            }
            OnPropertyChanged(DeviseMasquePropertyName);
        }
    }

    public ValeurTexteModifiableVM Clef
    {
        get
        {
            return clef;
        }
        private set
        {
            clef = value;
            OnPropertyChanged(ClefPropertyName);
        }
    }

    private void OnClefNomChanged(object? e, EventArgs n)
    {
        ValeurTexteModifiableVM valeurTexteModifiableVM = (ValeurTexteModifiableVM)e;
        // An empty key is ignored, and in that case listeners of NomChanged are not told.
        if (!string.IsNullOrEmpty(valeurTexteModifiableVM.Nom))
        {
            ObjetBinded.Clef = valeurTexteModifiableVM.Nom;
            // Raised only after the new key is stored, so a handler reading Clef on the bound
            // object sees the updated value.
            RaiseNomChanged();
        }
    }

    /// <summary>
    /// Adds the handler without a lock: the current list is read, the handler is combined into it,
    /// and the swap succeeds only if no other thread replaced the field in between. If one did,
    /// CompareExchange returns that newer list and the loop retries with it.
    /// </summary>
    public void AddNomChangedHandler(EventHandler e)
    {
        EventHandler? current = nomChanged;
        EventHandler? expected;
        do
        {
            expected = current;
            EventHandler combined = (EventHandler)Delegate.Combine(expected, e);
            current = Interlocked.CompareExchange(ref nomChanged, combined, expected);
        }
        while (current != expected);
    }

    public void RemoveNomChangedHandler(EventHandler e)
    {
        EventHandler? current = nomChanged;
        EventHandler? expected;
        do
        {
            expected = current;
            // Same retry loop as when adding; removing a handler that was never added leaves the
            // list unchanged.
            EventHandler? remaining = (EventHandler?)Delegate.Remove(expected, e);
            current = Interlocked.CompareExchange(ref nomChanged, remaining, expected);
        }
        while (current != expected);
    }

    private void RaiseNomChanged()
    {
        // The field is read once by the null-conditional call, and null is passed in place of
        // EventArgs.
        nomChanged?.Invoke(this, null);
    }

    private bool IsCurrentQualification(NommableValeurVM<EnumQualification> e)
    {
        return e.Valeur == ObjetBinded.Qualification;
    }

    private bool IsCurrentType(NommableValeurVM<EnumChamp> e)
    {
        return e.Valeur == ObjetBinded.Type;
    }

    /// <summary>
    /// Matches by category derived from the current mask and EditeurRUI.Produit; CategorieMasque
    /// calls this only after confirming Masque is not null.
    /// </summary>
    private bool IsCurrentCategorieMasque(NommableValeurVM<EnumMasqueCategorie> e)
    {
        return e.Valeur == Masque.ToEnumMasqueCategorie(EditeurRUI.Produit);
    }

    /// <summary>
    /// If Masque is null the right side is null, so no non-null option can match.
    /// </summary>
    private bool IsCurrentDecimaleMasque(NommableValeurVM<EnumMasqueDecimale> e)
    {
        return e.Valeur == Masque?.TypeMasque.ToEnumMasqueDecimale();
    }

    private bool IsCurrentDeviseMasque(NommableValeurVM<EnumMasqueDevise> e)
    {
        return e.Valeur == Masque?.TypeMasque.ToEnumMasqueDevise();
    }
}
