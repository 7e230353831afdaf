/*
 * Builds the observable BlocMobileVM collection over a list of Bloc objects; Convertir wraps each
 * Bloc with the selector saved in the constructor, so every view model it creates shares that one
 * selector.
 */
using System.Collections.Generic;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele;

#nullable disable
internal sealed class BlocMobileCollection : MyObservableVueModeleCollectionSimpleBase<BlocMobileVM, VelmeRex.BI.Classe.Bloc>
{
    private readonly GalroVik.RUI.VueModele.Interface.ISelecteur selecteur;

    public BlocMobileCollection(List<VelmeRex.BI.Classe.Bloc> paramList, GalroVik.RUI.VueModele.Interface.ISelecteur paramISelecteur)
      : base(paramList)
    {
      this.selecteur = paramISelecteur;
    }

    public override BlocMobileVM Convertir(VelmeRex.BI.Classe.Bloc paramBloc)
    {
      return new BlocMobileVM(paramBloc, this.selecteur);
    }
}
