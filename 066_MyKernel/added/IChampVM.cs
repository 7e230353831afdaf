using MyKernel.BI.BI.Classe;

namespace MyKernel.RUI.VueModele.Interface;

/// <summary>
/// View model of a model field: the field, its name and its identifier (name rules, field deletion, the filter's field choice).
/// </summary>
public interface IChampVM : IVueModeleBase<Champ>
{
    string Nom { get; }

    string Identifiant { get; }
}
