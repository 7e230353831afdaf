using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;

/// <summary>
/// The project's system attribute: the users' login, which every user holds; the project options keep it and lock it.
/// </summary>
internal static class AttributSysteme
{
    extension(Attribut attribut)
    {
        public bool IsSystemAttribut => attribut.NomSysteme == nameof(Utilisateur.Login);
    }
}
