#nullable disable

using System;
using System.Collections.Generic;
using System.Linq;
using App.Views;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.RUI.VueModele;
using GalroVik.FW.Helper;
using MyKernel.RUI.VueModele;
using MyCore.FW.Helper;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;
using System.Windows.Data;
using GalroVik.RUI.VueModele;
using System.Windows.Input;
using MyTableur.FW.FW.Struct;

/// <seealso cref="MyKernel.RUI.VueModele.ProprieteVueModeleDCBaseBase" />
internal sealed partial class AdvancedAlerteVM : ProprieteVueModeleDCBaseBase
{
    /// <summary>
    /// The alerte
    /// </summary>
    readonly AlerteVM _alerte;

    /// <summary>
    /// The icone1 regle
    /// </summary>
    readonly AlertIconRule _regleIcone1;

    /// <summary>
    /// The icone2 regle
    /// </summary>
    readonly AlertIconRule _regleIcone2;

    /// <summary>
    /// The icone3 regle
    /// </summary>
    readonly AlertIconRule _regleIcone3;

    /// <summary>
    /// The icone4 regle
    /// </summary>
    readonly AlertIconRule _regleIcone4;

    /// <summary>
    /// The value for type alerte
    /// </summary>
    readonly EnumAlerteAvanced _typeAlerte;

    /// <summary>
    /// The zones
    /// </summary>
    readonly List<NommableCategorisedZoneVM> _zones;

