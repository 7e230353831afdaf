/*
 * Localisation, country, reference-field, aggregation and index/key settings are exposed over
 * every destination field returned by GetChampsDestination. Each getter shows a value only when
 * all those fields agree, and looks it up in a backing item collection so the UI binds to an
 * existing entry. Each setter builds an UndoRedoComposite with one action per field and runs it
 * through undoRedoManager.AjouterEtDo, so edits stay undoable. RefreshChampsReferences and
 * RefreshAgregations clear and refill their collections, then raise change notifications. Some
 * builders can return null, and the setters then queue nothing.
 */
using MyData.BI.BI.Classe;
using MyData.BI.BI.MyEnum;
using MyData.RUI.VueModele.MyEnum;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.ClasseModele;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Champ = MyKernel.BI.BI.Classe.Champ;
using ChampBase = MyKernel.BI.BI.Classe.ChampBase;
using UndoRedoBase = MyKernel.RUI.UndoRedo.UndoRedoBase;
using UndoRedoComposite = MyKernel.RUI.UndoRedo.UndoRedoComposite;

namespace MyData.RUI.VueModele;
public sealed partial class ProprieteMultiChampsVM : GalroVik.RUI.VueModele.VueModeleBase, GalroVik.RUI.VueModele.Interface.ISelectionAnnulable
{
    #region ReferentielLocalisation

    /// <summary>
    /// The getter yields a value only if the fields share one referential: [A, A] gives A, while
    /// [A, B] or no fields at all gives null. A null value then matches only an item whose Valeur
    /// is null; if no such item exists, the getter returns null.
    /// </summary>
    public NommableValeurTraduisibleVM<EnumGeolocalisation> ReferentielLocalisation
    {
        get
        {
            EnumGeolocalisation? referentielLocalisation = GetChampsDestination()
                .Select(p => p.ObjetBinded.ReferentielLocalisation)
                .Distinct().Count() == 1 ? GetChampsDestination().First().ObjetBinded.ReferentielLocalisation : null;

            return ReferentielsLocalisations.FirstOrDefault(e => e.Valeur == referentielLocalisation);
        }
        set
        {
            // A null value or one equal to the current shared value is ignored, so rebinding the
            // same selection adds no undo entry.
            if (value != null &&
                ReferentielLocalisation?.Valeur != value.Valeur)
            {
                UndoRedoComposite undoRedoComposite = BuildLocalisationUndo(value.Valeur);
                undoRedoManager.AjouterEtDo(undoRedoComposite);
            }
        }
    }

    /// <summary>
    /// For each field, this builds a change from its current geolocalisation to the target, plus a
    /// RemoveGeolocalisationFormulaAction. All of these go into one composite, so a single undo
    /// restores every field.
    /// </summary>
    private UndoRedoComposite BuildLocalisationUndo(EnumGeolocalisation enumGeolocalisation)
    {
        List<UndoRedoBase> undosParam = new();

        foreach (ChampDestinationVM champ in GetChampsDestination())
        {
            GeolocalisationChangeAction undoReferentiel = new(champ, champ.Geolocalisation, enumGeolocalisation, string.Empty, constructionModele);

            // A reference field only matters under ReferenceDonnee. For any other target, a
            // sub-action sets the field's reference to null, and undoing the main action also
            // undoes that sub-action.
            if (enumGeolocalisation != EnumGeolocalisation.ReferenceDonnee &&
                champ.ObjetBinded.ChampReferenceLocalisation != null)
            {
                ChampReferenceUndo undoChampReferenceLocalisation = new(champ, champ.ObjetBinded.ChampReferenceLocalisation, null, string.Empty, constructionModele);
                // This notifies the ChampReferenceLocalisation binding, so the combo box refreshes
                // after the sub-action runs or is undone.
                undoChampReferenceLocalisation.AjouterPropertyChanged(this, champReferenceLocalisationName);
                undoReferentiel.AddSousAction(undoChampReferenceLocalisation);
            }

            undosParam.Add(undoReferentiel);
            undosParam.Add(new RemoveGeolocalisationFormulaAction(champ, enumGeolocalisation, champ.Geolocalisation, constructionModele));
        }

        // The label names the field when a single field is selected, and uses the generic plural
        // text otherwise.
        UndoRedoComposite undoRedoComposite = new(undosParam, IsUnSeulChampSelected ? string.Format(Traduction.rs_ModificationLocalisationSurChampX, SelectedChampUnique.Nom) : Traduction.rs_ModificationLocalisationSurPlusieursChamps, null);
        undoRedoComposite.AjouterPropertyChanged(this, CanResetPropertyName);
        return undoRedoComposite;
    }

    #endregion

    #region PaysReferenceLocalisation

    public ObservableCollection<NommableValeurTraduisibleVM<EnumPays>> PaysReferencesLocalisation => paysItems;

