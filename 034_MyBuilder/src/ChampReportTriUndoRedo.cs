/*
 * Applies and reverts the sort settings chosen in a dialog onto a report field. At construction a
 * deep clone of the bound field is kept as the undo snapshot. InternalDo reads the sort type from
 * the dialog selector and copies the data that type needs: indicator items, custom values, or a
 * zone. InternalUnDo writes the snapshot's type and data back.
 */
using App.Views;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.Engine.Interface;
using MyTranslation.FW;
using MyBuilder.RUI.UndoRedo;
using MyBuilder.RUI.Service.Interface;
using MyBuilder.RUI.VueModele;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using GalroVik.RUI.Service;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Window;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class ChampReportTriUndoRedo : UndoRedoBase
	{
		private readonly ChampReportTriVM _champReportTriVM;

		private readonly ChampReportVM _champReportVM;

		private readonly ChampReport _champReportOriginal;

		public ChampReportTriUndoRedo(ChampReportTriVM champReportTriVM, ChampReportVM champReportVM)
		{
			_champReportTriVM = champReportTriVM;
			_champReportVM = champReportVM;
			// The snapshot has to be cloned before InternalDo changes the bound object, or undo
			// would restore the new values.
			_champReportOriginal = Cloneur.Cloner(((VueModeleBase<ChampReport>)champReportVM).ObjetBinded);
		}

		protected override void InternalDo()
		{
			_champReportVM.TypeTri = _champReportTriVM.SelecteurTypeTri.SelectedItem.Valeur;
			// The podium flag survives only an indicator sort; every other sort type clears it.
			if (_champReportVM.TypeTri != EnumTri.Indicateur)
			{
				_champReportVM.IsPodium = false;
			}
			switch (_champReportVM.TypeTri)
			{
			case EnumTri.Indicateur:
			{
				// The cast depends on the bound field's Tri being a TriSurIndicateur once the type
				// is Indicateur; any other Tri type throws InvalidCastException.
				TriSurIndicateur triSurIndicateur = (TriSurIndicateur)((VueModeleBase<ChampReport>)_champReportVM).ObjetBinded.Tri;
				triSurIndicateur.Indicateurs.Clear();
				// The list is rebuilt from scratch, one item per indicator row, each with its
				// direction and selected values.
				foreach (SortIndicatorVM indicateur in ((IndicatorSortViewModel)(object)_champReportTriVM.TriDC).Indicateurs)
				{
					ItemTriIndicateur item = new ItemTriIndicateur((IChampIndicateur)((VueModeleBase<ChampReport>)indicateur.Indicateur).ObjetBinded)
					{
						IsTriCroissant = indicateur.IsTriCroissant
					};
					item.Valeurs.AddRange(indicateur.SelectedValeur);
					triSurIndicateur.Indicateurs.Add(item);
				}
				break;
			}
			case EnumTri.FixerValeur:
			{
				TriFixer triFixer = (TriFixer)((VueModeleBase<ChampReport>)_champReportVM).ObjetBinded.Tri;
				triFixer.ValeursTriPersonnalise.Clear();
				triFixer.ValeursTriPersonnalise.AddRange(_champReportTriVM.Valeurs.Select((ValeurTexteModifiableVM valeurVM) => valeurVM.Nom).ToList());
				triFixer.IsAfficherSansValeur = ((TriFixerBaseDC)(TriPersonnaliseDC)(object)_champReportTriVM.TriDC).IsAfficherSansValeur;
				break;
			}
			case EnumTri.FixerZone:
			{
				TriFixerZone triFixerZone = (TriFixerZone)((VueModeleBase<ChampReport>)_champReportVM).ObjetBinded.Tri;
				var selectedItem = _champReportTriVM.SelecteurValeur.SelectedItem;
				if (selectedItem != null)
				{
					// Only the text before the first space is kept, so a name of "Zone 3" stores
					// "Zone". With no selection the previous zone is left as it was.
					triFixerZone.SelectedZone = selectedItem.Nom.Split(' ')[0];
				}
				triFixerZone.IsAfficherSansValeur = ((TriZoneFixerVM)(object)_champReportTriVM.TriDC).IsAfficherSansValeur;
				break;
			}
			// An unknown sort type throws. The plain sorts listed below carry no extra data.
			default:
				throw new ArgumentOutOfRangeException();
			case EnumTri.Aucun:
			case EnumTri.Croissant:
			case EnumTri.Decroissant:
				break;
			}
		}

		protected override void InternalUnDo()
		{
			_champReportVM.IsPodium = _champReportOriginal.IsPodium;
			// The type is restored before the switch, so the branch follows the snapshot's sort
			// kind.
			_champReportVM.TypeTri = ((Champ)_champReportOriginal).Tri.TypeTri;
			switch (_champReportVM.TypeTri)
			{
			case EnumTri.Indicateur:
			{
				TriSurIndicateur triSurIndicateur = (TriSurIndicateur)((Champ)_champReportOriginal).Tri;
				TriSurIndicateur triSurIndicateur2 = (TriSurIndicateur)((VueModeleBase<ChampReport>)_champReportVM).ObjetBinded.Tri;
				triSurIndicateur2.Indicateurs.Clear();
				// The restored items are the clone's own objects.
				triSurIndicateur2.Indicateurs.AddRange(triSurIndicateur.Indicateurs);
				break;
			}
			case EnumTri.FixerValeur:
			{
				TriFixer triFixer2 = (TriFixer)((Champ)_champReportOriginal).Tri;
				TriFixer triFixer = (TriFixer)((VueModeleBase<ChampReport>)_champReportVM).ObjetBinded.Tri;
				triFixer.ValeursTriPersonnalise.Clear();
				triFixer.ValeursTriPersonnalise.AddRange(triFixer2.ValeursTriPersonnalise);
				triFixer.IsAfficherSansValeur = triFixer2.IsAfficherSansValeur;
				break;
			}
			case EnumTri.FixerZone:
			{
				TriFixerZone triFixerZone = (TriFixerZone)((Champ)_champReportOriginal).Tri;
				TriFixerZone triFixerZone2 = (TriFixerZone)((VueModeleBase<ChampReport>)_champReportVM).ObjetBinded.Tri;
				triFixerZone2.SelectedZone = triFixerZone.SelectedZone;
				triFixerZone2.IsAfficherSansValeur = triFixerZone.IsAfficherSansValeur;
				break;
			}
			default:
				throw new ArgumentOutOfRangeException();
			case EnumTri.Aucun:
			case EnumTri.Croissant:
			case EnumTri.Decroissant:
				break;
			}
		}

		protected override bool InternalIsUtile()
		{
			// The action counts as useful even when nothing changed.
			return true;
		}

		public override string GetLibelle()
		{
			return string.Format(Traduction.rs_ModiferTriSurX, _champReportVM.Nom);
		}
	}
