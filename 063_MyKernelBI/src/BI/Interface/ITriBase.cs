/*
 * A sort setting that can be saved and copied: its kind, whether entries without a value are
 * shown, and its custom values.
 */
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Interface;
using GalroVik.FW.Interface;
using System.Collections.Generic;

namespace MyKernel.BI.BI.Interface
{
    public interface ITriBase : IEnregistrable, ICopyable
    {
        EnumTri TypeTri { get; }
        bool IsAfficherSansValeur { get; }
        IReadOnlyList<string> ValeurTriPersonnaliseReadOnly { get; }
    }
}
