/*
 * Captures a report field's calculation settings (rank, percentage, cumulative,
 * variation/difference), its display mask and its name from the bound object when constructed. The
 * same constructor derives a new field name from the requested settings and, if it differs,
 * registers a rename sub-action. InternalDo copies the requested settings from the
 * ProprieteCalculDC into the bound object and picks a display mask. InternalUnDo writes the
 * captured snapshot, mask and name back. InternalIsUtile compares the snapshot with the current
 * request. The snapshot is taken only in the constructor, so the object must be built before
 * anything is applied to the field.
 */
using MyKernel.BI.BI.Classe;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.Interface;
using MyKernel.RUI.UndoRedo;
using MyBuilder.RUI.VueModele;
using MyTranslation.FW;
using MyCore.FW.Helper;
using MyKernel.RUI.VueModele.Helper;
using GalroVik.FW.Interface;

/// <summary>
/// Undo/redo action for one calculation change on a field. The "before" state lives in readonly
/// fields; the "after" state is read live from _Calcul each time it is needed.
/// </summary>
internal sealed class ChampReportCalculUndo : UndoRedoBase
{
    #region Attributs

    /// <summary>
    /// Holds the requested settings; it is read at InternalDo and InternalIsUtile time, so later
    /// edits to it change what those methods see.
    /// </summary>
    private readonly ProprieteCalculDC _Calcul;

    // Com
    private readonly ChampReportVM _Champ;

    /// <summary>
    /// Mask in place before the change; InternalUnDo puts it back as-is.
    /// </summary>
    private readonly MasqueAffichage _Masque;
    /// <summary>
    /// Name before any renaming; used to detect whether the computed name changed and written back
    /// on undo.
    /// </summary>
    private readonly string _NomChamp;

    // Rang
    private readonly bool _IsRang;

    /// <summary>
    /// Rank snapshot: the row/column reference flags, bottom-up ordering and the two referenced
    /// subtotals.
    /// </summary>
    private readonly bool _IsRangLigne;
    private readonly bool _IsRangColonne;
    private readonly bool _IsRangParLeBas;
    private readonly IChampSousTotal _RangLignePrecedent;
    private readonly IChampSousTotal _RangColonnePrecedent;

    // Pourcentage
    private readonly bool _IsPourcentage;

    /// <summary>
    /// Percentage snapshot; the row and column references stay null when the calculation is a
    /// listing.
    /// </summary>
    private readonly bool _IsPourcentageLigne;
    private readonly bool _IsPourcentageColonne;
    private readonly IChampIndicateur _ReferenceIndicateurPourcentage;
    private readonly IChampSousTotal _ReferenceLignePourcentagePrecedent;
    private readonly IChampSousTotal _ReferenceColonnePourcentagePrecedent;

    // Cumul
    private readonly bool _IsCumul;

    /// <summary>
    /// Cumulative snapshot, including the inversion flag.
    /// </summary>
    private readonly bool _CumulInvert;
    private readonly bool _IsCumulLigne;
    private readonly bool _IsCumulColonne;
    private readonly IChampSousTotal _ReferenceLigneCumulPrecedent;
    private readonly IChampSousTotal _ReferenceColonneCumulPrecedent;

    // VariationDifference
    private readonly bool _IsDifference;
    /// <summary>
    /// Variation/difference snapshot; variation and difference share the same row, column and
    /// "previous" settings.
    /// </summary>
    private readonly bool _IsVariation;
    private readonly bool _IsVariationDifferenceLigne;
    private readonly bool _IsVariationDifferenceColonne;
    private readonly bool _IsDiffVarPrecedent;
    private readonly IChampSousTotal _ReferenceLigneVarPrecedent;
    private readonly IChampSousTotal _ReferenceColonneVarPrecedent;

    #endregion Attributs

    #region Constructeurs

