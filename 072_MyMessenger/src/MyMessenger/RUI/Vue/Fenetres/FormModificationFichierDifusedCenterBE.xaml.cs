/*
 * Code-behind of the window that edits a diffused file configuration. The view model passed in is
 * bound as DataContext on the first activation.
 */
using System;
using MyMessenger.RUI.VueModele;
using GalroVik.RUI.Vue.Fenetres;

namespace MyMessenger.RUI.Vue.Fenetres;

public sealed partial class FormModificationFichierDifusedCenterBE
{
    private readonly ConfigurationFichierDiffusedCenterBEVM _configurationFichierDiffusedCenterBEVM;

    /// <summary>
    /// With this constructor the view-model field stays null, so activation leaves DataContext
    /// unset.
    /// </summary>
    public FormModificationFichierDifusedCenterBE()
    {
        InitializeComponent();
    }

    public FormModificationFichierDifusedCenterBE(ConfigurationFichierDiffusedCenterBEVM configurationFichierDiffusedCenterBevm)
    {
        _configurationFichierDiffusedCenterBEVM = configurationFichierDiffusedCenterBevm;
        InitializeComponent();
    }

    public override string NomUniquePourSizeForm { get; } = nameof(FormModificationFichierDifusedCenterBE);

    protected override void OnActivated(EventArgs e)
    {
        // DataContext is set before base activation, so Activated handlers already see the bound
        // model.
        if (DataContext == null)
            DataContext = _configurationFichierDiffusedCenterBEVM;
        base.OnActivated(e);
    }
}
