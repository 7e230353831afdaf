/*
 * A named database that can be saved, read without changes: its variables and parameters as
 * read-only string maps, and a check that a field type fits a database column type.
 */
using MyDatabase.Interface.MyEnum;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Interface;
using System.Collections.Generic;

namespace MyKernel.BI.Execution.Interface
{
    public interface IReadOnlyBaseDeDonnee : INom, IEnregistrable
    {
        IReadOnlyDictionary<string, string> ReadOnlyVariables { get; }
        IReadOnlyDictionary<string, string> ReadOnlyParametre { get; }
        bool IsTypeCompatible(EnumChamp typeChamp, EnumChampDatabase typeChampDatabase);
    }
}