    /// <summary>
    /// Constructeur
    /// </summary>
    /// <param name="calcul"></param>
    public ChampReportCalculUndo(ProprieteCalculDC calcul)
    {
        // The field view model is obtained from the calculation itself, so the action always
        // targets the field the calculation belongs to.
        _Calcul = calcul;
        _Champ = _Calcul.GetChampReportVm();
        _Masque = _Champ.ObjetBinded.Masque;
        _NomChamp = _Champ.Nom;

        // Every value below is read before anything is modified, so it reflects the state the undo
        // must restore.
        _IsRang = _Champ.ObjetBinded.IsRang;
        _IsRangLigne = _Champ.ObjetBinded.Rang.IsReferenceLigne;
        _IsRangColonne = _Champ.ObjetBinded.Rang.IsReferenceColonne;
        _IsRangParLeBas = _Champ.ObjetBinded.IsRangParLeBas;
        _RangLignePrecedent = _Champ.ObjetBinded.Rang.ReferenceLigne;
        _RangColonnePrecedent = _Champ.ObjetBinded.Rang.ReferenceColonne;

        _IsPourcentage = _Champ.ObjetBinded.IsPourcentage;
        _IsPourcentageLigne = _Champ.ObjetBinded.Pourcentage.IsReferenceLigne;
        _IsPourcentageColonne = _Champ.ObjetBinded.Pourcentage.IsReferenceColonne;

        // In a listing only the indicator reference is captured. The row and column percentage
        // references keep their default null, so InternalUnDo writes null back to them.
        if (_Calcul.IsListing)
        {
            _ReferenceIndicateurPourcentage = _Champ.ObjetBinded.Pourcentage.ReferenceIndicateur;
        }
        else
        {
            _ReferenceIndicateurPourcentage = _Champ.ObjetBinded.Pourcentage.ReferenceIndicateur;
            _ReferenceColonnePourcentagePrecedent = _Champ.ObjetBinded.Pourcentage.ReferenceColonne;
            _ReferenceLignePourcentagePrecedent = _Champ.ObjetBinded.Pourcentage.ReferenceLigne;
        }

        _IsCumul = _Champ.ObjetBinded.IsCumul;
        _CumulInvert = _Champ.ObjetBinded.Cumul.IsCumulInverted;
        _IsCumulLigne = _Champ.ObjetBinded.Cumul.IsReferenceLigne;
        _IsCumulColonne = _Champ.ObjetBinded.Cumul.IsReferenceColonne;
        _ReferenceColonneCumulPrecedent = _Champ.ObjetBinded.Cumul.ReferenceColonne;
        _ReferenceLigneCumulPrecedent = _Champ.ObjetBinded.Cumul.ReferenceLigne;

        _IsDifference = _Champ.ObjetBinded.IsDifference;
        _IsVariation = _Champ.ObjetBinded.IsVariation;
        _IsVariationDifferenceLigne = _Champ.ObjetBinded.VariationDifference.IsReferenceLigne;
        _IsVariationDifferenceColonne = _Champ.ObjetBinded.VariationDifference.IsReferenceColonne;
        _IsDiffVarPrecedent = _Champ.ObjetBinded.VariationDifference.IsPrecedent;
        _ReferenceColonneVarPrecedent = _Champ.ObjetBinded.VariationDifference.ReferenceColonne;
        _ReferenceLigneVarPrecedent = _Champ.ObjetBinded.VariationDifference.ReferenceLigne;

        // On renomme le champ si nécessaire
        string nomChampApres = _Champ.Nom;

        // Champ de type rang
        string rangChampNew = string.Format(MyTranslation.FW.Traduction.rs_FormatNomChamp, MyTranslation.FW.Traduction.rs_Rang);
        // The suffix is added only when rank is newly switched on and the original name does not
        // already contain it (case-insensitive). Example: name "Total", rank off before, requested
        // on → "Total" followed by the rank suffix. If rank is requested off,
        // StringHelper.Remplacer takes the suffix out, case-insensitively.
        if (calcul.IsRang)
        {
            // On ajoute le mot rang dans le nom du champs
            if (!_IsRang && !_Champ.Nom.Contains(rangChampNew, System.StringComparison.OrdinalIgnoreCase))
            {
                // Appends to nomChampApres, while the containment test above checks the original
                // _Champ.Nom, so suffixes already present are never appended twice.
                nomChampApres += rangChampNew;
            }
        }
        else
        {
            // On supprime le mot rang dans le nom du champs
            nomChampApres = StringHelper.Remplacer(nomChampApres, rangChampNew, string.Empty, System.StringComparison.OrdinalIgnoreCase);
        }

        // Champ de type pourcentage
        string pourcentageChampNew = string.Format(MyTranslation.FW.Traduction.rs_FormatNomChamp, MyTranslation.FW.Traduction.rs_Pourcentage);
        // Same add/remove rule as rank, using the translated percentage suffix.
        if (calcul.IsPourcentage)
        {
            // On ajoute le mot pourcentage dans le nom du champs
            if (!_IsPourcentage && !_Champ.Nom.Contains(pourcentageChampNew, System.StringComparison.OrdinalIgnoreCase))
            {
                nomChampApres += pourcentageChampNew;
            }
        }
        else
        {
            // On supprime le mot pourcentage dans le nom du champs
            nomChampApres = StringHelper.Remplacer(nomChampApres, pourcentageChampNew, string.Empty, System.StringComparison.OrdinalIgnoreCase);
        }

        // Champ de type cumul
        string cumulChampNew = string.Format(MyTranslation.FW.Traduction.rs_FormatNomChamp, MyTranslation.FW.Traduction.rs_Cumul);
        // Same add/remove rule, using the translated cumulative suffix.
        if (calcul.IsCumul)
        {
            // On ajoute le mot cumul dans le nom du champs
            if (!_IsCumul && !_Champ.Nom.Contains(cumulChampNew, System.StringComparison.OrdinalIgnoreCase))
            {
                nomChampApres += cumulChampNew;
            }
        }
        else
        {
            // On supprime le mot cumul dans le nom du champs
            nomChampApres = StringHelper.Remplacer(nomChampApres, cumulChampNew, string.Empty, System.StringComparison.OrdinalIgnoreCase);
        }

        // Champ de type différence
        string differenceChampNew = string.Format(MyTranslation.FW.Traduction.rs_FormatNomChamp, MyTranslation.FW.Traduction.rs_Difference);
        // The difference suffix needs both the variation/difference switch and the difference
        // flag; if either is off, the suffix is removed.
        if (calcul.IsVariationDifference && calcul.IsDifference)
        {
            // On ajoute le mot différence dans le nom du champs
            if (!_IsDifference && !_Champ.Nom.Contains(differenceChampNew, System.StringComparison.OrdinalIgnoreCase))
            {
                nomChampApres += differenceChampNew;
            }
        }
        else
        {
            // On supprime le mot différence dans le nom du champs
            nomChampApres = StringHelper.Remplacer(nomChampApres, differenceChampNew, string.Empty, System.StringComparison.OrdinalIgnoreCase);
        }

        // Champ de type variation
        string variationChampNew = string.Format(MyTranslation.FW.Traduction.rs_FormatNomChamp, MyTranslation.FW.Traduction.rs_Variation);
        // Same as difference, but keyed on the variation flag.
        if (calcul.IsVariationDifference && calcul.IsVariation)
        {
            // On ajoute le mot variation dans le nom du champs
            if (!_IsVariation && !_Champ.Nom.Contains(variationChampNew, System.StringComparison.OrdinalIgnoreCase))
            {
                nomChampApres += variationChampNew;
            }
        }
        else
        {
            // On supprime le mot variation dans le nom du champs
            nomChampApres = StringHelper.Remplacer(nomChampApres, variationChampNew, string.Empty, System.StringComparison.OrdinalIgnoreCase);
        }

        // On s'assure que le nom a bien été modifier
        if (!string.Equals(nomChampApres, _NomChamp, System.StringComparison.OrdinalIgnoreCase))
        {
            // Runs only when the name changed beyond letter case. Example: "Total" vs "TOTAL"
            // gives no rename.
            var typeAction = _Champ.BuildRenommageUndoRedo(nomChampApres);
            // The builder may return null; then no rename sub-action is registered and only
            // InternalUnDo's direct name reset applies.
            if (typeAction != null)
            {
                AddSousAction(typeAction);
            }
        }
    }

