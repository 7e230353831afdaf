namespace MyKernel.BI.Authentification;

public abstract partial class AuthentificationParametresBase
{
    /// <summary>
    /// Clé d'enregistrement d'un type de paramètres : le nom de sa classe.
    /// </summary>
    protected static string GetCleSerialized<T>() where T : AuthentificationParametresBase => typeof(T).Name;
}
