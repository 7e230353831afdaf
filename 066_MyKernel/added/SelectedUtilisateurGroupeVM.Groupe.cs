namespace MyKernel.RUI.VueModele;

public sealed partial class SelectedUtilisateurGroupeVM
{
    /// <summary>The group's view model in the administration's group list, when the group shows there.</summary>
    public UtilisateurGroupeVM? UtilisateurBaseVM { get; set; }
}
