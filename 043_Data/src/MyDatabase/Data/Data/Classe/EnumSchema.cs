/*
 * Declares three schema kinds with implicit values 0, 1 and 2, in declaration order.
 */
using MyDatabase.Data;
using MyDatabase.Interface.Classe;
using MyDatabase.Interface.MyEnum;

namespace MyDatabase.Data.Data.Classe;

public enum EnumSchema
{
    SchemaTable,
    SchemaView,
    SchemaIndexColumns,
}
