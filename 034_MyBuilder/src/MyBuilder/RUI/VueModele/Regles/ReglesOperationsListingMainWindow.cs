/*
 * Checks a report listing after a change to one amount field. It flags cumulative, difference,
 * variation, percentage and rank columns whose reference line would no longer be among the valid
 * fields. The constructor captures the field, a flag and the field's aggregation, and
 * SetAgregation can change that aggregation before a check. InternalVerifier rebuilds the set of
 * valid identifiers. For each field with a broken reference, it writes the description and queues
 * a ChampSousTotalResetUndo action.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele.Regles;

public sealed class ReglesOperationsListingMainWindow : ReglesOperationsListingBase
{
    #region Membres
    private ChampReport _ChampARemplacer;
    private readonly ChampReport _Champ;
    private readonly bool _IsYAPas;
    /// <summary>
    /// Starts as the field's aggregation; InternalVerifier writes it back onto the matching listing
    /// field.
    /// </summary>
    private EnumAgregation _Agregation;
    #endregion

    #region Constructeur
    /// <summary>
    /// Reads champ.Agregation at once, so champ must not be null.
    /// </summary>
    internal ReglesOperationsListingMainWindow(ReportVM report, ChampReport champ, MyBuilder.BI.MyPreference.Classe.PreferenceBuilder preferenceBuilder, bool yaPas) : base(report, preferenceBuilder)
    {
        _Champ = champ;
        _IsYAPas = yaPas;
        _Agregation = _Champ.Agregation;
    }
    #endregion

    /// <summary>
    /// Marks the rule respected without running the checks; the next verification recomputes the
    /// state.
    /// </summary>
    internal void MarkRespected()
    {
        IsRespected = true;
    }

    #region Override de RegleBase
    protected override void InternalVerifier()
    {
        // Actions, state and description are reset so that each run starts respected, with no
        // actions and an empty description.
        _ListeActions.Clear();
        IsRespected = true;
        Description = string.Empty;

        //Du moment qu'il n'est pas monté le groupe n'a aucun impact. le groupe c'est le champ.
        //On ne check pas les formats car l'utilisateur pourra facilement choisir toutes les possibilités de Totalisation
        if (_Champ.Fonction != EnumFonction.MONTANT)
            return;

        //list des identifiants des champs preexistant
        var noms = new List<string>();

        //Récupération des champs
        var listeChamps = _Report.ListeChampsListing.GetActifs().OrderBy(_ => _.NumeroOrdre).Select(_ => _.ObjetBinded).ToList();

        //récupération du champ si il existe dans la liste
        var champ = listeChamps.FirstOrDefault(c => Equals(c.Identifiant, _Champ.Identifiant));
        // A qualified matching field ends the check as respected, with no actions.
        if (champ is not null and {Qualification: EnumQualification.QUALIFIE})
            return;

        if (champ is not null)
        {
            // With the flag set, the field loses its sort and is dropped from the valid names.
            if (_IsYAPas)
            {
                champ.Tri = new TriAucun();
                listeChamps.Remove(champ);
            }
            else
            {
                // Verifying writes the pending aggregation onto the listing field itself. If that
                // aggregation aggregates, the field stops counting as a reference.
                champ.Agregation = _Agregation;

                if (_Agregation.IsAgreged())
                    listeChamps.Remove(champ);
            }
            // Also removes the last remaining non-aggregated field, matched by identifier. For
            // example, with A, B and C all non-aggregated and B removed above, C is removed too.
            _ChampARemplacer = listeChamps.LastOrDefault(c => c.Agregation == EnumAgregation.AUCUN);
            if (_ChampARemplacer is not null)
            {
                var vraimentLast = listeChamps.FirstOrDefault(v => VerifierAvecChampARemplacer(v));
                if (_ChampARemplacer is not null && vraimentLast is not null)
                    listeChamps.Remove(vraimentLast);
            }
        }
        // If _Champ is not among the active fields, every active field stays a valid name.
        noms.AddRange(listeChamps.Select(c => c.Identifiant));

        //verification de l'unicité
        foreach (var c in _Report.ListeChampsListing.GetActifs().Where(c => c.ObjetBinded.ChampSource != null))
        {
            var miseAJourCumul = false;
            var miseAJourDivergence = false;
            var miseAJourPourcentage = false;
            var miseAJourRang = false;

            // Each check flags only when a reference line is set and its identifier is missing
            // from noms; a null reference is ignored.
            if (c.ObjetBinded.IsCumul && c.ObjetBinded.Cumul.ReferenceLigne is not null && !noms.Contains(c.ObjetBinded.Cumul.ReferenceLigne.Identifiant))
            {
                IsRespected = false;
                miseAJourCumul = true;
                MiseAJourDescription(Traduction.rs_DuCumul, c.Nom, c.ObjetBinded.Cumul.ReferenceLigne.Nom);
            }
            if (c.ObjetBinded.IsDifference || c.ObjetBinded.IsVariation)
            {
                if (c.ObjetBinded.VariationDifference.ReferenceLigne is not null && !noms.Contains(c.ObjetBinded.VariationDifference.ReferenceLigne.Identifiant))
                {
                    IsRespected = false;
                    miseAJourDivergence = true;
                    MiseAJourDescription(c.ObjetBinded.IsDifference ? Traduction.rs_DeLaDifference: Traduction.rs_DeLaVariation, c.Nom, c.ObjetBinded.VariationDifference.ReferenceLigne.Nom);
                }
            }
            if (c.ObjetBinded.IsPourcentage && c.ObjetBinded.Pourcentage.ReferenceLigne is not null && !noms.Contains(c.ObjetBinded.Pourcentage.ReferenceLigne.Identifiant))
            {
                IsRespected = false;
                miseAJourPourcentage = true;
                MiseAJourDescription(Traduction.rs_DuPourcentage, c.Nom, c.ObjetBinded.Pourcentage.ReferenceLigne.Nom);
            }
            if (c.ObjetBinded.IsRang && c.ObjetBinded.Rang.ReferenceLigne is not null && !noms.Contains(c.ObjetBinded.Rang.ReferenceLigne.Identifiant))
            {
                IsRespected = false;
                miseAJourRang = true;
                MiseAJourDescription(Traduction.rs_DuRang, c.Nom, c.ObjetBinded.Rang.ReferenceLigne.Nom);
            }

            // One reset action per field covers all of its broken references together.
            if (miseAJourCumul || miseAJourDivergence|| miseAJourPourcentage || miseAJourRang)
            {
                _ListeActions.Add(new ChampSousTotalResetUndo(c, miseAJourCumul, miseAJourDivergence, miseAJourPourcentage, miseAJourRang));
            }

        }
    }
    #endregion

    /// <summary>
    /// Takes effect only at the next InternalVerifier run.
    /// </summary>
    internal void SetAgregation(EnumAgregation value)
    {
        _Agregation = value;
    }

    #region Méthode privée
    private bool VerifierUnMemeChamp(ChampReport c)
    {
        return Equals(c.Identifiant, _Champ.Identifiant);
    }

    /// <summary>
    /// Needs _ChampARemplacer to be set, as it is when InternalVerifier calls this.
    /// </summary>
    private bool VerifierAvecChampARemplacer(ChampReport c)
    {
        return c.Identifiant == _ChampARemplacer.Identifiant;
    }
    #endregion
}
