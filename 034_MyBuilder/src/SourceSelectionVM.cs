using System;
using MyBuilder.RUI.VueModele;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

/// <summary>
/// Vue modèle de sélection de la source.
/// </summary>
internal sealed class SourceSelectionVM : VueModeleBaseDC
{
    /// <summary>
    /// Le configurateur associé.
    /// </summary>
    private readonly ReportContext2 _builderDC;

    /// <summary>
    /// La base de données sélectionnée.
    /// </summary>
    private ISourceVM<MyKernel.BI.BI.Classe.SourceBase> _selectedSourceBase;

    /// <summary>
    /// Le nom de la propieté de <see cref="SelectedSourceBase"/>.
    /// </summary>
    private static readonly string _selectedSourceBasePropertyName;

    /// <summary>
    /// Constructeur statique.
    /// </summary>
    static SourceSelectionVM()
    {
        _selectedSourceBasePropertyName = ReflexionHelper<SourceSelectionVM>.GetNomMembreAvecAjout(x => x.SelectedSourceBase);
    }

    /// <summary>
    /// Constructeur.
    /// </summary>
    internal SourceSelectionVM(ReportContext2 builderDC)
    {
        this._builderDC = builderDC;
    }

    /// <summary>
    /// Accesseur sur <see cref="_builderDC"/>
    /// </summary>
    public ReportContext2 BuilderDC
    {
        get { return this._builderDC; }
    }

    /// <summary>
    /// Accesseur sur <see cref="_selectedSourceBase"/>
    /// </summary>
    public ISourceVM<MyKernel.BI.BI.Classe.SourceBase> SelectedSourceBase
    {
        get { return this._selectedSourceBase; }
        set
        {
            // Reselecting the same source does nothing, so the source is not edited twice and the
            // window is not closed twice.
            if (value != this._selectedSourceBase)
            {
                this._selectedSourceBase = value;
                if (value != null)
                {
                    // The source is passed to the configuration manager only when its bound object
                    // holds a source, but the window still closes for any non-null selection.
                    if (ManagerConfigurationBuilderVM.EstSourceNonNulle(value.ObjetBinded))
                    {
                        BuilderDC.ManagerConfigurationBuilderVM.EditerSourceBase(value.ObjetBinded);
                    }

                    //Attend que le corps du toggle button soit repeint. Sinon le dispatcher congèle jusqu'à la fin de l'éxécution de l'action.
                    GalroVik.RUI.Helper.MyAppDispatcherHelper.BeginInvoquer(new Action(() =>
                    {
                        BuilderDC.CloseCommand.Execute(null);
                    }), System.Windows.Threading.DispatcherPriority.ContextIdle);
                }
                else
                {
                    // A notification is raised only when the selection is cleared, so a bound
                    // control sees the null value.
                    OnPropertyChanged(_selectedSourceBasePropertyName);
                }
            }
        }
    }
}
