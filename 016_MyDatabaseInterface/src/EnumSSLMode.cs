/*
 * Four SSL modes; None is the zero member and so the default.
 */
namespace MyDatabase.Interface;
public enum EnumSSLMode
{
    None,
    Required,
    VerifyCA,
    VerifyFull
}
