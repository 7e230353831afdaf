/*
 * Wraps a list of server accounts in an observable collection of view models. Convertir builds
 * each item and hands it the same single-choice selector.
 */
using System.Collections.Generic;
using MyAdministrator.BI.Classe;
using MyKernel.RUI.VueModele;

namespace MyAdministrator.RUI.VueModele
{
    public sealed class MyObservableServeurCompteCollection : MyObservableVueModeleCollectionSimpleBase<ServeurCompteVM, ServeurCompte>
    {
	    private readonly SelecteurUnique<ICompteSelectable> selecteurUnique;
	    internal MyObservableServeurCompteCollection(List<ServeurCompte> list, SelecteurUnique<ICompteSelectable> selecteurUnique) : base(list)
	    {
		    this.selecteurUnique = selecteurUnique;
		    // The selector is stored first because Convertir passes it to every item.
		    PeuplerCollection();
	    }

	    public override ServeurCompteVM Convertir(ServeurCompte objet)
        {
            return new ServeurCompteVM(objet, selecteurUnique);
        }
	}
}
