/*
 * Backs a dialog that edits a lower and an upper bound for an alert, and also holds the zone check
 * used by report filters. AlerteBornesProprieteVM copies Valeur and Valeur2 from the parent alert
 * into two bound strings. Each string is validated by its own RegleStringVide whenever it changes,
 * and Appliquer writes both back to the parent. The zone list is built once from the parent's
 * spreadsheet elements, and the constructor subscribes to their change event, which OnFermer
 * removes, so OnFermer must run when the dialog closes. FiltreZoneRule checks that the operands of
 * a dynamic logical filter are filled in.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using App.Views;
using MyBuilder.RUI.VueModele;
using MyCore.FW.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Regle;
using MyTableur.FW.FW.MyEnum;
using MyTableur.FW.FW.Struct;
using MyTranslation.FW;

#endregion

internal sealed partial class AlerteBornesProprieteVM : ProprieteVueModeleDCBaseBase
{
    #region Membres

    #region Prive

    /// <summary>
    /// Parent alert: its Valeur and Valeur2 are read at construction and written back by Appliquer,
    /// and it also supplies the spreadsheet elements and the IsBuilder flag.
    /// </summary>
    private readonly AlerteVM _VmParent;
    private readonly EnumAlerteAvanced _TypeAlerte;

    private readonly RegleStringVide _ValeurSupRegle;
    private readonly RegleStringVide _ValeurInfRegle;

    private readonly bool _IsBuilder;

    /// <summary>
    /// Zone entries built once in the constructor; both zone views below wrap this same list, each
    /// as its own view with its own grouping.
    /// </summary>
    private readonly List<NommableCategorisedZoneVM> _Zones;

    #endregion

    #region Public

    public bool IsSelectionnerPlageVisible
    {
        get { return _IsBuilder; }
    }

    #endregion

    #region Binding

    #region Zones

    private ListCollectionView _ZonesSuperieur;
    private static readonly string ZonesSuperieurPropertyName = ReflexionHelper<AlerteBornesProprieteVM>.GetNomMembreAvecAjout(x => x.ZonesSuperieur);

    public ListCollectionView ZonesSuperieur
    {
        get { return _ZonesSuperieur; }
        private set
        {
            _ZonesSuperieur = value;
            OnPropertyChanged(ZonesSuperieurPropertyName);
        }
    }

    private ListCollectionView _ZonesInferieur;
    private static readonly string ZonesInferieurPropertyName = ReflexionHelper<AlerteBornesProprieteVM>.GetNomMembreAvecAjout(x => x.ZonesInferieur);

    public ListCollectionView ZonesInferieur
    {
        get { return _ZonesInferieur; }
        private set
        {
            _ZonesInferieur = value;
            OnPropertyChanged(ZonesInferieurPropertyName);
        }
    }

    private bool _IsZonesSuperieurOuvert;
    private static readonly string IsZonesSuperieurOuvertPropertyName = ReflexionHelper<AlerteBornesProprieteVM>.GetNomMembreAvecAjout(x => x.IsZonesSuperieurOuvert);

    public bool IsZonesSuperieurOuvert
    {
        get { return _IsZonesSuperieurOuvert; }
        set
        {
            _IsZonesSuperieurOuvert = value;
            OnPropertyChanged(IsZonesSuperieurOuvertPropertyName);

            // The view is created only the first time the list opens and is then kept, so closing
            // and reopening reuses it; entries are grouped by their category property.
            if (value && ZonesSuperieur == null)
            {
                ZonesSuperieur = new ListCollectionView(_Zones);

                ZonesSuperieur.GroupDescriptions?.Add(new PropertyGroupDescription(NommableCategorisedZoneVM.CategorieName));
            }
        }
    }

    private bool _IsZonesInferieurOuvert;
    private static readonly string IsZonesInferieurOuvertPropertyName = ReflexionHelper<AlerteBornesProprieteVM>.GetNomMembreAvecAjout(x => x.IsZonesInferieurOuvert);

    public bool IsZonesInferieurOuvert
    {
        get { return _IsZonesInferieurOuvert; }
        set
        {
            _IsZonesInferieurOuvert = value;
            OnPropertyChanged(IsZonesInferieurOuvertPropertyName);

            // Same lazy creation as the upper list, as a separate view over the same zone list.
            if (value && ZonesInferieur == null)
            {
                ZonesInferieur = new ListCollectionView(_Zones);

                ZonesInferieur.GroupDescriptions?.Add(new PropertyGroupDescription(NommableCategorisedZoneVM.CategorieName));
            }
        }
    }

    #endregion

    public string TitreFenetre
    {
        get { return _TypeAlerte.GetLibelle(); }
    }

    #region Valeurs

    private static readonly string ValeurSuperieurePropertyName = ReflexionHelper<AlerteBornesProprieteVM>.GetNomMembreAvecAjout(x => x.ValeurSuperieure);
    private string _ValeurSuperieure;

    public string ValeurSuperieure
    {
        get { return _ValeurSuperieure; }
        set
        {
            // The field is stored before the rule runs because the rule reads the value through a
            // delegate; the notification comes last, so bound controls see the new text and its
            // validation state together.
            _ValeurSuperieure = value;

            _ValeurSupRegle.Verifier();

            OnPropertyChanged(ValeurSuperieurePropertyName);
        }
    }

    private static readonly string ValeurInferieurePropertyName = ReflexionHelper<AlerteBornesProprieteVM>.GetNomMembreAvecAjout(x => x.ValeurInferieure);
    private string _ValeurInferieure;

    public string ValeurInferieure
    {
        get { return _ValeurInferieure; }
        set
        {
            _ValeurInferieure = value;

            _ValeurInfRegle.Verifier();

            OnPropertyChanged(ValeurInferieurePropertyName);
        }
    }

    #endregion

    #region Commandes

    private ICommand _SelectionnerPlageCommand;

    public ICommand SelectionnerPlageCommand
    {
        get
        {
            // Created on first access and then cached; the EnumOrdreValeur parameter is passed to
            // both SelectionnerPlage and CanSelectionnerPlage.
            return _SelectionnerPlageCommand ?? (_SelectionnerPlageCommand = new GalroVik.RUI.VueModele.DelegateCommand<EnumOrdreValeur>(
                SelectionnerPlage,
                CanSelectionnerPlage,
                false));
        }
    }

    #endregion

    #endregion

    #endregion

    #region Methodes

    #region Prive

    protected override void Appliquer()
    {
        // The upper bound maps to Valeur2 and the lower bound to Valeur, the same mapping the
        // constructor reads from.
        _VmParent.Valeur2 = ValeurSuperieure;
        _VmParent.Valeur = ValeurInferieure;
    }

    #endregion

    #region Public

    public override void OnFermer()
    {
        // Removes the handler attached in the constructor; without this, the spreadsheet elements
        // keep a reference to this view model after the dialog closes.
        _VmParent.GetElementsTableur().ElementsChanged -= OnElementsChanged;
    }

    #endregion

    #endregion

    #region Constructeur

    internal AlerteBornesProprieteVM(AlerteVM vmParent, EnumAlerteAvanced typeAlerte)
    {
        _VmParent = vmParent;
        // Each spreadsheet zone becomes a categorised entry held in a new list, so this list does
        // not follow the spreadsheet's zone collection by itself.
        _Zones = new List<NommableCategorisedZoneVM>(_VmParent.GetElementsTableur().Zones.Select(x => x.CreerNommableCategorieValeur(false)));
        _VmParent.GetElementsTableur().ElementsChanged += OnElementsChanged;

        _TypeAlerte = typeAlerte;
        _IsBuilder = vmParent.IsBuilder;

        // The second delegate is evaluated at each check and tells whether there are no zones. The
        // rules must exist before the initial values are assigned below, because those setters
        // call Verifier on them.
        _ValeurSupRegle = new RegleStringVide(() => _ValeurSuperieure, () => _Zones.Count == 0, Traduction.rs_ValeurSuperieureDoitEtreRenseigned);
        _ValeurInfRegle = new RegleStringVide(() => _ValeurInferieure, () => _Zones.Count == 0, Traduction.rs_ValeurInferieureDoitEtreRenseigned);

        Regles.Add(_ValeurSupRegle);
        Regles.Add(_ValeurInfRegle);

        ValeurSuperieure = vmParent.Valeur2;
        ValeurInferieure = vmParent.Valeur;
    }

    #endregion
}

/// <summary>
/// Operand one, and operand two when the operator takes two operands, must each have either a
/// selected zone or an entered value.
/// </summary>
internal sealed class FiltreZoneRule : RegleFiltreZone
{
    #region Membres

    #region Prive

    private readonly ReportZoneFilter _Zone;

    #endregion

    #endregion

    #region Constructeur

    internal FiltreZoneRule(FiltreReportVM2 parent, ReportZoneFilter zone) : base(parent, zone)
    {
        _Zone = zone;
    }

    #endregion

    #region Methodes

    #region Prive

    protected override void InternalVerifier()
    {
        // Starts as respected, so the rule passes whenever the filter is not a dynamic formula of
        // LOGIQUE type.
        IsRespected = true;

        if (_Parent.IsFormuleDynamique && _Parent.SelectedTypeFiltre == EnumFiltre.LOGIQUE)
        {
            if (_Zone.SelecteurZone1.SelectedItem == null && !_Zone.IsValeur1Saisie())
            {
                IsRespected = false;
            }

            // The second operand is checked only if the first passed. Example: zone 1 selected, a
            // two-operand operator, no zone 2 and no entered value 2, gives false.
            if (IsRespected)
            {
                if (_Parent.IsOperateur2Operandes)
                {
                    if (_Zone.SelecteurZone2.SelectedItem == null && !_Zone.IsValeur2Saisie())
                    {
                        IsRespected = false;
                    }
                }
            }
        }

        Description = IsRespected ? String.Empty : Traduction.rs_ErreurFiltreZone;
    }

    #endregion

    #endregion
}
