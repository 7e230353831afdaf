/*
 * Edits a trend formatting through undoable properties for its active flag, threshold and
 * application mode. Each setter wraps the change in a ChangerPropriete and hands it to the
 * UndoRedoManager, which performs it. The change then reaches the model through a private Set
 * method, which raises PropertyChanged on the public property's name. For the active flag and the
 * application mode, that method also re-runs the required-fields rule. The class also exposes a
 * colour palette over the model's colour and a list of every application mode value.
 */
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.VueModele.Regles;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.Classe.Theme.Nuancier;
using VelmeRex.BI.Interface.Theme;
using MyCore.FW.Helper;
using GalroVik.FW.Helper;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW;

namespace MyPage.RUI.VueModele;

public sealed class MiseEnFormeTendanceVM : VueModeleBase<MiseEnFormeTendance>
{
    #region Fields

    private readonly UndoRedoManager um;
    private readonly RegleReportChampsNecessaires reglecm;

    private readonly NuancierVM nuancier;

    /// <summary>
    /// Names are resolved once by reflection; the Set methods raise them so bindings refresh on do,
    /// undo and redo alike.
    /// </summary>
    private static readonly string NomIsActifUndoRedo = ReflexionHelper<MiseEnFormeTendanceVM>.GetNomMembreAvecAjout(x => x.IsActifUndoRedo);
    private static readonly string NomSeuilUndoRedo = ReflexionHelper<MiseEnFormeTendanceVM>.GetNomMembreAvecAjout(x => x.SeuilUndoRedo);
    private static readonly string NomApplicationMiseEnFormeUndoRedo = ReflexionHelper<MiseEnFormeTendanceVM>.GetNomMembreAvecAjout(x => x.ApplicationMiseEnFormeUndoRedo);

    #endregion

    #region Constructors

    internal MiseEnFormeTendanceVM(MiseEnFormeTendance miseEnFormeTendance, IThemeDashboard theme, UndoRedoManager undoRedoManager,
        RegleReportChampsNecessaires champsNecessairesManager) : base(miseEnFormeTendance)
    {
        um = undoRedoManager;
        reglecm = champsNecessairesManager;

        NuancierTendanceKPI nuancierDefaut = new(theme);

        // The palette edits the model's Couleur, with the theme's trend KPI palette as its
        // default.
        nuancier = new NuancierVM(ObjetBinded.Couleur, nuancierDefaut, new SelecteurUnique<CouleurNuancierVM>(ConfigStore.GetValue(1897962286)));

        // Every EnumMiseEnFormeKPI value is listed with its label, so any defined model value has
        // a matching entry.
        List<EnumMiseEnFormeKPI> mesValeurs = EnumHelper.GetValeurs<EnumMiseEnFormeKPI>().ToList();
        SelecteurUnique<NommableValeurVM<EnumMiseEnFormeKPI>> filtreNull = new(string.Empty);
        ApplicationMiseEnFormes = new MyObservableNommableValeurCollection<EnumMiseEnFormeKPI>(mesValeurs, x => x.GetLibelle(), filtreNull);
    }

    #endregion

    #region Properties

    #region Nuancier

    public NuancierVM Nuancier => nuancier;

    #endregion

    #region IsActif

    private bool GetIsActif()
    {
        return ObjetBinded.IsActif;
    }

    private void SetIsActif(bool v)
    {
        ObjetBinded.IsActif = v;
        // The required-fields rule is re-checked on every change of the active state, including
        // those replayed by undo and redo.
        reglecm.Verifier();
        OnPropertyChanged(NomIsActifUndoRedo);
    }

    public bool IsActifUndoRedo
    {
        get
        {
            return GetIsActif();
        }
        set
        {
            // The setter never writes the model itself: it captures the current value as the one
            // to restore and lets AjouterEtDo apply the new one.
            ChangerPropriete<MiseEnFormeTendanceVM, bool> undoRedo = new(this, (vm, v) => vm.SetIsActif(v), GetIsActif(), value, Traduction.rs_EtatMiseEnForme);
            um.AjouterEtDo(undoRedo);
        }
    }

    #endregion

    #region Seuil

    private double GetSeuil()
    {
        return ObjetBinded.Seuil;
    }

    private void SetSeuil(double v)
    {
        ObjetBinded.Seuil = v;
        // Unlike the other two properties, a threshold change does not re-run the required-fields
        // rule.
        OnPropertyChanged(NomSeuilUndoRedo);
    }

    public double SeuilUndoRedo
    {
        get
        {
            return GetSeuil();
        }
        set
        {
            ChangerPropriete<MiseEnFormeTendanceVM, double> undoRedo = new(this, (vm, v) => vm.SetSeuil(v), GetSeuil(), value, Traduction.rs_EtatMiseEnForme);
            um.AjouterEtDo(undoRedo);
        }
    }

    #endregion

    #region ApplicationMiseEnForme

    public MyObservableNommableValeurCollection<EnumMiseEnFormeKPI> ApplicationMiseEnFormes { get; }

    private EnumMiseEnFormeKPI GetApplicationMiseEnForme()
    {
        return ObjetBinded.ApplicationMiseEnForme;
    }

    private void SetApplicationMiseEnForme(EnumMiseEnFormeKPI v)
    {
        ObjetBinded.ApplicationMiseEnForme = v;
        reglecm.Verifier();
        OnPropertyChanged(NomApplicationMiseEnFormeUndoRedo);
    }

    public NommableValeurVM<EnumMiseEnFormeKPI> ApplicationMiseEnFormeUndoRedo
    {
        get
        {
            // First throws if no entry matches the model's value; every defined enum value is in
            // the list, so any defined value finds its entry.
            return ApplicationMiseEnFormes.First(x => IsItemCourant(x));
        }
        set
        {
            // Only the entry's Valeur is recorded, so undo restores the enum value, not the list
            // item.
            ChangerPropriete<MiseEnFormeTendanceVM, EnumMiseEnFormeKPI> undoRedo = new(this, (vm, v) => vm.SetApplicationMiseEnForme(v), GetApplicationMiseEnForme(), value.Valeur,
                                                                                       Traduction.rs_ApplicationMiseEnForme);
            um.AjouterEtDo(undoRedo);
        }
    }

    private bool IsItemCourant(NommableValeurVM<EnumMiseEnFormeKPI> item)
    {
        return item.Valeur == GetApplicationMiseEnForme();
    }

    #endregion

    #endregion
}
