// Namespace imported by EnumSSLPemModeHelper.cs; no type of it is used by the part's code.
namespace MyDatabase.Interface.Attribute
{
}
