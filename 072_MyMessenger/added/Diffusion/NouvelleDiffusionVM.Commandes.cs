using GalroVik.RUI.Vue;
using MyKernel.RUI.VueModele;

/// <summary>
/// The new diffusion dialog's choices: the chosen type shows the Center options, and creating
/// closes the dialog once the name is valid and free.
/// </summary>
internal sealed partial class NouvelleDiffusionVM
{
    private void m_SelecteurType_SelectionChanged(object? sender, SelectionEventArgs e) => OnPropertyChanged(_CstProprieteIsDiffusionCenterBESelected);

    private bool CreerCommandCanExecute() => m_NomFichierValide.IsRespected && m_NomUnique.IsRespected;

    private void CreerCommandExecute() => WindowManager.CloseWindow(this, true, true);
}
