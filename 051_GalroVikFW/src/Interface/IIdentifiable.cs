namespace GalroVik.FW.Interface
{
    public interface IIdentifiable
    {
        string Identifiant { get; }
    }

    /// <summary>
    /// Credentials under which Impersonator runs a function; an empty Login means no
    /// impersonation.
    /// </summary>
    public interface IIdentifiantConnexion
    {
        string Login { get; }
    }
}
