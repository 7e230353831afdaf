using System.Collections.ObjectModel;
using MyKernel.BI.BI.Classe;
using GalroVik.RUI.VueModele;

namespace Dialogs;

/// <summary>
/// A text attribute of the project in the embed settings, with the values that the embedded
/// dashboard is given for it.
/// </summary>
internal sealed class AttributeItemVM : VueModeleBase
{
    internal AttributeItemVM(Attribut attribut) => Attribut = attribut;

    public Attribut Attribut { get; }

    public string Nom => Attribut.Nom;

    public ObservableCollection<DeletableValueItem> Valeurs { get; } = new ObservableCollection<DeletableValueItem>();

    /// <summary>Tells the views that the attribute's values changed.</summary>
    internal void bpe() => OnPropertyChanged(nameof(Valeurs));
}