    private static readonly string NameIsFormatAutomatique = ReflexionHelper<AdvancedAlerteVM>.GetNomMembreAvecAjout(x => x.IsFormatAutomatique);
    bool _isFormatAutomatique;
    private static readonly string NameIsInverseIcone = ReflexionHelper<AdvancedAlerteVM>.GetNomMembreAvecAjout(x => x.IsInverseIcone);
    bool _isInverseIcone;
    private static readonly string NameIcone1 = ReflexionHelper<AdvancedAlerteVM>.GetNomMembreAvecAjout(x => x.Icone1);
    private static readonly string NameIcone2 = ReflexionHelper<AdvancedAlerteVM>.GetNomMembreAvecAjout(x => x.Icone2);
    private static readonly string NameIcone3 = ReflexionHelper<AdvancedAlerteVM>.GetNomMembreAvecAjout(x => x.Icone3);
    private static readonly string NameIcone4 = ReflexionHelper<AdvancedAlerteVM>.GetNomMembreAvecAjout(x => x.Icone4);
    private static readonly string NameIcone5 = ReflexionHelper<AdvancedAlerteVM>.GetNomMembreAvecAjout(x => x.Icone5);
    private static readonly string NameOperateur1 = ReflexionHelper<AdvancedAlerteVM>.GetNomMembreAvecAjout(x => x.Operateur1);
    NommableValeurVM<EnumOperateurTableur> _operateur1;
    private static readonly string NameOperateur2 = ReflexionHelper<AdvancedAlerteVM>.GetNomMembreAvecAjout(x => x.Operateur2);
    NommableValeurVM<EnumOperateurTableur> _operateur2;
    private static readonly string NameOperateur3 = ReflexionHelper<AdvancedAlerteVM>.GetNomMembreAvecAjout(x => x.Operateur3);
    NommableValeurVM<EnumOperateurTableur> _operateur3;
    private static readonly string NameOperateur4 = ReflexionHelper<AdvancedAlerteVM>.GetNomMembreAvecAjout(x => x.Operateur4);
    NommableValeurVM<EnumOperateurTableur> _operateur4;
    private static readonly string NameType1 = ReflexionHelper<AdvancedAlerteVM>.GetNomMembreAvecAjout(x => x.Type1);
    NommableValeurVM<EnumTypeProprieteJeuIcone> _type1;
    private static readonly string NameType2 = ReflexionHelper<AdvancedAlerteVM>.GetNomMembreAvecAjout(x => x.Type2);
    NommableValeurVM<EnumTypeProprieteJeuIcone> _type2;
    private static readonly string NameType3 = ReflexionHelper<AdvancedAlerteVM>.GetNomMembreAvecAjout(x => x.Type3);
    NommableValeurVM<EnumTypeProprieteJeuIcone> _type3;
    private static readonly string NameType4 = ReflexionHelper<AdvancedAlerteVM>.GetNomMembreAvecAjout(x => x.Type4);
    NommableValeurVM<EnumTypeProprieteJeuIcone> _type4;
    ListCollectionView _zones1;
    private static readonly string NameZones1 = ReflexionHelper<AdvancedAlerteVM>.GetNomMembreAvecAjout(x => x.Zones1);
    ListCollectionView _zones2;
    private static readonly string NameZones2 = ReflexionHelper<AdvancedAlerteVM>.GetNomMembreAvecAjout(x => x.Zones2);
    ListCollectionView _zones3;
    private static readonly string NameZones3 = ReflexionHelper<AdvancedAlerteVM>.GetNomMembreAvecAjout(x => x.Zones3);
    ListCollectionView _zones4;
    private static readonly string NameZones4 = ReflexionHelper<AdvancedAlerteVM>.GetNomMembreAvecAjout(x => x.Zones4);
    bool _isZones1Ouvert;
    private static readonly string NameIsZones1Ouvert = ReflexionHelper<AdvancedAlerteVM>.GetNomMembreAvecAjout(x => x.IsZones1Ouvert);
    bool _isZones2Ouvert;
    private static readonly string NameIsZones2Ouvert = ReflexionHelper<AdvancedAlerteVM>.GetNomMembreAvecAjout(x => x.IsZones2Ouvert);
    bool _isZones3Ouvert;
    private static readonly string NameIsZones3Ouvert = ReflexionHelper<AdvancedAlerteVM>.GetNomMembreAvecAjout(x => x.IsZones3Ouvert);
    bool _isZones4Ouvert;
    private static readonly string NameIsZones4Ouvert = ReflexionHelper<AdvancedAlerteVM>.GetNomMembreAvecAjout(x => x.IsZones4Ouvert);
    internal static readonly string NameValeurIcone1 = ReflexionHelper<AdvancedAlerteVM>.GetNomMembreAvecAjout(x => x.ValeurIcone1);
    string _valeurIcone1;
    internal static readonly string NameValeurIcone2 = ReflexionHelper<AdvancedAlerteVM>.GetNomMembreAvecAjout(x => x.ValeurIcone2);
    string _valeurIcone2;
    internal static readonly string NameValeurIcone3 = ReflexionHelper<AdvancedAlerteVM>.GetNomMembreAvecAjout(x => x.ValeurIcone3);
    string _valeurIcone3;
    internal static readonly string NameValeurIcone4 = ReflexionHelper<AdvancedAlerteVM>.GetNomMembreAvecAjout(x => x.ValeurIcone4);
    string _valeurIcone4;

    /// <summary>
    /// The selectionner plage command
    /// </summary>
    ICommand _commandSelectionnerPlage;

