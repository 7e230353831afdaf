using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// A file or folder listed by a file picker (ExplorateurBaseVM), selectable in its list.
    /// </summary>
    public sealed class FichierExplorateurVM : SelectedBaseVM<FichierExplorateur>
    {
        public FichierExplorateurVM(FichierExplorateur fichier, ISelecteur selecteur) : base(fichier, selecteur)
        {
        }

        public string Nom => ObjetBinded.Name;

        public bool IsFile => ObjetBinded.IsFile;

        public string Id => ObjetBinded.Id;
    }
}
