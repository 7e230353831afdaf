/*
 * Dialog view model that lists sources for the user to pick from. Each source is wrapped in a
 * selection item. Every item receives the same single-selection selector, and the first item is
 * preselected. The three commands are created on first access and cached. Property-change names
 * are resolved once, by reflection, in the static constructor.
 */
using App.Views;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.Extension;
using MyBuilder.RUI;
using MyBuilder.RUI.VueModele;
using MyCore.FW.Helper;
using GalroVik.RUI.Service;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.BI.BI.Helper;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

internal sealed partial class SourcesDialogVM : VueModeleBaseDC
	{
		private readonly ReportContext2 _reportContext;

		private readonly bool _isOption;

		private readonly SelecteurUnique<NommableValeurVM<SourceBase>> _selecteurSource;

		private readonly string _libelle;

		private MyObservableCollectionSimple<SourceSelectionViewModel> _sources;

		/// <summary>
		/// Filled by the static constructor and used as the change-notification name for Sources.
		/// </summary>
		private static readonly string SourcesNomPropriete;

		private string _visible;

		private static readonly string VisibleNomPropriete;

		private ICommand _okCommand;

		private ICommand _annulerCommand;

		private ICommand _gestionSourcesCommand;

		public SelecteurUnique<NommableValeurVM<SourceBase>> SelecteurSource => _selecteurSource;

		public string Libelle => _libelle;

		public MyObservableCollectionSimple<SourceSelectionViewModel> Sources
		{
			get
			{
				return _sources;
			}
			private set
			{
				_sources = value;
				OnPropertyChanged(SourcesNomPropriete);
			}
		}

		public string Visible
		{
			get
			{
				return _visible;
			}
			set
			{
				_visible = value;
				OnPropertyChanged(VisibleNomPropriete);
			}
		}

		public ICommand OkCommand
		{
			get
			{
				// Created lazily on first read and reused afterwards; the same applies to the
				// other two commands.
				if (_okCommand == null)
				{
					_okCommand = new DelegateCommand(Ok);
				}
				return _okCommand;
			}
		}

		public ICommand AnnulerCommand
		{
			get
			{
				if (_annulerCommand == null)
				{
					_annulerCommand = new DelegateCommand(Annuler);
				}
				return _annulerCommand;
			}
		}

		public ICommand GestionSourcesCommand
		{
			get
			{
				if (_gestionSourcesCommand == null)
				{
					_gestionSourcesCommand = new DelegateCommand(GestionSources);
				}
				return _gestionSourcesCommand;
			}
		}

		static SourcesDialogVM()
		{
			SourcesNomPropriete = ReflexionHelper<SourcesDialogVM>.GetNomMembreAvecAjout((SourcesDialogVM vm) => vm.Sources);
			VisibleNomPropriete = ReflexionHelper<SourcesDialogVM>.GetNomMembreAvecAjout((SourcesDialogVM vm) => vm.Visible);
		}

		internal SourcesDialogVM(IEnumerable<SourceBase> sources, string libelle, ReportContext2 reportContext, bool isOption, string visible)
			: base()
		{
			// The field is set directly here, so no change notification is raised during
			// construction.
			_visible = visible;
			_reportContext = reportContext;
			_isOption = isOption;
			_libelle = libelle;
			// This single selector instance is passed to every item built below.
			_selecteurSource = new SelecteurUnique<NommableValeurVM<SourceBase>>(string.Empty);
			// Project sources are labelled with rs_Projet and all other sources with rs_Fichier.
			// Nom is used for both display delegates.
			Sources = new MyObservableCollectionSimple<SourceSelectionViewModel>(sources.Select((SourceBase source) => new SourceSelectionViewModel(source, source.IsSourceProjet() ? MyTranslation.FW.Traduction.rs_Projet : MyTranslation.FW.Traduction.rs_Fichier, s => s.Nom, s => s.Nom, _selecteurSource)));
			// With no sources, nothing is preselected.
			if (Sources.Count() > 0)
			{
				((SourceSelectionViewModel)Sources.First()).IsSelected = true;
			}
		}
	}
