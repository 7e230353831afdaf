using IxbeRix.RUI.VueModele.Interface;
using MyData.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele.Interface;

/// <summary>
/// A project item moves when nobody else holds its lock, or when the logged user's right on it is public.
/// </summary>
internal sealed partial class ConteneurItemProjetDraggable
{
   private static bool IsItemDeplacable(IItemProjetVM<ItemProjetBase> item)
   {
      return item is IPartageVM partage && (!partage.IsVerrouilleForOthers || DroitChecker.IsDroitPublic(partage.DroitUtilisateurLogued));
   }
}