    /// <summary>
    /// Raises notifications for the two names held in labelPays and labelCountry, so bindings to
    /// either re-read their values.
    /// </summary>
    private void RaisePaysReferencesChanged()
    {
        OnPropertyChanged(labelPays);
        OnPropertyChanged(labelCountry);
    }

    public NommableValeurTraduisibleVM<EnumPays> PaysReferenceLocalisation
    {
        get
        {
            // The same agreement rule as the referential: the fields must share one country,
            // otherwise the value is null.
            EnumPays? paysReferenceLocalisation = GetChampsDestination()
                .Select(p => p.ObjetBinded.PaysReferenceLocalisation)
                .Distinct().Count() == 1 ? GetChampsDestination().First().ObjetBinded.PaysReferenceLocalisation : null;

            return PaysReferencesLocalisation.FirstOrDefault(e => e.Valeur == paysReferenceLocalisation);
        }
        set
        {
            if (value != null &&
                PaysReferenceLocalisation?.Valeur != value.Valeur)
            {
                UndoRedoComposite undoRedoComposite = BuildPaysUndo(value.Valeur);
                undoRedoManager.AjouterEtDo(undoRedoComposite);
            }
        }
    }

    /// <summary>
    /// Creates one CountryPropertyAction per field, each holding that field's old country and the
    /// new one, then notifies labelPays when the composite runs.
    /// </summary>
    private UndoRedoComposite BuildPaysUndo(EnumPays enumPays)
    {
        List<CountryPropertyAction> undoSetPays = GetChampsDestination().Select(p => new CountryPropertyAction(p, p.ObjetBinded.PaysReferenceLocalisation, enumPays, string.Empty, constructionModele)).ToList();
        UndoRedoComposite undo = new(undoSetPays.Cast<UndoRedoBase>().ToList(), IsUnSeulChampSelected ? string.Format(Traduction.rs_ModificationLocalisationSurChampX, SelectedChampUnique.Nom) : Traduction.rs_ModificationLocalisationSurPlusieursChamps, null);
        undo.AjouterPropertyChanged(this, labelPays);
        return undo;
    }
    #endregion
    #region ChampsReferencesLocalisation

    public ObservableCollection<NommableChampVM> ChampsReferencesLocalisation => champItems;

    /// <summary>
    /// The list is filled only for a single selection: first a "none" entry with a null Champ, then
    /// each eligible Champ from the model's field tree in tree order. With several fields selected,
    /// the list stays empty.
    /// </summary>
    private void RefreshChampsReferences()
    {
        ChampsReferencesLocalisation.Clear();
        if (SelectedChampUnique is not null)
        {
            // The entry with a null value is the one the getter falls back on when no reference
            // field is set.
            ChampsReferencesLocalisation.Add(new NommableChampVM(null, e => Traduction.rs_Aucun, null));
            foreach (Champ champ in constructionModele.ObjetBinded.ChampDestinations.EnumererArbreChamp().OfType<Champ>().Where(IsChampEligible))
            {
                ChampsReferencesLocalisation.Add(new NommableChampVM(champ, e => e.Nom, null));
            }
        }
        OnPropertyChanged(champReferenceLocalisationName);
        OnPropertyChanged(champsReferencesName);
    }

    public NommableChampVM ChampReferenceLocalisation
    {
        get
        {
            Champ champReferenceLocalisation = GetChampsDestination()
                .Select(p => p.ObjetBinded.ChampReferenceLocalisation)
                .Distinct().Count() == 1 ? GetChampsDestination().First().ObjetBinded.ChampReferenceLocalisation : null;

            // Matching is done by Identifiant rather than by reference. When the fields share no
            // reference, or none has one, the "none" entry is returned. That entry exists only for
            // a single selection, so otherwise the result is null.
            return champReferenceLocalisation is not null ?
                ChampsReferencesLocalisation.FirstOrDefault(e => e.Identifiant == champReferenceLocalisation.Identifiant) : ChampsReferencesLocalisation.FirstOrDefault(e => e.Valeur == null);
        }
        set
        {
            // A null current value always lets a non-null choice through. Otherwise, a change is
            // queued only when the Identifiant differs.
            if (value != null &&
                (ChampReferenceLocalisation == null ||
                 value.Identifiant != ChampReferenceLocalisation.Identifiant))
            {
                UndoRedoComposite undoRedoComposite = BuildChampUndo(value.Valeur);
                undoRedoManager.AjouterEtDo(undoRedoComposite);
            }
        }
    }

