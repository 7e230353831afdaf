/*
 * Group node of the field tree. It wraps a ChampGroupe and, at construction, builds one child view
 * model per item of the group, keeping the children in an observable list. Each child is produced
 * by SelectedChampBaseVMHelper.ConvertirChampBaseVM, with this group as its parent and
 * bring-into-view element and with filtreChamp passed along; a null result is dropped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using MyCore.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele.Helper;

namespace MyKernel.RUI.VueModele
{
	public sealed class SelectedChampGroupeVM : SelectedChampBaseVM,
												IMyGroupe<SelectedChampBaseVM, SelectedChampGroupeVM, System.Collections.ObjectModel.ObservableCollection<SelectedChampBaseVM>>,
												IReadOnlyCollection<SelectedChampBaseVM>,
												IMyGroupeVM
	{
		#region Fields
		private readonly ObservableCollection<SelectedChampBaseVM> liste;
		#endregion Fields

		#region Propriétés observables
		/// <summary>
		/// The setter has no equality guard, so each assignment raises PropertyChanged even when
		/// the value is unchanged.
		/// </summary>
		private bool isTable = false;
		private static readonly string IsTablePropertyName = ReflexionHelper<SelectedChampGroupeVM>.GetNomMembreAvecAjout(_ => _.IsTable);
		public bool IsTable 
		{
			get => this.isTable;
			set 
			{ 
				this.isTable = value;
				this.OnPropertyChanged(IsTablePropertyName);
			}
		}
		#endregion Propriétés observables

		#region Constructeurs
		public SelectedChampGroupeVM(MyKernel.BI.BI.Classe.ChampGroupe groupe, GalroVik.RUI.VueModele.Interface.ISelecteur selecteur, SelectedChampGroupeVM parent, GalroVik.RUI.Composant.Interface.IElementBringIntoView parentBringIntoView, Func<Champ,bool> filtreChamp) : base(groupe, selecteur, parent, parentBringIntoView)
		{
			// The list must exist before the loop, because Liste returns this field and Add would
			// fail on null. During the base constructor the field is still null.
			this.liste = [];
			foreach (var item in groupe.Liste)
			{
				var vm = SelectedChampBaseVMHelper.ConvertirChampBaseVM(item, selecteur, this, this, filtreChamp);
				// Skipped items leave no trace; if every item is skipped, the group is still
				// built, with an empty list.
				if (vm is null)
				{
					continue;
				}
				this.Liste.Add(vm);
			}
		}
		#endregion Constructeurs

		#region Methodes d'interface IMyGroupeVM
		public ObservableCollection<SelectedChampBaseVM> Liste => this.liste;

		/// <summary>
		/// Delegates the walk to MyObservableChampBaseCollectionHelper.EnumererArbre, unlike
		/// GetEnumerator and Count, which cover only the direct children.
		/// </summary>
		public IEnumerable<SelectedChampBaseVM> Enumerer()
		{
			return MyObservableChampBaseCollectionHelper.EnumererArbre(this.Liste);
		}

		/// <summary>
		/// Non-generic view of the same collection instance, as required by IMyGroupe.
		/// </summary>
		IList IMyGroupe.Liste => this.Liste;

		#endregion Methodes d'interface IMyGroupeVM

		#region Methodes d'interface IEnumerable
		public IEnumerator<SelectedChampBaseVM> GetEnumerator()
		{
			return this.Liste.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.Liste.GetEnumerator();
		}
		#endregion Methodes d'interface IEnumerable

		#region Methodes d'interface IReadOnlyCollection
		public int Count => this.Liste.Count;
		#endregion Methodes d'interface IReadOnlyCollection

	}

}
