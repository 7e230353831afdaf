/*
 * Builds a test window's data context from tile lists whose items are TestItemVM objects. Each
 * item takes a number from a static counter, starts with that many sub-tabs, and forwards later
 * changes to its commands to its owning tile. Window1DC exposes one current list through a
 * notifying property. Its Ajout command archives that list in listeHisto and replaces it with a
 * fresh list that also holds one summary tile per archived list, whose Modification command swaps
 * that archive back in.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.Rubans;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

namespace MyPage.RUI.Vue.Fenetres.TestIHM
{
	#region Tuiles

	public class TestItemVM : SelectedBaseVM<string>, ICommands, INotifyPropertyChanged, INom
	{
		/// <summary>
		/// Shared by all items and never reset: each call to the internal constructor takes the
		/// next value, so the first item gets 1 and the second gets 2.
		/// </summary>
		public static int DernierNumeroInstance;
		public int       NumeroInstance;

		internal TuileVM<TestItemVM, string> OwnerTile;

		private readonly ObservableCollection<TestItemOngletVM> onglets;
		private readonly ObservableCollection<TypedCommandVM>   commands;

		internal TestItemVM(string objetbinded, ISelecteur selecteur, TuileVM<TestItemVM, string> tuileVM) : base(objetbinded, selecteur)
		{
			NumeroInstance = DernierNumeroInstance = DernierNumeroInstance + 1;

			OwnerTile = tuileVM;

			commands = new ObservableCollection<TypedCommandVM>();
			// Enabled only for a non-empty bound string. The new tab is named from the current
			// count, so an item with three tabs gets SousItem_4.
			Commands.Add(new TypedCommandVM(EnumTypeCommand.Modification, () => !string.IsNullOrEmpty(objetbinded), () =>
			                                                                                                  {
				                                                                                                  var t = new TestItemOngletVM("SousItem_" + (Onglets.Count + 1), this);
			                                                                                                  Onglets.Add(t);
			                                                                                                  Selecteur.Deselectionner(this);
			                                                                                                  Selecteur.AjouterSelection(this);
			                                                                                                  OnPropertyChanged(ReflexionHelper<TestItemVM>.GetNomMembre(n => n.Onglets));
			                                                                                                  OnPropertyChanged(nameof(this.NumeroInstanceString));
		                                                                                                  }));
			Commands.Add(new TypedCommandVM(EnumTypeCommand.Suppression, () => { }));

			onglets = new ObservableCollection<TestItemOngletVM>();

			// Starts each item with as many tabs as its instance number: the third item built
			// starts with SousItem_1 to SousItem_3.
			for (var x = 0; x < NumeroInstance; x++)
			{
				Onglets.Add(new TestItemOngletVM("SousItem_" + (Onglets.Count + 1), this));
			}

			// Subscribed last, so the two commands added above never reach the tile, while later
			// changes to Commands, such as the swap in ChangeHisto, are forwarded to OwnerTile.
			Commands.CollectionChanged += (e, n) => OwnerTile.Commands_CollectionChanged(e, n);
		}

		/// <summary>
		/// Leaves the counter, NumeroInstance, OwnerTile and both collections unset, so Onglets and
		/// Commands return null for items built this way.
		/// </summary>
		public TestItemVM(string objetbinded, ISelecteur selecteur) : base(objetbinded, selecteur)
		{
		}

		public string NumeroInstanceString => NumeroInstance.ToString();

		public ObservableCollection<TestItemOngletVM> Onglets => onglets;

		public ObservableCollection<TypedCommandVM> Commands => commands;

		public string Nom => this.ObjetBinded;
	}

	#endregion

	#region Commands and DataContext

	public class Window1DC : INotifyPropertyChanged
	{
		/// <summary>
		/// Computed once in the static constructor and passed by the ListeTuilesConditionsVM setter
		/// when it raises PropertyChanged.
		/// </summary>
		private static readonly string ListeTuilesConditionsVMPropertyName;

		private ListeTuileVM<TestItemVM, string> listeTuilesConditionsVM;

		private ListeTuileVM<TestItemVM, string> listeTuilesCouplesVM;
		public event PropertyChangedEventHandler PropertyChanged;

		public List<ListeTuileVM<TestItemVM, string>> listeHisto = new List<ListeTuileVM<TestItemVM, string>>();

		public Window1DC()
		{
			// listeHisto is still empty here, so all three items are named TuileItem_1 and the
			// label reads Ajouter l'historique 2.
			List<string> items = new List<string>
			                     {
				                     "TuileItem_" + (listeHisto.Count + 1),
				                     "TuileItem_" + (listeHisto.Count + 1),
				                     "TuileItem_" + (listeHisto.Count + 1)
			                     };

			var l = new ListeTuileVM<TestItemVM, string>(items, (objectBinded, selecteur, vm) => new TestItemVM(objectBinded, selecteur, vm), null);

			l.LibelleAjouter = "Ajouter l'historique " + (listeHisto.Count + 2);
			l.Commands.Add(new TypedCommandVM(EnumTypeCommand.Ajout, () => ChangeHisto(null)));

			ListeTuilesConditionsVM = l;

			List<string> items2 = new List<string>
			                      {
				                      "Couple_" + (listeHisto.Count + 1),
				                      "Couple_" + (listeHisto.Count + 1),
				                      "Couple_" + (listeHisto.Count + 1)
			                      };

			l             = new ListeTuileVM<TestItemVM, string>(items2, (objectBinded, selecteur, vm) => new TestItemVM(objectBinded, selecteur, vm), null);
			l.LibelleAjouter = "Ajouter l'historique " + (listeHisto.Count + 2);
			l.Commands.Add(new TypedCommandVM(EnumTypeCommand.Ajout, () => ChangeHisto(null)));

			// Assigned straight to the field, so no change notification is raised for this list.
			listeTuilesCouplesVM = l;
		}

		static Window1DC()
		{
			ListeTuilesConditionsVMPropertyName = ReflexionHelper<Window1DC>.GetNomMembreAvecAjout<ListeTuileVM<TestItemVM, string>>(w => w.ListeTuilesConditionsVM);
		}

		public ListeTuileVM<TestItemVM, string> ListeTuilesConditionsVM
		{
			get { return listeTuilesConditionsVM; }
			set
			{
				listeTuilesConditionsVM = value;
				OnPropertyChanged(ListeTuilesConditionsVMPropertyName);
			}
		}

		/// <summary>
		/// A non-null index restores an archived list and leaves it in listeHisto; null archives
		/// the current list and builds a replacement.
		/// </summary>
		private void ChangeHisto(int? index)
		{
			if (index != null)
			{
				this.ListeTuilesConditionsVM = listeHisto[index.Value];
				return;
			}

			// There is no duplicate check, so a list restored from the history is appended again
			// when its own Ajout command runs.
			listeHisto.Add(ListeTuilesConditionsVM);

			// After the first archive, Count is 1, so the items are named TuileItem_2 and the
			// label reads Ajouter l'historique 3.
			List<string> items = new List<string>
			                     {
				                     "TuileItem_" + (listeHisto.Count + 1),
				                     "TuileItem_" + (listeHisto.Count + 1),
				                     "TuileItem_" + (listeHisto.Count + 1)
			                     };

			var l = new ListeTuileVM<TestItemVM, string>(items, (objectBinded, selecteur, vm) => new TestItemVM(objectBinded, selecteur, vm), null);

			l.LibelleAjouter = "Ajouter l'historique " + (listeHisto.Count + 2);
			l.Commands.Add(new TypedCommandVM(EnumTypeCommand.Ajout, () => ChangeHisto(null)));

			for (var i = 0; i < listeHisto.Count; i++)
			{
				// Without this copy, every lambda would read the shared i, which equals
				// listeHisto.Count after the loop, one past the last archive.
				int  ii  = i; /*astuce pour eviter le defaut de capture dans la lambda*/
				// The tile starts empty because the item's constructor needs the tile; SetItemVM
				// then links the item back to it.
				var  vm  = new TuileVM<TestItemVM, string>(null, l);
				var  itm = new TestItemVM("Nouvelle Synthese_" + (ii + 1), l.Selecteur, vm);
				vm.SetItemVM(itm);
				// The item is already subscribed, so this removal and the add below both reach vm
				// through Commands_CollectionChanged.
				itm.Commands.Remove(cmd => cmd.TypeCommand == EnumTypeCommand.Modification);
				itm.Commands.Add(new TypedCommandVM(EnumTypeCommand.Modification, () => ChangeHisto(ii)));
				l.Tuiles.Add(vm);
			}

			ListeTuilesConditionsVM = l;
		}

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	#endregion
}