    /// <summary>
    /// Initializes a new instance of the <see cref="AdvancedAlerteVM" /> class.
    /// </summary>
    /// <param name="alerte">The alerte.</param>
    /// <param name="alerteAvanced">The alerte avanced.</param>
    internal AdvancedAlerteVM(AlerteVM alerte, EnumAlerteAvanced alerteAvanced)
    {
        // The order matters here: the zone list is taken from the spreadsheet elements before
        // subscribing to ElementsChanged. OnFermer removes the handler, so the dialog must always
        // be closed through it, otherwise the elements keep this view model alive.
        _alerte = alerte;
        _zones = new(_alerte.GetElementsTableur().Zones.Select(x => x.CreerNommableCategorieValeur(false)));
        _alerte.GetElementsTableur().ElementsChanged += alerte_ElementsChanged;

        // Only these two operators are offered. An operator stored on the alert that is not one of
        // them leaves the matching OperateurN null, and Appliquer then keeps the alert's existing
        // operator.
        Operateurs = new(new[] { EnumOperateurTableur.Egal, EnumOperateurTableur.SuperieurPlage }.Select(x => new NommableValeurVM<EnumOperateurTableur>(x, o => o.ToString())));
        ProprieteTypes = new(EnumHelper.GetValeurs<EnumTypeProprieteJeuIcone>().Select(x => new NommableValeurVM<EnumTypeProprieteJeuIcone>(x, EnumTypeProprieteJeuIconeHelper.GetLibelle)));
        _typeAlerte = alerteAvanced;
        _isFormatAutomatique = alerte.IsFormatAutomatique;
        _isInverseIcone = alerte.IsInverseIcone;
        _valeurIcone1 = alerte.GetLibelleValeurIcone1();
        _valeurIcone2 = alerte.GetLibelleValeurIcone2();
        _valeurIcone3 = alerte.GetLibelleValeurIcone3();
        _valeurIcone4 = alerte.GetLibelleValeurIcone4();
        // FirstOrDefault yields null when the alert's type is not in ProprieteTypes. Appliquer
        // skips null types, so the alert keeps its stored type.
        _type1 = ProprieteTypes.FirstOrDefault(x => x.Valeur == alerte.GetTypeIcone1());
        _type2 = ProprieteTypes.FirstOrDefault(x => x.Valeur == alerte.GetTypeIcone2());
        _type3 = ProprieteTypes.FirstOrDefault(x => x.Valeur == alerte.GetTypeIcone3());
        _type4 = ProprieteTypes.FirstOrDefault(x => x.Valeur == alerte.GetTypeIcone4());
        _operateur1 = Operateurs.FirstOrDefault(x => x.Valeur == alerte.GetOperateur1());
        _operateur2 = Operateurs.FirstOrDefault(x => x.Valeur == alerte.GetOperateur2());
        _operateur3 = Operateurs.FirstOrDefault(x => x.Valeur == alerte.GetOperateur3());
        _operateur4 = Operateurs.FirstOrDefault(x => x.Valeur == alerte.GetOperateur4());

        // The rules need the value fields already loaded above, since Verifier is run on them
        // straight away. Each rule is keyed by the property name used for its change notification.
        _regleIcone1 = new AlertIconRule(this, NameValeurIcone1);
        _regleIcone2 = new AlertIconRule(this, NameValeurIcone2);
        _regleIcone3 = new AlertIconRule(this, NameValeurIcone3);
        _regleIcone4 = new AlertIconRule(this, NameValeurIcone4);

        this.Regles.Add(_regleIcone1);
        this.Regles.Add(_regleIcone2);
        this.Regles.Add(_regleIcone3);
        this.Regles.Add(_regleIcone4);

        // Running the rules immediately flags values that were already invalid when the dialog
        // opened, before the user edits anything.
        _regleIcone1.Verifier();
        _regleIcone2.Verifier();
        _regleIcone3.Verifier();
        _regleIcone4.Verifier();
    }

