namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Un serveur de projets joignable par le client.
    /// </summary>
    public class ServeurProjet
    {
    }
}
