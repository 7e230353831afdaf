using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.Securite.Classe
{
    public sealed partial class Utilisateur
    {
        /// <summary>
        /// Whether the user may use the product option in its project, through its own rights and its groups'.
        /// </summary>
        public bool CanUtiliserProduitOption(EnumProduitsOptions option) => _GestionUtilisateurs.CanUtilisateurUtiliserProduitOption(option, this);
    }
}