    /// <summary>
    /// Operateurs
    /// </summary>
    public MyObservableCollectionSimple<NommableValeurVM<EnumOperateurTableur>> Operateurs { get; }
    public MyObservableCollectionSimple<NommableValeurVM<EnumTypeProprieteJeuIcone>> ProprieteTypes { get; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is format automatique.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is format automatique; otherwise, <c>false</c>.
    /// </value>
    public bool IsFormatAutomatique
    {
        get => _isFormatAutomatique;
        // The automatic-format flag can change whether the values are valid. Every value is
        // re-notified and re-verified, not just the flag.
        set
        {
            _isFormatAutomatique = value;
            this.OnPropertyChanged(NameIsFormatAutomatique);
            this.OnPropertyChanged(NameValeurIcone1);
            this.OnPropertyChanged(NameValeurIcone2);
            this.OnPropertyChanged(NameValeurIcone3);
            this.OnPropertyChanged(NameValeurIcone4);
            _regleIcone1.Verifier();
            _regleIcone2.Verifier();
            _regleIcone3.Verifier();
            _regleIcone4.Verifier();

        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is inverse icone.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is inverse icone; otherwise, <c>false</c>.
    /// </value>
    public bool IsInverseIcone
    {
        get => _isInverseIcone;
        // Reversing changes which image each of the five slots shows, so all Icone getters are
        // re-notified. The values are also re-verified because their validity may depend on the
        // order.
        set
        {
            _isInverseIcone = value;
            this.OnPropertyChanged(NameIsInverseIcone);

            this.OnPropertyChanged(NameIcone1);
            this.OnPropertyChanged(NameIcone2);
            this.OnPropertyChanged(NameIcone3);
            this.OnPropertyChanged(NameIcone4);
            this.OnPropertyChanged(NameIcone5);
            this.OnPropertyChanged(NameValeurIcone1);
            this.OnPropertyChanged(NameValeurIcone2);
            this.OnPropertyChanged(NameValeurIcone3);
            this.OnPropertyChanged(NameValeurIcone4);
            _regleIcone1.Verifier();
            _regleIcone2.Verifier();
            _regleIcone3.Verifier();
            _regleIcone4.Verifier();

        }
    }

    /// <summary>
    /// Gets the icone1.
    /// </summary>
    /// <value>
    /// The icone1.
    /// </value>
    public string Icone1
    {
        // When reversed, the icon shown in slot 1 is the last icon of the set: icon 5 for five
        // icons, icon 4 for four, icon 3 for three. Example: a four-icon set reversed shows icons
        // 4, 3, 2, 1 in slots 1 to 4.
        get
        {
            if (IsInverseIcone)
            {
                return Is5
                    ? GetImageIcone5()
                    : Is4 ? GetImageIcone4() : GetImageIcone3();
            }

            return GetImageIcone1();
        }
    }

    /// <summary>
    /// Gets the icone2.
    /// </summary>
    /// <value>
    /// The icone2.
    /// </value>
    public string Icone2
    {
        get
        {
            // Reversed order only remaps when the set has four or five icons. With three icons the
            // middle slot stays on icon 2, so the fallthrough to GetImageIcone2 is intended.
            if (IsInverseIcone)
            {
                if (Is5)
                {
                    return GetImageIcone4();
                }

                if (Is4)
                {
                    return GetImageIcone3();
                }
            }

            return GetImageIcone2();
        }
    }

    /// <summary>
    /// Gets the icone3.
    /// </summary>
    /// <value>
    /// The icone3.
    /// </value>
    public string Icone3
    {
        get
        {
            if (IsInverseIcone)
            {
                // Reversed, slot 3 mirrors around the set size: icon 3 for five icons, icon 2 for
                // four, icon 1 for three.
                return Is5
                    ? GetImageIcone3()
                    : Is4 ? GetImageIcone2() : GetImageIcone1();
            }

            return GetImageIcone3();
        }
    }

    /// <summary>
    /// Gets the icone4.
    /// </summary>
    /// <value>
    /// The icone4.
    /// </value>
    public string Icone4
    {
        // Slot 4 is only meaningful when Is4 is true. Reversed with four icons it shows icon 1,
        // and with five icons it shows icon 2.
        get
        {
            return IsInverseIcone
                ? Is5
                    ? GetImageIcone2()
                    : GetImageIcone1()
                : GetImageIcone4();
        }
    }

    /// <summary>
    /// Gets the icone5.
    /// </summary>
    /// <value>
    /// The icone5.
    /// </value>
    public string Icone5
    {
        // Slot 5 is only meaningful when Is5 is true. Reversed, it always shows icon 1.
        get
        {
            return IsInverseIcone
                ? GetImageIcone1()
                : GetImageIcone5();
        }
    }

    /// <summary>
    /// Gets the libelle3.
    /// </summary>
    /// <value>
    /// The libelle3.
    /// </value>
    public string Libelle3 => Is4 ? Traduction.rs_OuSiValeur : Traduction.rs_Sinon.ToLower();

    /// <summary>
    /// Gets the libelle4.
    /// </summary>
    /// <value>
    /// The libelle4.
    /// </value>
    public string Libelle4 => Is5 ? Traduction.rs_OuSiValeur : Is4 ? Traduction.rs_Sinon.ToLower() : string.Empty;

    /// <summary>
    /// Gets the libelle5.
    /// </summary>
    /// <value>
    /// The libelle5.
    /// </value>
    public string Libelle5 => Is5 ? Traduction.rs_Sinon.ToLower() : string.Empty;

    /// <summary>
    /// Gets a value indicating whether this instance has at least 4 elements.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance has at least 4 elements; otherwise, <c>false</c>.
    /// </value>
    public bool Is4 => EnumAlerteAvancedHelper.GetNbElement(GetTypeAlerte()) >= 4;

    /// <summary>
    /// Gets a value indicating whether this instance has at least 5 elements.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance has at least 5 elements; otherwise, <c>false</c>.
    /// </value>
    public bool Is5 => EnumAlerteAvancedHelper.GetNbElement(GetTypeAlerte()) >= 5;

    /// <summary>
    /// Gets or sets the opteur1.
    /// </summary>
    /// <value>
    /// The opteur1.
    /// </value>
    public NommableValeurVM<EnumOperateurTableur> Operateur1
    {
        get => _operateur1;
        set
        {
            _operateur1 = value;
            this.OnPropertyChanged(NameOperateur1);
        }
    }

    /// <summary>
    /// Gets or sets the operateur2.
    /// </summary>
    /// <value>
    /// The operateur2.
    /// </value>
    public NommableValeurVM<EnumOperateurTableur> Operateur2
    {
        get => _operateur2;
        set
        {
            _operateur2 = value;
            this.OnPropertyChanged(NameOperateur2);
        }
    }

    /// <summary>
    /// Gets or sets the operateur3.
    /// </summary>
    /// <value>
    /// The operateur3.
    /// </value>
    public NommableValeurVM<EnumOperateurTableur> Operateur3
    {
        get => _operateur3;
        set
        {
            _operateur3 = value;
            this.OnPropertyChanged(NameOperateur3);
        }
    }

    /// <summary>
    /// Gets or sets the operateur4.
    /// </summary>
    /// <value>
    /// The operateur4.
    /// </value>
    public NommableValeurVM<EnumOperateurTableur> Operateur4
    {
        get => _operateur4;
        set
        {
            _operateur4 = value;
            this.OnPropertyChanged(NameOperateur4);
        }
    }

    /// <summary>
    /// Gets or sets the type1.
    /// </summary>
    /// <value>
    /// The type1.
    /// </value>
    public NommableValeurVM<EnumTypeProprieteJeuIcone> Type1
    {
        get => _type1;
        set
        {
            _type1 = value;
            this.OnPropertyChanged(NameType1);
        }
    }

    /// <summary>
    /// Gets or sets the type2.
    /// </summary>
    /// <value>
    /// The type2.
    /// </value>
    public NommableValeurVM<EnumTypeProprieteJeuIcone> Type2
    {
        get => _type2;
        set
        {
            _type2 = value;
            this.OnPropertyChanged(NameType2);
        }
    }

    /// <summary>
    /// Gets or sets the type3.
    /// </summary>
    /// <value>
    /// The type3.
    /// </value>
    public NommableValeurVM<EnumTypeProprieteJeuIcone> Type3
    {
        get => _type3;
        set
        {
            _type3 = value;
            this.OnPropertyChanged(NameType3);
        }
    }

    /// <summary>
    /// Gets or sets the type4.
    /// </summary>
    /// <value>
    /// The type4.
    /// </value>
    public NommableValeurVM<EnumTypeProprieteJeuIcone> Type4
    {
        get => _type4;
        set
        {
            _type4 = value;
            this.OnPropertyChanged(NameType4);
        }
    }

    /// <summary>
    /// Gets the zones1.
    /// </summary>
    /// <value>
    /// The zones1.
    /// </value>
    public ListCollectionView Zones1
    {
        get => _zones1;
        private set
        {
            _zones1 = value;
            this.OnPropertyChanged(NameZones1);
        }
    }

    /// <summary>
    /// Gets the zones2.
    /// </summary>
    /// <value>
    /// The zones2.
    /// </value>
    public ListCollectionView Zones2
    {
        get => _zones2;
        private set
        {
            _zones2 = value;
            this.OnPropertyChanged(NameZones2);
        }
    }

    /// <summary>
    /// Gets the zones3.
    /// </summary>
    /// <value>
    /// The zones3.
    /// </value>
    public ListCollectionView Zones3
    {
        get => _zones3;
        private set
        {
            _zones3 = value;
            this.OnPropertyChanged(NameZones3);
        }
    }

    /// <summary>
    /// Gets the zones4.
    /// </summary>
    /// <value>
    /// The zones4.
    /// </value>
    public ListCollectionView Zones4
    {
        get => _zones4;
        private set
        {
            _zones4 = value;
            this.OnPropertyChanged(NameZones4);
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is zones1 ouvert.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is zones1 ouvert; otherwise, <c>false</c>.
    /// </value>
    public bool IsZones1Ouvert
    {
        get => _isZones1Ouvert;
        set
        {
            _isZones1Ouvert = value;
            this.OnPropertyChanged(NameIsZones1Ouvert);
            // The grouped zone view is built lazily the first time the list opens, and then
            // reused. Each of the four lists gets its own view over the same _zones, so selection
            // and grouping in one do not move the others.
            if (value && this.Zones1 == null)
            {
                this.Zones1 = new(_zones);
                // Zones are grouped by category. The null-conditional guards against a view
                // without group descriptions.
                this.Zones1.GroupDescriptions?.Add(new PropertyGroupDescription(NommableCategorieValeurBaseVM<Zone>.CategorieName));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is zones2 ouvert.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is zones2 ouvert; otherwise, <c>false</c>.
    /// </value>
    public bool IsZones2Ouvert
    {
        get => _isZones2Ouvert;
        set
        {
            _isZones2Ouvert = value;
            this.OnPropertyChanged(NameIsZones2Ouvert);
            if (value && this.Zones2 == null)
            {
                this.Zones2 = new(_zones);
                this.Zones2.GroupDescriptions?.Add(new PropertyGroupDescription(NommableCategorieValeurBaseVM<Zone>.CategorieName));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is zones3 ouvert.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is zones3 ouvert; otherwise, <c>false</c>.
    /// </value>
    public bool IsZones3Ouvert
    {
        get => _isZones3Ouvert;
        set
        {
            _isZones3Ouvert = value;
            this.OnPropertyChanged(NameIsZones3Ouvert);
            if (value && this.Zones3 == null)
            {
                this.Zones3 = new(_zones);
                this.Zones3.GroupDescriptions?.Add(new PropertyGroupDescription(NommableCategorieValeurBaseVM<Zone>.CategorieName));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is zones4 ouvert.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is zones4 ouvert; otherwise, <c>false</c>.
    /// </value>
    public bool IsZones4Ouvert
    {
        get => _isZones4Ouvert;
        set
        {
            _isZones4Ouvert = value;
            this.OnPropertyChanged(NameIsZones4Ouvert);
            if (value && this.Zones4 == null)
            {
                this.Zones4 = new(_zones);
                this.Zones4.GroupDescriptions?.Add(new PropertyGroupDescription(NommableCategorieValeurBaseVM<Zone>.CategorieName));
            }
        }
    }

    /// <summary>
    /// Gets or sets the valeur icone1.
    /// </summary>
    /// <value>
    /// The valeur icone1.
    /// </value>
    public string ValeurIcone1
    {
        get => _valeurIcone1;
        set
        {
            // The field is set before Verifier so that the rule checks the new value. The
            // notification comes afterwards, so bindings see the updated validation state.
            _valeurIcone1 = value;
            _regleIcone1.Verifier();
            this.OnPropertyChanged(NameValeurIcone1);
        }
    }

    /// <summary>
    /// Gets or sets the valeur icone2.
    /// </summary>
    /// <value>
    /// The valeur icone2.
    /// </value>
    public string ValeurIcone2
    {
        get => _valeurIcone2;
        set
        {
            _valeurIcone2 = value;
            _regleIcone2.Verifier();
            this.OnPropertyChanged(NameValeurIcone2);
        }
    }

    /// <summary>
    /// Gets or sets the valeur icone3.
    /// </summary>
    /// <value>
    /// The valeur icone3.
    /// </value>
    public string ValeurIcone3
    {
        get => _valeurIcone3;
        set
        {
            _valeurIcone3 = value;
            _regleIcone3.Verifier();
            this.OnPropertyChanged(NameValeurIcone3);
        }
    }

    /// <summary>
    /// Gets or sets the valeur icone4.
    /// </summary>
    /// <value>
    /// The valeur icone4.
    /// </value>
    public string ValeurIcone4
    {
        get => _valeurIcone4;
        set
        {
            _valeurIcone4 = value;
            _regleIcone4.Verifier();
            this.OnPropertyChanged(NameValeurIcone4);
        }
    }

    /// <summary>
    /// Gets the selectionner plage command.
    /// </summary>
    /// <value>
    /// The selectionner plage command.
    /// </value>
    public ICommand SelectionnerPlageCommand
    {
        // The command is created on first access and cached. Its parameter tells which icon the
        // range selection is for.
        get { return _commandSelectionnerPlage ?? (_commandSelectionnerPlage = new DelegateCommand<EnumIcone>(ExecuteSelectionnerPlage, null, false)); }
    }

    /// <summary>
    /// Applies the values to the alerte.
    /// </summary>
    protected override void Appliquer()
    {
        // These write-backs happen only when the dialog is applied. Until then, edits stay in this
        // view model.
        _alerte.IsFormatAutomatique = IsFormatAutomatique;
        _alerte.IsInverseIcone = IsInverseIcone;
        // A null operator or type means nothing matching was selected or found, and the alert
        // keeps its current setting.
        if (Operateur1 != null)
        {
            _alerte.SetOperateur1(Operateur1.Valeur);
        }

        if (Operateur2 != null)
        {
            _alerte.SetOperateur2(Operateur2.Valeur);
        }

        if (Operateur3 != null)
        {
            _alerte.SetOperateur3(Operateur3.Valeur);
        }

        if (Operateur4 != null)
        {
            _alerte.SetOperateur4(Operateur4.Valeur);
        }

        if (Type1 != null)
        {
            _alerte.SetTypeIcone1(Type1.Valeur);
        }

        if (Type2 != null)
        {
            _alerte.SetTypeIcone2(Type2.Valeur);
        }

        if (Type3 != null)
        {
            _alerte.SetTypeIcone3(Type3.Valeur);
        }

        if (Type4 != null)
        {
            _alerte.SetTypeIcone4(Type4.Valeur);
        }

        // Values are written unconditionally, including null or empty text, unlike operators and
        // types.
        _alerte.SetLibelleValeurIcone1(ValeurIcone1);
        _alerte.SetLibelleValeurIcone2(ValeurIcone2);
        _alerte.SetLibelleValeurIcone3(ValeurIcone3);
        _alerte.SetLibelleValeurIcone4(ValeurIcone4);
    }

    /// <summary>
    /// Called when [fermer].
    /// </summary>
    public override void OnFermer()
    {
        // This detaches the handler added in the constructor. Skipping this call leaves the
        // subscription in place.
        _alerte.GetElementsTableur().ElementsChanged -= alerte_ElementsChanged;
    }
}
