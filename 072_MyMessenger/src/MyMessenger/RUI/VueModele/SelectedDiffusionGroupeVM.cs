/*
 * Group node of the selectable diffusion tree: it wraps a diffusion group view model and builds
 * its child nodes, passing itself to them as their parent. The children come from
 * DiffusionBaseEnumerators at construction. Replacing Liste raises a change notification under a
 * name computed once from the property expression.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MyCore.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyMessenger.BI.BI.Classe;
using MyMessenger.RUI.VueModele.Interface;
using MyMessenger.RUI.VueModele.MyDiffusionVM;

namespace MyMessenger.RUI.VueModele;

public sealed class SelectedDiffusionGroupeVM : SelectedDiffusionBaseVM, IMyGroupeVM
{
    private ObservableCollection<SelectedDiffusionBaseVM> _liste;
    /// <summary>
    /// Computed once for the type and reused by every call to the Liste setter.
    /// </summary>
    private static readonly string LISTE_PROPERTY_NAME = ReflexionHelper<SelectedDiffusionGroupeVM>.GetNomMembreAvecAjout(r => r.Liste);

    internal SelectedDiffusionGroupeVM(DiffusionGroupeVM diffusionGroupeVM, SelectedDiffusionGroupeVM parent, ProjetMessengerDC projetMessengerDc, ISelecteur selecteur) : base(diffusionGroupeVM, parent,
                                                                                                                                                                                 selecteur,
                                                                                                                                                                                 diffusionGroupeVM.IsVisible)
    {
        // Assigning through the setter means a change notification is also raised during
        // construction.
        Liste = DiffusionBaseEnumerators.GetListeSelectedDiffusion(diffusionGroupeVM.Liste, this, projetMessengerDc, selecteur);
    }

    #region Properties
    public ObservableCollection<SelectedDiffusionBaseVM> Liste
    {
        get => _liste;
        set {
            _liste = value;
            OnPropertyChanged(LISTE_PROPERTY_NAME);
        }
    }
    #endregion

    #region [IMyGroupe Members]
    /// <summary>
    /// Returns the same collection as a non-generic IList for IMyGroupe callers, so any edit made
    /// through it changes Liste itself.
    /// </summary>
    IList IMyGroupe.Liste => _liste;
    #endregion [IMyGroupe Members]
}
