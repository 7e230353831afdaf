/*
 * View model of the wizard step for choosing a source. It reads the manager's sources once, at
 * construction, wraps each one with its server name, and ties them all to one shared single-choice
 * selector. A later change to Sources raises a notification for the bound list.
 */
using System.Collections.Generic;
using System.Linq;
using MyKernel.RUI.Helper;
using MyKernel.RUI.VueModele;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.TradManager;
using MyKernel.RUI.VueModele.Helper;

namespace MyMessenger.RUI.VueModele;

public sealed class AssistantDiffusionCenterChoixProjetDC : ProprieteVueModeleDCBaseBase
{
    private readonly SelecteurUnique<NommableValeurVM<SourceBase>> _selecteurSource;
    private IEnumerable<NommableSourceServeurVM>? _sources;
    /// <summary>
    /// This is the name used in the change notification for Sources.
    /// </summary>
    private static readonly string _vmProperty = ReflexionHelper<AssistantDiffusionCenterChoixProjetDC>.GetNomMembreAvecAjout(x => x.Sources);
    public AssistantDiffusionCenterChoixProjetDC(ManagerProjetClient manager) 
    {
        // The selector must exist before the sources are wrapped, because GetSource hands
        // SelecteurSource to each item.
        _selecteurSource = new SelecteurUnique<NommableValeurVM<SourceBase>>(string.Empty);
        var sources = manager.GetSources();
        Sources = new MyObservableCollectionSimple<NommableSourceServeurVM>(sources.Select(GetSource));
    }

    public SelecteurUnique<NommableValeurVM<SourceBase>> SelecteurSource => _selecteurSource;

    public IEnumerable<NommableSourceServeurVM>? Sources
    {
        get => _sources;
        set
        {
            // The notification is raised even when the same value is assigned again.
            _sources = value;
            OnPropertyChanged(_vmProperty);
        }
    }

    protected override void Appliquer()
    {         
    }

    /// <summary>
    /// A source is listed under its server, by its name.
    /// </summary>
    private NommableSourceServeurVM GetSource(SourceBase source)
    {
        // Both name selectors read the source's Nom, and the selector passed in is shared by every
        // item.
        return new NommableSourceServeurVM(source, NomServeurSourceHelper.GetNomServeur(source), s => s.Nom, s => s.Nom, SelecteurSource);
    }
}
