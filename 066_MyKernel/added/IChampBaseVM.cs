using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;

namespace MyKernel.RUI.VueModele.Interface;

/// <summary>
/// View model of a field or field group in a field tree (ChampVMHelper walks these trees).
/// </summary>
public interface IChampBaseVM : IVueModeleBase
{
}

public interface IChampBaseVM<out T> : IChampBaseVM, IVueModeleBase<T> where T : ChampBase
{
}

/// <summary>
/// Group of a field tree: its Liste holds its direct children.
/// </summary>
public interface IChampGroupeVM : IChampBaseVM, IMyGroupe
{
}
