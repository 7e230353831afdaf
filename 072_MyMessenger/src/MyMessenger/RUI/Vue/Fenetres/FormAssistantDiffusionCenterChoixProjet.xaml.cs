using MyMessenger.RUI.VueModele;
using GalroVik.RUI.Vue.Fenetres;

namespace MyMessenger.RUI.Vue.Fenetres;

/// <summary>
/// Description de FormAssistantDiffusionCenterChoixProjet.
/// </summary>
public sealed partial class FormAssistantDiffusionCenterChoixProjet
{
    /// <summary>
    /// The view model is fixed at construction and stays the data context for the window's whole
    /// life.
    /// </summary>
    public FormAssistantDiffusionCenterChoixProjet(AssistantDiffusionCenterChoixProjetDC dataContext)
    {
        InitializeComponent();
        DataContext = dataContext;
    }

    /// <summary>
    /// Nom unique de la fenêtre. Cette valeur sera utilisée dans la config pour stocker la taille et la position de la fenêtre.
    /// </summary>
    public override string NomUniquePourSizeForm { get; } = nameof(FormAssistantDiffusionCenterChoixProjet);
}
