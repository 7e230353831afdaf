using MyKernel.BI.Securite.Enum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Regle;

internal sealed partial class ModeleAutorisationVM
{
  private RegleModeleObsolete _AddRegleModeleObsolete() => _RegleModeleObsolete;

  private RegleElementObsoleteInvisible _AddRegleElementObsoleteInvisible() => _RegleElementObsolete;

  /// <summary>
  /// A model's right goes through its three levels on each click: nothing set, modification, read only, forbidden, then nothing set again.
  /// </summary>
  private static EnumAutorisation GetAutorisationSuivanteFull(EnumAutorisation autorisation) => autorisation switch
  {
    EnumAutorisation.AutorisedModification or EnumAutorisation.Autorised => EnumAutorisation.AutorisedConsommation,
    EnumAutorisation.AutorisedConsommation => EnumAutorisation.Interdit,
    EnumAutorisation.Interdit => EnumAutorisation.RienFaire,
    _ => EnumAutorisation.AutorisedModification
  };
}
