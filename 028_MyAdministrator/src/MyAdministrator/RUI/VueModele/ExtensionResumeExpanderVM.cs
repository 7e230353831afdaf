/*
 * Summarises an extension's items for an expander: how many are in the extension, and whether none
 * is. The sealed export variant takes its list from an export extension and registers itself
 * there. The extension can then call NotifySelectionChanged, which raises change notifications for
 * both computed properties. Property names are resolved once through a reflection helper.
 */
using MyCore.FW.Helper;
using System.Collections.Generic;

using MyKernel.RUI.VueModele.Interface;

using GalroVik.RUI.VueModele;

using MyKernel.BI.BI.Interface;

namespace MyAdministrator.RUI.VueModele;

public abstract class ExtensionResumeExpanderBaseVM<U, T> : VueModeleBase where U : IExtensionItemBaseVM where T : INom
{
    /// <summary>
    /// Static fields exist once per closed generic type, so each U and T pair resolves these names
    /// separately.
    /// </summary>
    protected static readonly string _NombreSelectedName = ReflexionHelper<ExtensionResumeExpanderBaseVM<U, T>>.GetNomMembreAvecAjout(cc => cc.NombreSelected);
    protected static readonly string _HasNoItemSelectedName = ReflexionHelper<ExtensionResumeExpanderBaseVM<U, T>>.GetNomMembreAvecAjout(cc => cc.HasNoItemSelected);
    protected static readonly string _ListeName = ReflexionHelper<ExtensionResumeExpanderBaseVM<U, T>>.GetNomMembreAvecAjout(cc => cc.Liste);
    private readonly IEnumerable<IExtensionItemBaseVM> _Liste;

    /// <summary>
    /// Recounted on every read with nothing cached, which is why selection changes must raise
    /// notifications explicitly.
    /// </summary>
    public int NombreSelected => this._Liste.CountItemIsInExtension();
    public bool HasNoItemSelected => this.NombreSelected == 0;
    public IEnumerable<IExtensionItemBaseVM> Liste
    {
        get => this._Liste;
        init => this._Liste = value;
    }

    internal void NotifyListeChanged() => this.OnPropertyChanged(ExtensionResumeExpanderBaseVM<U, T>._ListeName);

    public abstract bool IsVisible { get; }
}

/// <summary>
/// The base is closed with IExtensionItemBaseVM as U, so this type's own U only constrains the
/// extension it is built from.
/// </summary>
public sealed class ExtensionResumeExpanderExportVM<U, T> : ExtensionResumeExpanderBaseVM<IExtensionItemBaseVM, T> where U : IICheckableArborescent, IExportableBaseVM<T>, IVueModeleBase<T> where T : class, INom
{
    internal ExtensionResumeExpanderExportVM(ExportExtensionBaseVM<U, T> extDC)
    {
        this.Liste = extDC.ListeItemVM;
        extDC.SetExpanderResume(this);
    }

    internal void NotifySelectionChanged()
    {
        this.OnPropertyChanged(ExtensionResumeExpanderBaseVM<IExtensionItemBaseVM, T>._NombreSelectedName);
        this.OnPropertyChanged(ExtensionResumeExpanderBaseVM<IExtensionItemBaseVM, T>._HasNoItemSelectedName);
    }

    public override bool IsVisible => true;
}
