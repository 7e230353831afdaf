/*
 * Builds the set of filters that come before this one in an AND parent group, so a value filter
 * can take them into account. The result is always a fresh FiltreGroupe, and it stays empty unless
 * every condition on the parent holds.
 */
using System.Linq;
using MyKernel.BI.BI;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Helper;
using MyKernel.BI.MyPreference;
using MyKernel.RUI.VueModele;
using MyKernel.BI.Securite.Classe;
using GalroVik.RUI.VueModele;
using MyCore.FW.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyCore.FW.Helper;

internal sealed partial class FiltreValeurPrecedentVM : FiltreValeurVM
{
  public FiltreValeurPrecedentVM(Filtre donnee, ProprieteFiltreBaseVM parent, ContainerGenerateurIdentifiantChamp? contGenIdChamp, PreferenceBase preference, WorkerManager workerManager, bool getSrcDistinctBackground, ConfigurationServeur configurationServeur, GestionnaireFichierSource gestionnaireFichierSource, EnumTypeExecution isMonoThreadHint, GestionUtilisateurs __GestionUtilisateurs, Utilisateur meSecu
    ) : base(donnee, parent, contGenIdChamp, preference, workerManager, getSrcDistinctBackground, configurationServeur, gestionnaireFichierSource, isMonoThreadHint, __GestionUtilisateurs, meSecu
      )
  {

  }

  /// <summary>
  /// Retourne les filtres qui précèdent ce filtre dans son groupe parent lorsque celui-ci est en AND
  /// </summary>
  protected override FiltreGroupe GetFiltresPrecedent()
  {
    FiltreGroupe ret = new FiltreGroupe();
    if (IsTenirCompteFiltrePrecedent && _GroupeParent != null && _GroupeParent.Operateur == EnumOperateurLogique.And)
    {
      // TakeWhile stops at the first entry reference-equal to this filter's own data; for [A, B,
      // this, C] it yields A and B. If that entry is absent, every entry is taken. ToList
      // snapshots the slice before the loop adds to ret.
      foreach (FiltreBase filPrec in _GroupeParent.Liste.TakeWhile(f => !ReferenceEquals(f, _Donnee)).ToList())
      {
        AddFiltreRecurse(ret, filPrec, true);
      }
    }
    return ret;
  }
}
