using System.Text;

namespace MyIdentity.BI.Classe;

/// <summary>
/// The body format of the requests sent to the API server (JSON in UTF-8).
/// </summary>
public static class ConstantesBI
{
    public const string ContentTypeString = "application/json";

    public static Encoding GetEncoding() => Encoding.UTF8;
}
