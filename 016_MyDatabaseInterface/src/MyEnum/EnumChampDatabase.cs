/*
 * Field data types, where EnumMember values set the serialized names, so Texte is written as
 * "String"; renaming a C# member leaves that name unchanged.
 */
using System.Runtime.Serialization;

namespace MyDatabase.Interface.MyEnum;

[DataContract(Name = "DatabaseFieldType", Namespace = "TelbeZa.DataContract")]
public enum EnumChampDatabase
{
    [EnumMember(Value = "String")] Texte,
    [EnumMember(Value = "Integer")] Entier,
    [EnumMember(Value = "Decimal")] Decimal,
    [EnumMember(Value = "Date")] Date,
    [EnumMember(Value = "Time")] Heure,
    [EnumMember(Value = "DateTime")] DateHeure,
    [EnumMember(Value = "Boolean")] Booleen
}
