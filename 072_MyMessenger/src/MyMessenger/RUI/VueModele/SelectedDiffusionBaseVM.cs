/*
 * Base view model for an entry in a tree of selectable diffusions: it wraps a diffusion view model
 * and links to its parent group. Each instance starts open and takes its visibility from the
 * caller. The parent is reachable only through the explicit IMyComposite.Parent implementation.
 */
using System.ComponentModel;
using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using MyMessenger.RUI.VueModele.Interface;
using MyMessenger.BI.BI.Classe;

namespace MyMessenger.RUI.VueModele;

public abstract class SelectedDiffusionBaseVM : SelectedBaseVM<IDiffusionBaseVM<DiffusionBase>>, IMyCompositeVM
{
    private readonly SelectedDiffusionGroupeVM _parent;

    protected SelectedDiffusionBaseVM(IDiffusionBaseVM<DiffusionBase> objetbinded, SelectedDiffusionGroupeVM parent, ISelecteur selecteur, bool isVisible) : base(objetbinded,
                                                                                                                                                                  selecteur)
    {
        _parent    = parent;
        IsVisible  = isVisible;
        IsOuvert   = true;
    }

    /// <summary>
    /// Casts the bound object to INomModifiable, so reading Nom throws InvalidCastException when
    /// the bound object does not implement it.
    /// </summary>
    public string Nom => ((INomModifiable)ObjetBinded).Nom;

    private SelectedDiffusionGroupeVM GetParent() => _parent;

    #region [IMyComposite Members]
    /// <summary>
    /// Keeps the parent link out of property grids.
    /// </summary>
    [Browsable(false)]
    IMyGroupe IMyComposite.Parent => GetParent();
    #endregion
}
