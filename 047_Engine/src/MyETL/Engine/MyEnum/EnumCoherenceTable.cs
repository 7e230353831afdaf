/*
 * Three results a table check can report: missing, consistent, inconsistent.
 */
namespace MyETL.Engine.MyEnum;

public enum EnumCoherenceTable
{
    TableInexistante,
    TableCoherente,
    TableIncoherente
}
