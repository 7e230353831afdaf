using GalroVik.RUI.Composant.Interface;

namespace MyKernel.RUI.Commun;

/// <summary>
/// A node in a field tree that can be brought into view and walked up through Parent.
/// </summary>
public interface IChampArbre : IElementBringIntoView
{
    IChampArbre Parent { get; }
    ITableMapping TableMapping { get; } //permmettant d'obtenir si on est dans le bon contexte
    string Nom { get; }
}
