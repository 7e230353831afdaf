using MyKernel.BI.Securite.Classe;

namespace MyKernel.RUI.VueModele
{
    public partial class UtilisateurBaseVM<T>
    {
        /// <summary>
        /// L'utilisateur ou le groupe affiché
        /// </summary>
        public T Objet => ObjetBinded;

        UtilisateurBase Interface.IUtilisateurBaseVM.Objet => ObjetBinded;
    }
}

namespace MyKernel.RUI.VueModele.Interface
{
    public partial interface IUtilisateurBaseVM
    {
        UtilisateurBase Objet { get; }
    }
}
