/*
 * Removes a set of tables from the model under construction as one undoable step, together with
 * what depends on them. The constructor does all the analysis up front. It gathers the joins and
 * virtual links to drop, the output fields to delete or detach, the Where and Having filters built
 * on fields of those tables, and the queries that use them, and registers each change as a sub
 * action. InternalDo and InternalUnDo then only move the tables and the emptied queries in and out
 * of the model and the view model lists. The post steps redraw connections and refresh command
 * availability.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using MyCore.FW.Helper;
using MyDatabase.Interface;
using GalroVik.RUI.Messages;
using MyKernel.BI.BI;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Enum;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.RUI;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.ConstructionModele;
using System.Windows.Input;
using MyFile.Data;
using MyFile.Data.Client;
using MyFile.Data.Client.Interface.IManagerRequest;
using MyKernel.Engine;
using MyKernel.Engine.Moteur;
using MyKernel.Engine.Moteur.IMoteurRequete;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.Message;
using MyFile.Data.Client.Enum;
using GalroVik.FW;
using GalroVik.RUI.Helper;

internal sealed class DeleteTablesAction : UndoRedoBase
{
    private readonly ConstructionModeleVM _ConstructionModeleVM;
    private readonly ObservableCollection<TableVM> _TablesFrom;
    private readonly Modele _ModeleFrom;
    private readonly List<TableVM> _TableSupprimer;
    private readonly List<RequeteVM> _RequetesATraiter;
    private readonly Dictionary<Int32, RequeteVM> _IntRequetesATraiter = new Dictionary<Int32, RequeteVM>();
    private readonly List<FiltreVM> _ListeFiltresSupprimes;
    private readonly List<JointureVM> _ListeJointuresCommunesSupprimees;
    private readonly List<JointureVM> _ListeLiensVirtuelsSupprimes;

    public DeleteTablesAction(ConstructionModeleVM pConstructionModeleVM,
        List<TableVM> pTablesSupprimer, List<JointureVM> pListeJointuresCommunesSupprimees, List<JointureVM> pListeLiensVirtuelsSupprimes)
    {
        _ConstructionModeleVM = pConstructionModeleVM;
        // _TablesFrom and _ModeleFrom keep the live collection and model, and the undo puts the
        // tables back into these same objects.
        _TablesFrom = pConstructionModeleVM.ListeTablesVM;
        _ModeleFrom = pConstructionModeleVM.ObjetBinded;
        var lChampsDestinationVMs = pConstructionModeleVM.ChampsDestinations;
        // A null list counts as empty. No table is then removed, only the joins and links passed
        // in are acted on, and GetLibelle reflects that.
        _TableSupprimer = pTablesSupprimer ?? new List<TableVM>();
        // The list given by the caller is extended in place by the AddRange below, not copied.
        _ListeJointuresCommunesSupprimees = pListeJointuresCommunesSupprimees ?? new List<JointureVM>();

        if (_TableSupprimer.Count > 0)
        {
            // Only joins with exactly one end removed and the other kept are added here, appended
            // to those passed in; joins with both ends removed are not collected.
            var lJointureVMTable1ParmiLesTablesSupprimees = pConstructionModeleVM.Jointures
                .Where(jointure => _TableSupprimer.Contains(jointure.Table1) || _TableSupprimer.Contains(jointure.Table2));

            _ListeJointuresCommunesSupprimees.AddRange(
                lJointureVMTable1ParmiLesTablesSupprimees.Where(jointure =>
                    !(_TableSupprimer.Contains(jointure.Table1) && _TableSupprimer.Contains(jointure.Table2))));
        }

        _ListeLiensVirtuelsSupprimes = pListeLiensVirtuelsSupprimes ?? new List<JointureVM>();

        if (_TableSupprimer.Count > 0)
        {
            // Virtual links touching the removed tables follow the same one-end rule as the joins
            // above.
            var lJointureVMTable1ParmiLesTablesSupprimees = pConstructionModeleVM.LiensVirtuels
                .Where(jointure => _TableSupprimer.Contains(jointure.Table1) || _TableSupprimer.Contains(jointure.Table2));

            _ListeLiensVirtuelsSupprimes.AddRange(
                lJointureVMTable1ParmiLesTablesSupprimees.Where(jointure =>
                    !(_TableSupprimer.Contains(jointure.Table1) && _TableSupprimer.Contains(jointure.Table2))));
        }

        // One sub action handles both kinds of link, and it is skipped when neither list has
        // anything.
        if ((_ListeJointuresCommunesSupprimees.Count > 0) || (_ListeLiensVirtuelsSupprimes.Count > 0))
        {
            AddSousAction(new SupprimerJointuresAction(pConstructionModeleVM,
                _ListeJointuresCommunesSupprimees, _ListeLiensVirtuelsSupprimes));
        }

        // The whole tree of output fields is flattened once, so both branches below can scan it.
        List<ChampDestinationVM> listeChampDestinationVMs = lChampsDestinationVMs.EnumererArbreChamp().OfType<ChampDestinationVM>().ToList();
        //Gestion des champs conso
        List<ChampDestinationVM> listeChampDestinationASupprimer = new List<ChampDestinationVM>();
        // In a conso model an output field can have several sources, so it is deleted only when
        // every one of them goes.
        if (pConstructionModeleVM.IsModeleConso)
        {
            List<ChampTableVM> listeChampTableDesTablesASupprimer =
                _TableSupprimer.SelectMany(tableVM => tableVM.Champs.OfType<ChampTableVM>()).ToList();
            foreach (ChampDestinationVM champDestinationVM in listeChampDestinationVMs)
            {
                if (champDestinationVM.ObjetBinded is ChampConso champConso &&
                    champConso.ChampSources.Count > 0)
                {
                    // Sources are matched by field identifier. Example: an output field fed by
                    // three sources, two of them fields of removed tables, gets two
                    // ChampSourceUndoRedo steps detaching those two, and the field stays. If all
                    // three sources came from removed tables, the field is deleted instead.
                    List<ChampTableVM> listeChampTableChampSource = listeChampTableDesTablesASupprimer
                        .Where(champ => champConso.ChampSources.Exists(source => source.IdChamp == champ.ObjetBinded.Identifiant))
                        .ToList();

                    //Si tous les champs de source de la destinationVM seront supprimes alors l'action sera de supprimer le champ destination
                    //Sinon on supprime simplement la jointure entre les champs et pas le champ en lui-meme
                    if (listeChampTableChampSource.Count == champConso.ChampSources.Count)
                    {
                        listeChampDestinationASupprimer.Add(champDestinationVM);
                    }
                    else
                    {
                        foreach (ChampTableVM lignechampTableVM in listeChampTableChampSource)
                        {
                            AddSousAction(new ChampSourceUndoRedo(champDestinationVM, lignechampTableVM, _ConstructionModeleVM));
                        }
                    }
                }
            }

        }
        else
        {
            // Outside the conso case, an output field is removed as soon as its source is a field
            // of a removed table.
            foreach (var tableVM in _TableSupprimer)
            {
                // A field whose ChampSource is null has no owner here and is never picked.
                listeChampDestinationASupprimer.AddRange(listeChampDestinationVMs.Where(champDestinationVM =>
                    champDestinationVM.ObjetBinded.ChampSource?.Owner == tableVM.ObjetBinded));
            }
        }

        // This step is registered even when no field is listed.
        AddSousAction(new SupprimerChampsDestination(listeChampDestinationASupprimer, pConstructionModeleVM, pConstructionModeleVM.ProjetDataDC, String.Empty));

        // These are the fields of all removed tables, used to find the filters that refer to them.
        List<ChampTableVM> lListChamp = _TableSupprimer.SelectMany(tableVM => tableVM.Champs).OfType<ChampTableVM>().ToList();
        _ListeFiltresSupprimes = new List<FiltreVM>();

        // Where and Having filters are scanned in turn. A filter whose field identifier matches
        // one of these fields is kept in _ListeFiltresSupprimes and removed through its own
        // SupprimerFiltre step, bound to the matching filter manager.
        foreach (var lFiltreExistant in _ConstructionModeleVM.FiltreGestionWhereData.FiltreGroupe.Enumerer().OfType<FiltreVM>())
        {
            if (lListChamp.Any(item => item.ObjetBinded.Identifiant == lFiltreExistant.ObjetBinded.Champ?.Identifiant))
            {
                _ListeFiltresSupprimes.Add(lFiltreExistant);
                AddSousAction(new SupprimerFiltre(lFiltreExistant, new List<IFiltreGestion>() { _ConstructionModeleVM.FiltreGestionWhereData }, true, null));
            }
        }

        foreach (var lFiltreExistant in _ConstructionModeleVM.FiltreGestionHavingData.FiltreGroupe.Enumerer().OfType<FiltreVM>())
        {
            if (lListChamp.Any(item => item.ObjetBinded.Identifiant == lFiltreExistant.ObjetBinded.Champ?.Identifiant))
            {
                _ListeFiltresSupprimes.Add(lFiltreExistant);
                AddSousAction(new SupprimerFiltre(lFiltreExistant, new List<IFiltreGestion>() { _ConstructionModeleVM.FiltreGestionHavingData }, true, null));
            }
        }

        // A query that uses several of the removed tables is listed once per such table.
        _RequetesATraiter = new List<RequeteVM>();
        foreach (var lrequete in _ConstructionModeleVM.Requetes)
        {
            foreach (var lTable in _TableSupprimer)
            {
                if(lrequete.ObjetBinded.Tables.Contains(lTable.ObjetBinded))
                {
                    _RequetesATraiter.Add(lrequete);
                }
            }
        }
    }

    protected override void InternalDo()
    {
        _ConstructionModeleVM.ItemModeleDataVM.IsModified = true;

        // Tables are deselected before they leave the list.
        _TableSupprimer.ForEach(t => t.IsSelected = false);

        _TablesFrom.Remove(_TableSupprimer);

        foreach (var rqVM in _TableSupprimer)
        {
            // Each removed table leaves every query in _RequetesATraiter, then the model.
            _RequetesATraiter.ForEach(r => r.ObjetBinded.Tables.Remove(rqVM.ObjetBinded));
            _ModeleFrom.RetirerTable(rqVM.ObjetBinded);
        }


        // The dictionary is cleared on each run, so a redo works out again which queries ended up
        // without tables.
        _IntRequetesATraiter.Clear();

        // Empty queries are only recorded here and removed in the next loop, since removing from
        // Requetes while enumerating it would break the enumeration. The keys are their positions
        // before any removal, taken in ascending order.
        foreach (var lRequete in _ConstructionModeleVM.Requetes)
        {
            if (lRequete.ObjetBinded.Tables.Count == 0)
            {
                _IntRequetesATraiter.Add(_ConstructionModeleVM.Requetes.IndexOf(lRequete), lRequete);
            }
        }

        foreach (var lRequete in _IntRequetesATraiter)
        {
            // A selected query is deselected before it disappears.
            if (_ConstructionModeleVM.RequeteSelectionne == lRequete.Value)
            {
                _ConstructionModeleVM.SelecteurRequetes.Deselectionner(true);
            }

            _ConstructionModeleVM.Requetes.Remove(lRequete.Value);
        }
    }

    protected override void InternalPostDo()
    {
        base.InternalPostDo();

        // The tables and links are read again only when tables were actually removed.
        if (_TableSupprimer.Count > 0)
        {
            _ConstructionModeleVM.Rafraichir();
        }

        _ConstructionModeleVM.Dessin?.EffectuerOperationMiseAJourDesConnections(true);
        _ConstructionModeleVM.MiseAJourElementsVisuels(true);
        CommandHelper.MettreAJourCanExecute();
    }

    protected override void InternalUnDo()
    {
        _ConstructionModeleVM.ItemModeleDataVM.IsModified = true;

        foreach (var lRequete in _IntRequetesATraiter)
        {
            // Taking the entries lowest key first puts each query back at its old position.
            // Example: with queries A to E where B and D were emptied, Do leaves A, C, E.
            // Inserting B at 1 gives A, B, C, E, and inserting D at 3 gives A, B, C, D, E.
            _ConstructionModeleVM.Requetes.Insert(lRequete.Key, lRequete.Value);
        }

        // Tables go back into the queries and the model before they reappear in the displayed
        // list, the reverse of InternalDo.
        foreach (var rqVM in _TableSupprimer)
        {
            _RequetesATraiter.ForEach(r => r.ObjetBinded.Tables.Add(rqVM.ObjetBinded));
            _ModeleFrom.AjouterTable(rqVM.ObjetBinded);
        }

        _TablesFrom.AddRange(_TableSupprimer);
    }

    protected override void InternalPostUnDo()
    {
        base.InternalPostUnDo();

        // Once the undo is over, each restored filter's rule is checked again.
        foreach (var regleFiltreVM in _ListeFiltresSupprimes)
        {
            regleFiltreVM.RegleFiltreVM.Verifier();
        }


        if (_TableSupprimer.Count > 0)
        {
            _ConstructionModeleVM.Rafraichir();
        }

        // Connections and visual elements are redrawn and command availability is refreshed, the
        // same as after InternalDo.
        _ConstructionModeleVM.Dessin?.EffectuerOperationMiseAJourDesConnections(true);
        _ConstructionModeleVM.MiseAJourElementsVisuels(true);
        CommandHelper.MettreAJourCanExecute();
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        // The label follows what is removed. One table gives its name and several tables give a
        // generic text. With no table, joins take precedence over virtual links, and a single join
        // or link names its two fields. The last text covers the case where nothing at all was
        // listed.
        if (_TableSupprimer.Count > 0)
        {
            if (_TableSupprimer.Count == 1)
            {
                return string.Format(Traduction.rs_SuppressionTableX, _TableSupprimer.First().Nom);
            }

            return Traduction.rs_SuppressionDesTables;
        }
        else
        {
            if (_ListeJointuresCommunesSupprimees.Count > 0)
            {
                if (_ListeJointuresCommunesSupprimees.Count == 1)
                {
                    return string.Format(Traduction.rs_SuppressionJointureEntreXEtY, _ListeJointuresCommunesSupprimees[0].Champ1.Nom, _ListeJointuresCommunesSupprimees[0].Champ2.Nom);

                }

                return Traduction.rs_SuppressionDesJointures;
            }

            if (_ListeLiensVirtuelsSupprimes.Count > 0)
            {
                if (_ListeLiensVirtuelsSupprimes.Count == 1)
                {
                    return string.Format(Traduction.rs_SuppressionLienVirtuelEntreXEtY, _ListeLiensVirtuelsSupprimes[0].Champ1.Nom, _ListeLiensVirtuelsSupprimes[0].Champ2.Nom);
                }

                return Traduction.rs_SuppressionDesLiensVirtuels;
            }

            return Traduction.rs_SuppressionTablesEtJointures;
        }
    }
}