    /// <summary>
    /// One ChampReferenceUndo per field, from its current reference to the chosen Champ. Choosing
    /// the "none" entry passes null here, which clears the reference.
    /// </summary>
    private UndoRedoComposite BuildChampUndo(Champ champ)
    {
        List<ChampReferenceUndo> undosChampReference = GetChampsDestination().Select(p => new ChampReferenceUndo(p, p.ObjetBinded.ChampReferenceLocalisation, champ, string.Empty, constructionModele)).ToList();
        UndoRedoComposite undoRedoComposite = new(undosChampReference.Cast<UndoRedoBase>().ToList(), IsUnSeulChampSelected ? string.Format(Traduction.rs_ModificationLocalisationSurChampX, SelectedChampUnique.Nom) : Traduction.rs_ModificationLocalisationSurPlusieursChamps, null);
        undoRedoComposite.AjouterPropertyChanged(this, champReferenceLocalisationName);
        return undoRedoComposite;
    }
    #endregion
    /// <summary>
    /// This matches BuildLocalisationUndo, which clears the reference field whenever the
    /// geolocalisation is not ReferenceDonnee.
    /// </summary>
    public bool IsChampReferenceLocalisationEnabled => SelectedChampUnique is not null && SelectedChampUnique.Geolocalisation == EnumGeolocalisation.ReferenceDonnee;

    public ObservableCollection<NommableValeurTraduisibleVM<EnumAgregation>> Agregations => agregationItems;

    /// <summary>
    /// Aucune always comes first. Moyenne and Mediane are added only when every field is numeric or
    /// Booleen; with no fields, All is true, so they are included. The remaining four entries
    /// follow in a fixed order.
    /// </summary>
    private void RefreshAgregations()
    {
        Agregations.Clear();
        Agregations.Add(new NommableValeurTraduisibleVM<EnumAgregation>(EnumAgregation.Aucune, e => EnumAgregation.Aucune.GetLibelle()));
        if (GetChampsDestination().All(p => p.ObjetBinded.Type.IsNumerique() || p.ObjetBinded.Type == EnumChamp.Booleen))
        {
            Agregations.Add(new NommableValeurTraduisibleVM<EnumAgregation>(EnumAgregation.Moyenne, e => EnumAgregation.Moyenne.GetLibelle()));
            Agregations.Add(new NommableValeurTraduisibleVM<EnumAgregation>(EnumAgregation.Mediane, e => EnumAgregation.Mediane.GetLibelle()));
        }
        Agregations.Add(new NommableValeurTraduisibleVM<EnumAgregation>(EnumAgregation.Somme, e => EnumAgregation.Somme.GetLibelle()));
        Agregations.Add(new NommableValeurTraduisibleVM<EnumAgregation>(EnumAgregation.SommeDistinct, e => EnumAgregation.SommeDistinct.GetLibelle()));
        Agregations.Add(new NommableValeurTraduisibleVM<EnumAgregation>(EnumAgregation.Minimum, e => EnumAgregation.Minimum.GetLibelle()));
        Agregations.Add(new NommableValeurTraduisibleVM<EnumAgregation>(EnumAgregation.Maximum, e => EnumAgregation.Maximum.GetLibelle()));
        OnPropertyChanged(MasquePropertyName);
    }

    /// <summary>
    /// Returns false for an empty selection. It also returns false as soon as any field has
    /// IsDataBaseName, or is a non-computed ChampConso that has at least one source.
    /// </summary>
    public bool IsCanSetAggregation
    {
        get
        {
            if (GetChampsDestination().Count == 0)
            {
                return false;
            }

            foreach (ChampDestinationVM champDest in GetChampsDestination())
            {
                if (champDest.IsDataBaseName)
                {
                    return false;
                }

                if (!champDest.IsChampCalcule() &&
                    champDest.ObjetBinded is ChampConso conso &&
                    conso.ChampSources.Count > 0)
                {
                    return false;
                }
            }

            return true;
        }
    }

    public NommableValeurTraduisibleVM<EnumAgregation> Agregation
    {
        get
        {
            // The aggregation appears only when all fields share it; otherwise the lookup runs for
            // null.
            EnumAgregation? rgEnumAgregation = GetChampsDestination()
                .Select(p => p.ObjetBinded.Agregation)
                .Distinct().Count() == 1 ? GetChampsDestination().First().ObjetBinded.Agregation : null;

            return Agregations.FirstOrDefault(e => e.Valeur == rgEnumAgregation);
        }
        set
        {
            // The two notifications below are raised even when nothing was queued, for example
            // when the value is unchanged or the builder returned null.
            if (value != null &&
                Agregation?.Valeur != value.Valeur)
            {
                UndoRedoComposite undoRedoComposite = BuildAgregationUndo(value.Valeur);

                if (undoRedoComposite is not null)
                {
                    undoRedoManager.AjouterEtDo(undoRedoComposite);
                }
            }
            OnPropertyChanged(MasquePropertyName);
            OnPropertyChanged(RaiseChampsPropertyName);
        }
    }

