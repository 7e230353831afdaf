using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;

namespace MyKernel.BI.Securite.Classe
{
    /// <summary>
    /// Une licence attribuée à l'utilisateur par le serveur de licences.
    /// </summary>
    public sealed class CategorieLicence
    {
        public CategorieLicence(CategorieUserLicenceDTO categorie)
        {
            IdLicence = categorie.IdLicence;
            Type = categorie.Type;
            IsLocatif = categorie.IsLocatif;
            Inside = categorie.Inside;
        }

        public string IdLicence { get; }

        public EnumLicence Type { get; }

        public bool IsLocatif { get; }

        public EnumInside Inside { get; }
    }
}