    #endregion Constructeurs

    #region Méthodes

    /// <summary>
    /// Méthode permettant d'appliquer l'action
    /// </summary>
    protected override void InternalDo()
    {
        // Each group's on/off flag is always written. Its detail properties are written only when
        // the group is on, so switching a group off leaves its previous details on the bound
        // object.
        _Champ.ObjetBinded.IsRang = _Calcul.IsRang;
        // The row reference comes from RangLigneListing when the calculation is a listing,
        // otherwise from RangLigne.
        if (_Calcul.IsRang)
        {
            _Champ.ObjetBinded.Rang.IsReferenceLigne = _Calcul.IsRangLigne;
            _Champ.ObjetBinded.Rang.IsReferenceColonne = _Calcul.IsRangColonne;
            _Champ.ObjetBinded.IsRangParLeBas = _Calcul.IsRangParLeBas;
            // In a listing the row reference comes from RangLigneListing instead of RangLigne.
            // InternalIsUtile compares the same reference.
            _Champ.ObjetBinded.Rang.ReferenceLigne = (_Calcul.IsListing) ? (IChampSousTotal)_Calcul.RangLigneListing?.Valeur : (IChampSousTotal)_Calcul.RangLigne?.Valeur;
            _Champ.ObjetBinded.Rang.ReferenceColonne = (IChampSousTotal)_Calcul.RangColonne?.Valeur;
        }

        _Champ.ObjetBinded.IsPourcentage = _Calcul.IsPourcentage;
        if (_Calcul.IsPourcentage)
        {
            _Champ.ObjetBinded.Pourcentage.IsReferenceLigne = _Calcul.IsPourcentageLigne;
            _Champ.ObjetBinded.Pourcentage.IsReferenceColonne = _Calcul.IsPourcentageColonne;
            // The ?. calls leave a reference null when no item is selected; the casts assume the
            // selected values implement the indicator or subtotal interface.
            _Champ.ObjetBinded.Pourcentage.ReferenceIndicateur = (IChampIndicateur)_Calcul.PourcentageIndicateur?.Valeur;
            _Champ.ObjetBinded.Pourcentage.ReferenceLigne = (IChampSousTotal)_Calcul.PourcentageLigne?.Valeur;
            _Champ.ObjetBinded.Pourcentage.ReferenceColonne = (IChampSousTotal)_Calcul.PourcentageColonne?.Valeur;
        }

        _Champ.ObjetBinded.IsCumul = _Calcul.IsCumul;
        if (_Calcul.IsCumul)
        {
            _Champ.ObjetBinded.Cumul.IsCumulInverted = _Calcul.IsCumulInverted;
            _Champ.ObjetBinded.Cumul.IsReferenceLigne = _Calcul.IsCumulLigne;
            _Champ.ObjetBinded.Cumul.IsReferenceColonne = _Calcul.IsCumulColonne;
            _Champ.ObjetBinded.Cumul.ReferenceLigne = (IChampSousTotal)_Calcul.SelectedLigneCumul?.Valeur;
            _Champ.ObjetBinded.Cumul.ReferenceColonne = (IChampSousTotal)_Calcul.SelectedColonneCumul?.Valeur;
        }

        // Unlike the other groups, turning the variation/difference switch off forces both
        // IsDifference and IsVariation to false, whatever _Calcul holds for them.
        if (_Calcul.IsVariationDifference)
        {
            _Champ.ObjetBinded.IsDifference = _Calcul.IsDifference;
            _Champ.ObjetBinded.IsVariation = _Calcul.IsVariation;
            _Champ.ObjetBinded.VariationDifference.IsReferenceLigne = _Calcul.IsVariationDifferenceLigne;
            _Champ.ObjetBinded.VariationDifference.IsReferenceColonne = _Calcul.IsVariationDifferenceColonne;
            _Champ.ObjetBinded.VariationDifference.IsPrecedent = _Calcul.IsDiffVarPrecedent;
            _Champ.ObjetBinded.VariationDifference.ReferenceLigne = (IChampSousTotal)_Calcul.DiffVarLigne?.Valeur;

            _Champ.ObjetBinded.VariationDifference.ReferenceColonne = (IChampSousTotal)_Calcul.DiffVarColonne?.Valeur;
        }
        else
        {
            _Champ.ObjetBinded.IsDifference = false;
            _Champ.ObjetBinded.IsVariation = false;
        }

        // Changement du type de masque
        if (_Calcul.IsRang != _IsRang || _Calcul.IsPourcentage != _IsPourcentage || _Calcul.IsVariation != _IsVariation)
        {
            // The mask is touched only when rank, percentage or variation changes compared with
            // the snapshot. masquageAppliquer records that a percentage mask was just set, so
            // later steps do not replace it with the default.
            bool masquageAppliquer = false;
            // Default mask for the field's data type, converted with ConvertTypeToBI.
            MasqueAffichage masqueDefaut = FabriqueMasqueAffichage.ParDefaut(_Champ.Type.ConvertTypeToBI());
            if (_Calcul.IsPourcentage != _IsPourcentage || _Calcul.IsVariation != _IsVariation)
            {
                // Turning on percentage or variation sets a percentage mask, unless the field
                // already has one.
                if (_Calcul.IsVariation || _Calcul.IsPourcentage)
                {
                    if (!_Champ.ObjetBinded.Masque.IsMasquePourcentage())
                    {
                        var masqueNew = FabriqueMasqueAffichage.CreerMasque(EnumMasqueAffichage.MasquePourcentage);
                        _Champ.SetMasque(masqueNew);
                        masquageAppliquer = true;
                    }
                }

                // Example: percentage switched off with variation off. No percentage mask was set
                // and !IsVariation is true, so the default mask is applied. With variation still
                // on under the variation/difference switch, the existing mask is kept.
                if (!masquageAppliquer && (!_Calcul.IsVariation || !_Calcul.IsVariationDifference))
                {
                    // On applique le masque par défaut seulement si on ne vient pas appliquer un masquer sur les pourcentages et la variation
                    // Si on est sur la variation il ne faut pas retirer le masque pourcentage sinon on ne pourrait pas avoir de variation de pourcent
                    // Si on est sur le pourcentage mais pas la variation alors si on reactive la variation on va vouloir garder le masque pourcentage car un pourcentage qui varie c'est pas vraiment intéressant
                    // On peut choisir de supprimer le pourcentage mais dans ce cas on ne tombe pas sous le coup de masquageAppliquer (on va rentrer sur le test après)
                    // On passera donc par masqueDefaut en supprimant le masque custom et si le pourcentage a été remis on appliqura de nouveau le masque pourcentage
                    if (!_Calcul.IsPourcentage)
                    {
                        _Champ.SetMasque(masqueDefaut);
                    }
                }
            }

            // The rank step runs after the percentage step. When rank is switched on, the rank
            // mask therefore replaces any percentage mask chosen just above.
            if (_Calcul.IsRang != _IsRang)
            {
                if (_Calcul.IsRang)
                {
                    MasqueAffichage masqueRang = FabriqueMasqueAffichage.CreerMasque(EnumMasqueAffichage.MasqueRang);
                    _Champ.SetMasque(masqueRang);
                }
                else if (!masquageAppliquer)
                {
                    // Switching rank off restores the default mask, unless a percentage mask was
                    // applied earlier in this call.
                    _Champ.SetMasque(masqueDefaut);
                }
            }
        }

        // Called once, after every property and the mask are set.
        _Champ.NotifierCalcul();
    }

