/*
 * Source manager contract that adds two operations: loading a ComplementModele from a source, with
 * any error returned, and mapping a key string to a report category.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.MyManager.Classe;

namespace MyBuilder.BI.BI.Interface;

public interface IManagerReport : IManagerSource
{
    IRetourAvecErreur ChargerComplementModele(ComplementModele complement, SourceBase source);

    EnumCategorieReport GetEnumCategorieReport(string cle);
}