    /// <summary>
    /// Each field gets a ModifierAgregationChamp that records its name. A type-change undo is then
    /// built from the currently selected type with the new aggregation. If that returns null, the
    /// whole change is dropped and null is returned.
    /// </summary>
    private UndoRedoComposite BuildAgregationUndo(EnumAgregation enumAgregation)
    {
        List<UndoRedoBase> undosParam = GetChampsDestination().Select(p => new ModifierAgregationChamp(p, p.Agregation, enumAgregation, p.Nom, constructionModele) as UndoRedoBase).ToList();
        UndoRedoBase? undoEtapeConso = CreateTypeChangeUndo(GetChampsDestination(), null, SelecteurTypeChamp.SelectedItem.Item, false, false, enumAgregation);
        if (undoEtapeConso is null)
        {
            return null;
        }
        undosParam.Add(undoEtapeConso);
        return new UndoRedoComposite(undosParam, IsUnSeulChampSelected ? string.Format(Traduction.rs_ModificationAgregationSurChampX, SelectedChampUnique.Nom) : Traduction.rs_ModificationAgregationSurPlusieursChamps, null);
    }

    /// <summary>
    /// True only when at least one field exists and none is a primary key or an index. Setting
    /// false does nothing; only true triggers clearing.
    /// </summary>
    public bool IsAucunIndexCle
    {
        get
        {
            return GetChampsDestination().Any() && GetChampsDestination().All(p => !p.IsClePrimaire && !p.IsIndex);
        }
        set
        {
            if (value)
            {
                UndoRedoComposite undo = BuildIndexCleUndo();
                if (undo is not null)
                {
                    undoRedoManager.AjouterEtDo(undo);
                }
            }
        }
    }

    /// <summary>
    /// Builds the undo that removes every index and primary key from the selected fields.
    /// </summary>
    private UndoRedoComposite BuildIndexCleUndo()
    {
        List<UndoRedoBase> undos = [];
        // The question is asked only when some field actually has a key or index and the model
        // reports CanHasToReset.
        if (GetChampsDestination().Any(e => e.IsClePrimaire || e.IsIndex) &&
             constructionModele.ObjetBinded.CanHasToReset())
        {
            // Answering No abandons the operation by returning null, which the setter checks
            // before queuing anything.
            if (Prompt.ShowQuestion(Traduction.rs_LaSuppressionUneClePrimaireRecreeraTableDWprochainETL + Environment.NewLine + Traduction.rs_VoulezVousContinuer, null) == EnumDialogResult.No)
            {
                return null;
            }
            // Once confirmed, the model is flagged to reset the ETL. The previous flag is stored
            // so undo restores it.
            undos.Add(new ChangerPropriete<ConstructionModeleVM, bool>(constructionModele, (vm, valeur) => vm.IsReinitialiserETL = valeur, constructionModele.ObjetBinded.IsReinitialiserETL, true, string.Empty, false));
        }
        // The data item is marked modified, keeping its old state for undo.
        undos.Add(new ChangerPropriete<ConstructionModeleVM, bool>(constructionModele, (vm, valeur) => vm.ItemModeleDataVM.IsModified = valeur, constructionModele.ItemModeleDataVM.IsModified, true, string.Empty, false));
        foreach (ChampDestinationVM champ in GetChampsDestination())
        {
            // Per field: the index is turned off, the index name is set to empty, and the
            // primary-key flag is cleared, each recording its prior value.
            undos.Add(new ModifierIndexChamp(champ, champ.IsIndex, false, string.Empty, constructionModele, false));
            undos.Add(new ChampNomIndexChange(champ, champ.NomIndex, string.Empty, string.Empty, constructionModele, false));
            undos.Add(new ModifierClePrimaireAction(champ, champ.IsClePrimaire, false, string.Empty, constructionModele, false));
        }
        AddChangeUndoItems(undos, false, false, false, true, false, false);

        return new UndoRedoComposite(undos, IsUnSeulChampSelected ? string.Format(Traduction.rs_AucunIndexClePrimaireSurChampX, SelectedChampUnique.Nom) : Traduction.rs_AucunIndexClePrimaireSurPlusieursChamps, null);
    }

    /// <summary>
    /// True only when there is at least one field and every field is indexed. An empty selection
    /// reads false.
    /// </summary>
    public bool IsIndex
    {
        get
        {
            if (GetChampsDestination().Any())
            {
                return GetChampsDestination().All(p => p.IsIndex);
            }
            return false;
        }
        set
        {
            // Only true acts. If BuildIndexUndo returns null, nothing is added to the undo stack.
            if (value)
            {
                UndoRedoBase undo = BuildIndexUndo();
                if (undo is not null)
                {
                    undoRedoManager.AjouterEtDo(undo);
                }
            }
        }
    }
}