    /// <summary>
    /// Méthode permettant de défaire l'action
    /// </summary>
    protected override void InternalUnDo()
    {
        // Undo restores every captured value, details included, even those InternalDo skipped
        // because their group was off.
        _Champ.ObjetBinded.IsRang = _IsRang;
        _Champ.ObjetBinded.Rang.IsReferenceLigne = _IsRangLigne;
        _Champ.ObjetBinded.Rang.IsReferenceColonne = _IsRangColonne;
        _Champ.ObjetBinded.IsRangParLeBas = _IsRangParLeBas;
        _Champ.ObjetBinded.Rang.ReferenceLigne = _RangLignePrecedent;
        _Champ.ObjetBinded.Rang.ReferenceColonne = _RangColonnePrecedent;

        _Champ.ObjetBinded.IsPourcentage = _IsPourcentage;
        _Champ.ObjetBinded.Pourcentage.IsReferenceLigne = _IsPourcentageLigne;
        _Champ.ObjetBinded.Pourcentage.IsReferenceColonne = _IsPourcentageColonne;
        // In a listing the two percentage references below are null, as captured in the
        // constructor.
        _Champ.ObjetBinded.Pourcentage.ReferenceIndicateur = _ReferenceIndicateurPourcentage;
        _Champ.ObjetBinded.Pourcentage.ReferenceColonne = _ReferenceColonnePourcentagePrecedent;
        _Champ.ObjetBinded.Pourcentage.ReferenceLigne = _ReferenceLignePourcentagePrecedent;

        _Champ.ObjetBinded.IsCumul = _IsCumul;
        _Champ.ObjetBinded.Cumul.IsCumulInverted = _CumulInvert;
        _Champ.ObjetBinded.Cumul.IsReferenceLigne = _IsCumulLigne;
        _Champ.ObjetBinded.Cumul.IsReferenceColonne = _IsCumulColonne;
        _Champ.ObjetBinded.Cumul.ReferenceLigne = _ReferenceLigneCumulPrecedent;
        _Champ.ObjetBinded.Cumul.ReferenceColonne = _ReferenceColonneCumulPrecedent;

        _Champ.ObjetBinded.IsDifference = _IsDifference;
        _Champ.ObjetBinded.IsVariation = _IsVariation;
        _Champ.ObjetBinded.VariationDifference.IsReferenceLigne = _IsVariationDifferenceLigne;
        _Champ.ObjetBinded.VariationDifference.IsReferenceColonne = _IsVariationDifferenceColonne;
        _Champ.ObjetBinded.VariationDifference.IsPrecedent = _IsDiffVarPrecedent;
        _Champ.ObjetBinded.VariationDifference.ReferenceLigne = _ReferenceLigneVarPrecedent;
        _Champ.ObjetBinded.VariationDifference.ReferenceColonne = _ReferenceColonneVarPrecedent;

        // Puts back the exact mask object captured at construction, whatever masks InternalDo
        // chose.
        _Champ.SetMasque(_Masque);
        // Resets the name directly to the captured value, independent of the rename sub-action.
        _Champ.Nom = _NomChamp;
        _Champ.NotifierCalcul();
    }

