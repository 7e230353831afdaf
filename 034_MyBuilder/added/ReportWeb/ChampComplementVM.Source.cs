using MyKernel.RUI.VueModele;

namespace MyBuilder.RUI.VueModele;

public partial class ChampComplementVM
{
    /// <summary>
    /// The field that the formula reads changed: the formula is shown again with the fields' names, and the field's
    /// rules are checked again.
    /// </summary>
    internal void SourceChanged()
    {
        OnPropertyChanged(texteFormulePropertyName);
        RegleHelper.Verifier(Regles);
    }
}
