/*
 * Sort view-model contract exposing an EnumTri kind and the underlying ITriBase.
 */
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.RUI.VueModele.Interface;

public interface ITriVM : IVueModeleBase
{
    EnumTri TypeTri { get; }

    ITriBase TriBase { get; }
}