    /// <summary>
    /// Méthode permettant de savoir si l'action est toujours utile
    /// </summary>
    /// <returns></returns>
    protected override bool InternalIsUtile()
    {
        // Returns true at the first difference found. Details of a group are compared only when
        // that group is on in _Calcul. If nothing differs, the action would not change the field.
        if (_IsRang != _Calcul.IsRang)
        {
            return true;
        }

        if (_Calcul.IsRang)
        {
            if (_IsRangLigne != _Calcul.IsRangLigne)
            {
                return true;
            }

            if (_IsRangColonne != _Calcul.IsRangColonne)
            {
                return true;
            }

            if (_IsRangParLeBas != _Calcul.IsRangParLeBas)
            {
                return true;
            }

            // Same listing choice as InternalDo, so both methods look at the same row reference.
            IChampSousTotal rangLigne = (_Calcul.IsListing) ? (IChampSousTotal)_Calcul.RangLigneListing?.Valeur : (IChampSousTotal)_Calcul.RangLigne?.Valeur;
            // References are compared by Identifiant with null propagation: two null references
            // count as equal, and a null on one side only counts as a change.
            if (_RangLignePrecedent?.Identifiant != rangLigne?.Identifiant)
            {
                return true;
            }

            if (_RangColonnePrecedent?.Identifiant != _Calcul.RangColonne?.Valeur?.Identifiant)
            {
                return true;
            }
        }

        // Same pattern for percentage: first the on/off flag, then its flags and the three
        // references.
        if (_IsPourcentage != _Calcul.IsPourcentage)
        {
            return true;
        }

        if (_Calcul.IsPourcentage)
        {
            if (_IsPourcentageLigne != _Calcul.IsPourcentageLigne)
            {
                return true;
            }

            if (_IsPourcentageColonne != _Calcul.IsPourcentageColonne)
            {
                return true;
            }

            if (_ReferenceIndicateurPourcentage?.Identifiant != _Calcul.PourcentageIndicateur?.Valeur?.Identifiant)
            {
                return true;
            }

            if (_ReferenceColonnePourcentagePrecedent?.Identifiant != _Calcul.PourcentageColonne?.Valeur?.Identifiant)
            {
                return true;
            }

            if (_ReferenceLignePourcentagePrecedent?.Identifiant != _Calcul.PourcentageLigne?.Valeur?.Identifiant)
            {
                return true;
            }
        }

        // Cumulative: flag, inversion, row/column flags, then the selected row and column
        // subtotals.
        if (_IsCumul != _Calcul.IsCumul)
        {
            return true;
        }

        if (_Calcul.IsCumul)
        {
            if (_CumulInvert != _Calcul.IsCumulInverted)
            {
                return true;
            }

            if (_IsCumulLigne != _Calcul.IsCumulLigne)
            {
                return true;
            }

            if (_IsCumulColonne != _Calcul.IsCumulColonne)
            {
                return true;
            }

            if (_ReferenceLigneCumulPrecedent?.Identifiant != _Calcul.SelectedLigneCumul?.Valeur?.Identifiant)
            {
                return true;
            }

            if (_ReferenceColonneCumulPrecedent?.Identifiant != _Calcul.SelectedColonneCumul?.Valeur?.Identifiant)
            {
                return true;
            }
        }

        // Variation/difference values are compared without checking the IsVariationDifference
        // switch.
        if (_IsDifference != _Calcul.IsDifference)
        {
            return true;
        }

        if (_IsVariation != _Calcul.IsVariation)
        {
            return true;
        }

        if (_IsVariationDifferenceLigne != _Calcul.IsVariationDifferenceLigne)
        {
            return true;
        }

        if (_IsVariationDifferenceColonne != _Calcul.IsVariationDifferenceColonne)
        {
            return true;
        }

        if (_IsDiffVarPrecedent != _Calcul.IsDiffVarPrecedent)
        {
            return true;
        }

        if (_ReferenceLigneVarPrecedent?.Identifiant != _Calcul.DiffVarLigne?.Valeur?.Identifiant)
        {
            return true;
        }

        if (_ReferenceColonneVarPrecedent?.Identifiant != _Calcul.DiffVarColonne?.Valeur?.Identifiant)
        {
            return true;
        }

        // Example: every flag equal and every reference with the same Identifiant (or both null)
        // gives false.
        return false;
    }

    /// <summary>
    /// Récupère le libellé
    /// </summary>
    /// <returns>Libellé</returns>
    public override string GetLibelle()
    {
        // Reads _Champ.Nom at call time, so after InternalDo the label shows the renamed field.
        return string.Format(Traduction.rs_ModificationCalculChamp0, _Champ.Nom);
    }
    #endregion Méthodes
}
