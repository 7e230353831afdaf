internal sealed partial class RestConnector
{
    /// <summary>
    /// The schema file (rsd) that a connection-string entry holds: a value that contains the parameter separator
    /// stands in single quotes there (ConnectionStringHelper.EscapeConnexionStringValueIfRequired).
    /// </summary>
    private static string dl(string valeur)
    {
        return valeur != null && valeur.Length > 1 && valeur[0] == '\'' && valeur[^1] == '\''
            ? valeur.Substring(1, valeur.Length - 2)
            : valeur;
    }
}
