using System.Collections.ObjectModel;
using MyAdministrator.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele;

namespace MyAdministrator.RUI.VueModele
{
    public sealed partial class ProjetAdministratorDC
    {
        /// <summary>The users and groups whose rights the rights tab shows, as tags.</summary>
        public ObservableCollection<TagUtilisateurAutorisationVM> SelectedUtilisateursAutorisationsTags { get; } = [];

        /// <summary>The kind of rights that the rights tab shows.</summary>
        public NommableValeurVM<EnumTypeAutorisationAdministrator> SelectedTypeAutorisationUndoRedo { get; } = new(EnumTypeAutorisationAdministrator.Produits, type => type.ToString());
    }
}
