/*
 * Wraps a list of account presentations in an observable collection of view models. Convertir
 * builds each item from one presentation, the owning server view model and the single-choice
 * selector.
 */
using System.Collections.Generic;
using MyAdministrator.BI.Classe;
using MyKernel.RUI.VueModele;

namespace MyAdministrator.RUI.VueModele
{
	public sealed class MyObservableComptePresentationCollection : MyObservableVueModeleCollectionSimpleBase<ComptePresentationVM, ComptePresentation>
	{
		readonly ServeurCompteVM serveurCompteVM;
		readonly SelecteurUnique<ICompteSelectable> selecteurUnique;
		internal MyObservableComptePresentationCollection(List<ComptePresentation> list, ServeurCompteVM serveurCompteVM, SelecteurUnique<ICompteSelectable> selecteurUnique) : base(list)
		{
			this.serveurCompteVM = serveurCompteVM;
			this.selecteurUnique = selecteurUnique;
			// Runs only after both fields are assigned, since Convertir reads them to build each
			// item.
			PeuplerCollection();
		}

		public override ComptePresentationVM Convertir(ComptePresentation objet)
		{
			return new ComptePresentationVM(serveurCompteVM, objet, selecteurUnique);
		}
	}
}
