/*
 * Builds the view-model behind a report field's calculation options: rank, percentage, cumulative
 * and variation/difference. It reads its starting state from the bound ChampReport and exposes
 * settable properties for data binding. The constructor first builds lists of candidate reference
 * fields from the report, using either the listing collections or the row/column/indicator
 * collections depending on IsListing. It then maps each stored reference onto an entry of those
 * lists, falling back to a leading "default" entry. Every setter writes its backing field and
 * raises a change notification using names computed once in the static constructor; most also run
 * RegleHelper.Verifier over Regles, and in ITcd report types several setters clear competing
 * options. Undo/redo for edits is produced by ChampReportCalculUndo.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.VueModele.MyEnum;
using MyBuilder.RUI.VueModele.Regles;
using MyCore.FW.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Regle;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using static MyTranslation.FW.Traduction;

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// Holds the editable calculation settings of one report field. Selections are NommableValeurVM
    /// wrappers taken from the Champs* collections, so a selected value is always one of the
    /// entries those collections expose, or null when a stored reference could not be matched.
    /// </summary>
    public sealed class ProprieteCalculDC : ProprieteVueModeleDCBase
    {
        /// <summary>
        /// Report view-model that owns the field; it supplies the undo/redo manager, the report
        /// type used by IsITcd and the label choice, and the field collections read in the
        /// constructor.
        /// </summary>
        private readonly ReportVM mReportVM;
        /// <summary>
        /// Field whose calculation settings are edited; every read of the stored state goes through
        /// GetChampReportVm(), which returns this value.
        /// </summary>
        private readonly ChampReportVM mObjetBinded;

        /// <summary>
        /// The order of the body matters: candidate collections must exist before any selection is
        /// looked up in them, and the rules are created and verified only after every backing field
        /// holds its initial value.
        /// </summary>
        internal ProprieteCalculDC(ChampReportVM objetBinded, ReportVM reportVM)
            : base(false, reportVM.UndoRedoManager, true)
        {
            mObjetBinded = objetBinded;
            mReportVM = reportVM;

            // Only one family of collections is built. In listing mode the row/column/indicator
            // collections stay null, and otherwise the listing ones stay null, so code reading
            // them must respect the same IsListing branch.
            if (IsListing)
            {
                // Aggregated listing fields are candidates for the percentage indicator reference;
                // the non-aggregated ones on the next line are candidates for row references.
                var lChampListingAgreged = mReportVM.ObjetBinded.ChampListings.GetActifs<ChampReport>().Where(r => r.Agregation.IsAgreged()).ToList();
                var lChampListing = mReportVM.ObjetBinded.ChampListings.GetActifs<ChampReport>().Where(r => !r.Agregation.IsAgreged()).ToList();
                // Take(Count - 1) leaves out the last non-aggregated field; with 3 fields A, B, C
                // this yields A, B, and with an empty list Take(-1) yields nothing. After the
                // default entry is inserted the list reads [default, A, B].
                ChampsNonAgregedTriedNom = new ObservableCollection<NommableValeurVM<ChampReport>>(lChampListing.Take(lChampListing.Count - 1).Select(champ => new NommableValeurVM<ChampReport>(champ, c => c.Nom)));
                // Index 0 is now the null-valued default entry, which is what the [0] fallbacks
                // below select when no reference is stored.
                AddDefautValue_Invariant(ChampsNonAgregedTriedNom);
                // Unlike the row lists, every aggregated field is kept and no default entry is
                // added, so this list never holds a null Valeur.
                ChampsAgregedTried = InitialiserChamps(lChampListingAgreged, lChampListingAgreged.Count);
                // Same contents as ChampsNonAgregedTriedNom (all non-aggregated fields but the
                // last), built through the indexed overload. Count - 1 is -1 for an empty list,
                // and the loop then simply adds nothing.
                ChampsNonAgregedTried = InitialiserChamps(lChampListing, lChampListing.Count - 1);
                AddDefautValue_Invariant(ChampsNonAgregedTried);
            }
            else
            {
                // Non-listing mode, which always includes ITcd types because IsListing is false
                // for them.
                var lChampColonne = mReportVM.ObjetBinded.ChampColonnes.GetListActifs<ChampReport>();
                var lChampLigne = mReportVM.ObjetBinded.ChampLignes.GetListActifs<ChampReport>();
                var lChampColonneIndicateur = mReportVM.ObjetBinded.ChampIndicateurs.GetListActifs<ChampReport>();
                // Cumulative and variation/difference references skip the last column and last
                // row. With 4 columns this keeps columns 0 to 2, then the default entry is put in
                // front, giving 4 entries.
                ChampsColonneCumulDiffVar = InitialiserChamps(lChampColonne, lChampColonne.Count - 1);
                AddDefautValue_Invariant(ChampsColonneCumulDiffVar);
                ChampsLigneCumulDiffVar = InitialiserChamps(lChampLigne, lChampLigne.Count - 1);
                AddDefautValue_Invariant(ChampsLigneCumulDiffVar);
                // The single-argument overload also drops the last field, but wraps entries as
                // NommableValeurTraduisibleVM.
                ChampsColonnePourcentage = InitialiserChamps(lChampColonne);
                AddDefautValue_Invariant(ChampsColonnePourcentage);
                ChampsLignePourcentage = InitialiserChamps(lChampLigne);
                AddDefautValue_Invariant(ChampsLignePourcentage);
                // Indicators are all kept and get no default entry, which is why the indicator
                // lookups below do not rely on index 0.
                ChampsIndicateurPourcentage = InitialiserChamps(lChampColonneIndicateur, lChampColonneIndicateur.Count);
            }
            // Rank state is copied from the bound field into backing fields directly, so no setter
            // logic or rule check runs during construction.
            mIsRang = GetChampReportVm().ObjetBinded.IsRang;
            // Row direction is on when the stored rank references a row or references no column at
            // all. With both flags false this gives row = true and column = false, so one
            // direction is always preselected.
            mIsRangLigne = (GetChampReportVm().ObjetBinded.Rang.IsReferenceLigne || !GetChampReportVm().ObjetBinded.Rang.IsReferenceColonne);
            mIsRangColonne = GetChampReportVm().ObjetBinded.Rang.IsReferenceColonne;
            mIsRangParLeBas = GetChampReportVm().ObjetBinded.IsRangParLeBas;

            if (IsListing)
            {
                // A stored row reference is matched by Identifiant; the default entry is skipped
                // first because its Valeur is null and IsReferencedFor would dereference it.
                if (GetChampReportVm().ObjetBinded.Rang.ReferenceLigne != null)
                {
                    // FirstOrDefault returns null when the referenced field is not in the list,
                    // for example when it is the last non-aggregated field left out above.
                    mRangLigneListing = ChampsNonAgregedTriedNom.Where(r => r.Valeur != null).FirstOrDefault(IsReferencedFor);
                }
                else
                {
                    // No stored reference selects the default entry inserted at index 0.
                    mRangLigneListing = ChampsNonAgregedTriedNom[0];
                }
            }
            else
            {
                if (GetChampReportVm().ObjetBinded.Rang.ReferenceLigne != null)
                {
                    mRangLigne = ChampsLigneCumulDiffVar.Where(r => r.Valeur != null).FirstOrDefault(IsReferencedFor);
                }
                else
                {
                    mRangLigne = ChampsLigneCumulDiffVar[0];
                }

                if (GetChampReportVm().ObjetBinded.Rang.ReferenceColonne != null)
                {
                    // Column references use IsReferencedForColonne, which compares against
                    // Rang.ReferenceColonne instead of ReferenceLigne.
                    mRangColonne = ChampsColonneCumulDiffVar.Where(r => r.Valeur != null).FirstOrDefault(IsReferencedForColonne);
                }
                else
                {
                    mRangColonne = ChampsColonneCumulDiffVar[0];
                }
            }
            // Percentage state follows the same pattern as rank: flags first, then the referenced
            // fields mapped onto the candidate lists.
            mIsPourcentage = GetChampReportVm().ObjetBinded.IsPourcentage;
            // Same fallback as for rank: row is chosen unless only the column flag is set.
            mIsPourcentageLigne = (GetChampReportVm().ObjetBinded.Pourcentage.IsReferenceLigne || !GetChampReportVm().ObjetBinded.Pourcentage.IsReferenceColonne);
            mIsPourcentageColonne = GetChampReportVm().ObjetBinded.Pourcentage.IsReferenceColonne;
            if (IsListing)
            {
                // In listing mode the percentage indicator is picked among aggregated fields.
                if (GetChampReportVm().ObjetBinded.Pourcentage.ReferenceIndicateur != null)
                {
                    // Entries are matched by comparing the stored reference's Identifiant with
                    // each wrapped field's Identifiant.
                    mPourcentageIndicateur = ChampsAgregedTried.Where(r => r.Valeur is ChampReport).GetByNomOrDefault(GetChampReportVm().ObjetBinded.Pourcentage.ReferenceIndicateur.Identifiant, r => r.Valeur!.Identifiant);
                }
                else
                {
                    // Without a stored indicator the lookup uses the edited field's own
                    // Identifiant, so the field itself is preselected when it is among the
                    // aggregated candidates.
                    mPourcentageIndicateur = ChampsAgregedTried.Where(r => r.Valeur is ChampReport).GetByNomOrDefault(GetChampReportVm().Identifiant, r => r.Valeur!.Identifiant);
                }

                // Listing mode has no column percentage; only the row reference is resolved here.
                if (GetChampReportVm().ObjetBinded.Pourcentage.ReferenceLigne != null)
                {
                    mPourcentageLigne = ChampsNonAgregedTried.Where(r => r.Valeur != null).GetByNomOrDefault(GetChampReportVm().ObjetBinded.Pourcentage.ReferenceLigne.Identifiant, r => r.Valeur!.Identifiant);
                }
                else
                {
                    mPourcentageLigne = ChampsNonAgregedTried[0];
                }
            }
            else
            {
                if (GetChampReportVm().ObjetBinded.Pourcentage.ReferenceIndicateur != null)
                {
                    // ChampsIndicateurPourcentage has no default entry, so the null filter here
                    // only guards the Identifiant selector.
                    mPourcentageIndicateur = ChampsIndicateurPourcentage.Where(r => r.Valeur != null).GetByNomOrDefault(GetChampReportVm().ObjetBinded.Pourcentage.ReferenceIndicateur.Identifiant, r => r.Valeur!.Identifiant);
                }
                else
                {
                    // Without a stored indicator the edited field's own Identifiant is looked up;
                    // no null filter is needed because this list has no default entry.
                    mPourcentageIndicateur = ChampsIndicateurPourcentage.GetByNomOrDefault(GetChampReportVm().Identifiant, r => r.Valeur!.Identifiant);
                }

                if (GetChampReportVm().ObjetBinded.Pourcentage.ReferenceColonne != null)
                {
                    mPourcentageColonne = ChampsColonnePourcentage.Where(r => r.Valeur != null).GetByNomOrDefault(GetChampReportVm().ObjetBinded.Pourcentage.ReferenceColonne.Identifiant, r => r.Valeur!.Identifiant);
                }
                else
                {
                    mPourcentageColonne = ChampsColonnePourcentage[0];
                }

                if (GetChampReportVm().ObjetBinded.Pourcentage.ReferenceLigne != null)
                {
                    mPourcentageLigne = ChampsLignePourcentage.Where(r => r.Valeur != null).GetByNomOrDefault(GetChampReportVm().ObjetBinded.Pourcentage.ReferenceLigne.Identifiant, r => r.Valeur!.Identifiant);
                }
                else
                {
                    mPourcentageLigne = ChampsLignePourcentage[0];
                }
            }
            // Cumulative state: flags, direction, then the selected reference fields.
            mIsCumul = GetChampReportVm().ObjetBinded.IsCumul;
            mIsCumulInverted = GetChampReportVm().ObjetBinded.Cumul.IsCumulInverted;
            // Same row-unless-only-column fallback as for rank and percentage.
            mIsCumulLigne = (GetChampReportVm().ObjetBinded.Cumul.IsReferenceLigne || !GetChampReportVm().ObjetBinded.Cumul.IsReferenceColonne);
            mIsCumulColonne = GetChampReportVm().ObjetBinded.Cumul.IsReferenceColonne;

            // Listing mode resolves only the row cumulative reference; mSelectedColonneCumul then
            // keeps its default null.
            if (IsListing)
            {
                if (GetChampReportVm().ObjetBinded.Cumul.ReferenceLigne != null)
                {
                    mSelectedLigneCumul = ChampsNonAgregedTried.Where(r => r.Valeur != null).GetByNomOrDefault(GetChampReportVm().ObjetBinded.Cumul.ReferenceLigne.Identifiant, r => r.Valeur!.Identifiant);
                }
                else
                {
                    mSelectedLigneCumul = ChampsNonAgregedTried[0];
                }
            }
            else
            {
                if (GetChampReportVm().ObjetBinded.Cumul.ReferenceColonne != null)
                {
                    mSelectedColonneCumul = ChampsColonneCumulDiffVar.Where(r => r.Valeur != null).GetByNomOrDefault(GetChampReportVm().ObjetBinded.Cumul.ReferenceColonne.Identifiant, r => r.Valeur!.Identifiant);
                }
                else
                {
                    mSelectedColonneCumul = ChampsColonneCumulDiffVar[0];
                }

                if (GetChampReportVm().ObjetBinded.Cumul.ReferenceLigne != null)
                {
                    mSelectedLigneCumul = ChampsLigneCumulDiffVar.Where(r => r.Valeur != null).GetByNomOrDefault(GetChampReportVm().ObjetBinded.Cumul.ReferenceLigne.Identifiant, r => r.Valeur!.Identifiant);
                }
                else
                {
                    mSelectedLigneCumul = ChampsLigneCumulDiffVar[0];
                }
            }

            // The combined flag is on when either difference or variation is stored; the two
            // sub-flags are kept separately so the setter of the combined flag can default them.
            mIsVariationDifference = GetChampReportVm().ObjetBinded.IsDifference || GetChampReportVm().ObjetBinded.IsVariation;
            mIsDifference = GetChampReportVm().ObjetBinded.IsDifference;
            mIsVariation = GetChampReportVm().ObjetBinded.IsVariation;
            // Same row-unless-only-column fallback as for the other calculations.
            mIsVariationDifferenceLigne = (GetChampReportVm().ObjetBinded.VariationDifference.IsReferenceLigne || !GetChampReportVm().ObjetBinded.VariationDifference.IsReferenceColonne);
            mIsVariationDifferenceColonne = GetChampReportVm().ObjetBinded.VariationDifference.IsReferenceColonne;
            // Precedent and Suivant are always opposites, both derived from the single stored
            // IsPrecedent flag.
            mIsDiffVarPrecedent = GetChampReportVm().ObjetBinded.VariationDifference.IsPrecedent;
            mIsDiffVarSuivant = !GetChampReportVm().ObjetBinded.VariationDifference.IsPrecedent;
            if (IsListing)
            {
                if (GetChampReportVm().ObjetBinded.VariationDifference.ReferenceLigne != null)
                {
                    mDiffVarLigne = ChampsNonAgregedTried.Where(r => r.Valeur != null).GetByNomOrDefault(GetChampReportVm().ObjetBinded.VariationDifference.ReferenceLigne.Identifiant, r => r.Valeur!.Identifiant);
                }
                else
                {
                    mDiffVarLigne = ChampsNonAgregedTried[0];
                }
            }
            else
            {
                if (GetChampReportVm().ObjetBinded.VariationDifference.ReferenceColonne != null)
                {
                    mDiffVarColonne = ChampsColonneCumulDiffVar.Where(r => r.Valeur != null).GetByNomOrDefault(GetChampReportVm().ObjetBinded.VariationDifference.ReferenceColonne.Identifiant, r => r.Valeur!.Identifiant);
                }
                else
                {
                    mDiffVarColonne = ChampsColonneCumulDiffVar[0];
                }

                if (GetChampReportVm().ObjetBinded.VariationDifference.ReferenceLigne != null)
                {
                    mDiffVarLigne = ChampsLigneCumulDiffVar.Where(r => r.Valeur != null).GetByNomOrDefault(GetChampReportVm().ObjetBinded.VariationDifference.ReferenceLigne.Identifiant, r => r.Valeur!.Identifiant);
                }
                else
                {
                    mDiffVarLigne = ChampsLigneCumulDiffVar[0];
                }
            }

            // Regle
            mRegleRangTcd = new RegleRangTcd(this, mReportVM.ObjetBinded);
            // Rules are created only now, after all backing fields are set. Each receives this
            // instance, and the Tcd variants also receive the bound report.
            Regles.Add(RegleRangTcd);

            mRegleRang = new RegleRang(this);
            this.Regles.Add(RegleRang);

            mRegleRangUnique = new RegleRangUnique(this);
            Regles.Add(RegleRangUnique);

            mReglePourcentageTcd = new ReglePourcentageTcd(this, mReportVM.ObjetBinded);
            Regles.Add(ReglePourcentageTcd);

            mReglePourcentage = new ReglePourcentage(this);
            Regles.Add(ReglePourcentage);

            mRegleCumulTcd = new RegleCumulTcd(this, mReportVM.ObjetBinded);
            Regles.Add(RegleCumulTcd);

            mRegleCumul = new RegleCumul(this);
            Regles.Add(RegleCumul);

            mRegleVarDiffTcd = new RegleVarDiffTcd(this, mReportVM.ObjetBinded);
            // The field is named mRegleVarDiffTcd but is added through the
            // RegleVariationDifferenceTcd property, which returns it.
            Regles.Add(RegleVariationDifferenceTcd);

            mRegleVariationDifference = new RegleVariationDifference(this);
            Regles.Add(RegleVariationDifference);

            // One check over all rules once the initial state is complete; the setters repeat this
            // after later changes.
            RegleHelper.Verifier(Regles);

            // The example text is passed as a delegate, so the resource string is read when the
            // delegate runs rather than here.
            mInformationPourcentageRealiseRapportObjectif = new RegleInformation(() => rs_ExempleAffichagePourcentageRealiseRapportObjectif);
        }

        /// <summary>
        /// Single access point to the edited field, used throughout instead of reading mObjetBinded
        /// directly.
        /// </summary>
        internal ChampReportVM GetChampReportVm() { return mObjetBinded; }

        /// <summary>
        /// Both flags are false for ITcd report types, whatever the field's Fonction, so ITcd
        /// always takes the non-listing branch of the constructor.
        /// </summary>
        public bool IsListing { get { return (GetChampReportVm().Fonction == EnumFonction.Listing) && (!IsITcd); } }
        public bool IsIndicateur { get { return (GetChampReportVm().Fonction == EnumFonction.Indicateur) && (!IsITcd); } }

        /// <summary>
        /// Read live from the report view-model each time, so the mutual-exclusion rules in the
        /// setters follow the report type currently selected.
        /// </summary>
        public bool IsITcd { get { return this.mReportVM.SelectedTypeReportVM.IsIn(EnumTypeReportVM.ListingTcd, EnumTypeReportVM.TableauCroiseTcd); } }
        /// <summary>
        /// Table, listing and listing-TCD reports use row wording; any other report type uses the
        /// abscissa wording. The three properties below follow the same test.
        /// </summary>
        public string LibelleAbscisseLigneDans
        {
            get
            {
                if (mReportVM.IsTableauCroised || mReportVM.IsListing || mReportVM.IsListingTCD) return rs_DesLignesDans;
                return rs_DesAbcissesDans;
            }
        }
        public string LibelleSerieColonneDans
        {
            get
            {
                if (mReportVM.IsTableauCroised || mReportVM.IsListing || mReportVM.IsListingTCD) return rs_DesColonnesDans;
                return rs_DesSerieDans;
            }
        }
        public string LibelleAbscisseLigneParRapport
        {
            get
            {
                if (mReportVM.IsTableauCroised || mReportVM.IsListing || mReportVM.IsListingTCD) return rs_DesLignesParRapportA;
                return rs_DesAbcissesParRapportA;
            }
        }
        public string LibelleSerieColonneParRapport
        {
            get
            {
                if (mReportVM.IsTableauCroised || mReportVM.IsListing || mReportVM.IsListingTCD) return rs_DesColonnesParRapportA;
                return rs_DesSeriesParRapportA;
            }
        }

        /// <summary>
        /// Row candidates for cumulative, variation/difference and rank in non-listing mode: all
        /// rows but the last, after a default entry at index 0.
        /// </summary>
        public ObservableCollection<NommableValeurVM<ChampReport>> ChampsLigneCumulDiffVar { get; }
        public ObservableCollection<NommableValeurVM<ChampReport>> ChampsColonneCumulDiffVar { get; }
        /// <summary>
        /// Listing row candidates used only for the listing rank reference (RangLigneListing).
        /// </summary>
        public ObservableCollection<NommableValeurVM<ChampReport>> ChampsNonAgregedTriedNom { get; }
        /// <summary>
        /// Aggregated listing fields without a default entry; source for the listing percentage
        /// indicator.
        /// </summary>
        public IEnumerable<NommableValeurVM<ChampReport>> ChampsAgregedTried { get; }
        /// <summary>
        /// Listing row candidates for percentage, cumulative and variation/difference references.
        /// </summary>
        public ObservableCollection<NommableValeurVM<ChampReport>> ChampsNonAgregedTried { get; }

        public RegleRang RegleRang { get { return mRegleRang; } }
        public RegleRangUnique RegleRangUnique { get { return mRegleRangUnique; } }
        public RegleRangTcd RegleRangTcd { get { return mRegleRangTcd; } }
        #region Rang

        private readonly RegleRang mRegleRang;
        private readonly RegleRangUnique mRegleRangUnique;
        private readonly RegleRangTcd mRegleRangTcd;

        private bool mIsRang;
        /// <summary>
        /// Property names used for change notifications are computed once per type in the static
        /// constructor and shared by every instance.
        /// </summary>
        private static readonly string NomPropriete_IsRang;

        /// <summary>
        /// Each name comes from a lambda over the property, so renaming a property keeps its
        /// notification name in step.
        /// </summary>
        static ProprieteCalculDC()
        {
            NomPropriete_IsRang = ReflexionHelper<ProprieteCalculDC>.GetNomMembreAvecAjout(i => i.IsRang);
            NomPropriete_IsRangLigne = ReflexionHelper<ProprieteCalculDC>.GetNomMembreAvecAjout(i => i.IsRangLigne);
            NomPropriete_IsRangColonne = ReflexionHelper<ProprieteCalculDC>.GetNomMembreAvecAjout(i => i.IsRangColonne);
            NomPropriete_RangLigne = ReflexionHelper<ProprieteCalculDC>.GetNomMembreAvecAjout(i => i.RangLigne);
            NomPropriete_RangColonne = ReflexionHelper<ProprieteCalculDC>.GetNomMembreAvecAjout(i => i.RangColonne);
            NomPropriete_RangLigneListing = ReflexionHelper<ProprieteCalculDC>.GetNomMembreAvecAjout(i => i.RangLigneListing);
            NomPropriete_IsRangParLeBas = ReflexionHelper<ProprieteCalculDC>.GetNomMembreAvecAjout(i => i.IsRangParLeBas);
            NomPropriete_IsPourcentage = ReflexionHelper<ProprieteCalculDC>.GetNomMembreAvecAjout(i => i.IsPourcentage);
            NomPropriete_IsPourcentageLigne = ReflexionHelper<ProprieteCalculDC>.GetNomMembreAvecAjout(i => i.IsPourcentageLigne);
            NomPropriete_IsPourcentageColonne = ReflexionHelper<ProprieteCalculDC>.GetNomMembreAvecAjout(i => i.IsPourcentageColonne);
            NomPropriete_PourcentageColonne = ReflexionHelper<ProprieteCalculDC>.GetNomMembreAvecAjout(i => i.PourcentageColonne);
            NomPropriete_PourcentageLigne = ReflexionHelper<ProprieteCalculDC>.GetNomMembreAvecAjout(i => i.PourcentageLigne);
            NomPropriete_PourcentageIndicateur = ReflexionHelper<ProprieteCalculDC>.GetNomMembreAvecAjout(i => i.PourcentageIndicateur);
            NomPropriete_IsCumul = ReflexionHelper<ProprieteCalculDC>.GetNomMembreAvecAjout(i => i.IsCumul);
            NomPropriete_IsCumulInverted = ReflexionHelper<ProprieteCalculDC>.GetNomMembreAvecAjout(i => i.IsCumulInverted);
            NomPropriete_IsCumulLigne = ReflexionHelper<ProprieteCalculDC>.GetNomMembreAvecAjout(i => i.IsCumulLigne);
            NomPropriete_IsCumulColonne = ReflexionHelper<ProprieteCalculDC>.GetNomMembreAvecAjout(i => i.IsCumulColonne);
            NomPropriete_SelectedColonneCumul = ReflexionHelper<ProprieteCalculDC>.GetNomMembreAvecAjout(i => i.SelectedColonneCumul);
            NomPropriete_SelectedLigneCumul = ReflexionHelper<ProprieteCalculDC>.GetNomMembreAvecAjout(i => i.SelectedLigneCumul);
            NomPropriete_IsVariationDifference = ReflexionHelper<ProprieteCalculDC>.GetNomMembreAvecAjout(i => i.IsVariationDifference);
            NomPropriete_IsDifference = ReflexionHelper<ProprieteCalculDC>.GetNomMembreAvecAjout(i => i.IsDifference);
            NomPropriete_IsVariation = ReflexionHelper<ProprieteCalculDC>.GetNomMembreAvecAjout(i => i.IsVariation);
            NomPropriete_IsVariationDifferenceLigne = ReflexionHelper<ProprieteCalculDC>.GetNomMembreAvecAjout(i => i.IsVariationDifferenceLigne);
            NomPropriete_IsVariationDifferenceColonne = ReflexionHelper<ProprieteCalculDC>.GetNomMembreAvecAjout(i => i.IsVariationDifferenceColonne);
            NomPropriete_DiffVarColonne = ReflexionHelper<ProprieteCalculDC>.GetNomMembreAvecAjout(i => i.DiffVarColonne);
            NomPropriete_DiffVarLigne = ReflexionHelper<ProprieteCalculDC>.GetNomMembreAvecAjout(i => i.DiffVarLigne);
            NomPropriete_IsDiffVarPrecedent = ReflexionHelper<ProprieteCalculDC>.GetNomMembreAvecAjout(i => i.IsDiffVarPrecedent);
            NomPropriete_IsDiffVarSuivant = ReflexionHelper<ProprieteCalculDC>.GetNomMembreAvecAjout(i => i.IsDiffVarSuivant);
        }
        /// <summary>
        /// Turning rank on or off does not clear other calculations; only percentage, cumulative
        /// and variation/difference do that in ITcd types.
        /// </summary>
        public bool IsRang
        {
            get { return mIsRang; }
            set
            {
                mIsRang = value;
                RegleHelper.Verifier(Regles);
                OnPropertyChanged(NomPropriete_IsRang);
            }
        }
        // Rang
        private bool mIsRangLigne;
        private static readonly string NomPropriete_IsRangLigne;

        public bool IsRangLigne
        {
            get { return mIsRangLigne; }
            set
            {
                mIsRangLigne = value;
                // In ITcd types rank has a single direction: selecting the row clears the column.
                // Clearing with false does not recurse back, because the other setter acts only on
                // true. Outside ITcd both can be on at once.
                if (value && IsITcd)
                {
                    IsRangColonne = false;
                }
                RegleHelper.Verifier(Regles);
                OnPropertyChanged(NomPropriete_IsRangLigne);
            }
        }

        private bool mIsRangColonne;
        private static readonly string NomPropriete_IsRangColonne;

        public bool IsRangColonne
        {
            get { return mIsRangColonne; }
            set
            {
                mIsRangColonne = value;
                if (value && IsITcd)
                {
                    IsRangLigne = false;
                }
                RegleHelper.Verifier(Regles);
                OnPropertyChanged(NomPropriete_IsRangColonne);
            }
        }

        #region RangLigne
        private NommableValeurVM<ChampReport> mRangLigne;

        /// <summary>
        /// Plain notify-only setters: changing a reference field here does not run the rule check.
        /// </summary>
        public NommableValeurVM<ChampReport> RangLigne
        {
            get
            {
                return this.mRangLigne;
            }
            set
            {
                this.mRangLigne = value;
                OnPropertyChanged(NomPropriete_RangLigne);
            }
        }

        private static readonly string NomPropriete_RangLigne;
        #endregion RangLigne

        #region RangColonne
        private NommableValeurVM<ChampReport> mRangColonne;

        public NommableValeurVM<ChampReport> RangColonne
        {
            get
            {
                return this.mRangColonne;
            }
            set
            {
                this.mRangColonne = value;
                OnPropertyChanged(NomPropriete_RangColonne);
            }
        }

        private static readonly string NomPropriete_RangColonne;
        #endregion RangColonne

        #region RangLigneListing
        // RangLigneListing
        private NommableValeurVM<ChampReport> mRangLigneListing;
        /// <summary>
        /// Rank reference used in listing mode; its candidates come from ChampsNonAgregedTriedNom.
        /// </summary>
        public NommableValeurVM<ChampReport> RangLigneListing
        {
            get
            {
                return this.mRangLigneListing;
            }
            set
            {
                this.mRangLigneListing = value;
                OnPropertyChanged(NomPropriete_RangLigneListing);
            }
        }

        private static readonly string NomPropriete_RangLigneListing;
        #endregion RangLigneListing


        // RangParLeBas
        private bool mIsRangParLeBas;
        private static readonly string NomPropriete_IsRangParLeBas;

        /// <summary>
        /// Sort direction for the rank; it is not tied to any rule check in this setter.
        /// </summary>
        public bool IsRangParLeBas
        {
            get { return mIsRangParLeBas; }
            set
            {
                mIsRangParLeBas = value;
                OnPropertyChanged(NomPropriete_IsRangParLeBas);
            }
        }
        #endregion Rang

        #region Pourcentage

        /// <summary>
        /// Column candidates for percentage: all columns but the last, then a default entry at
        /// index 0.
        /// </summary>
        public ObservableCollection<NommableValeurVM<ChampReport>> ChampsColonnePourcentage { get; }
        public ObservableCollection<NommableValeurVM<ChampReport>> ChampsLignePourcentage { get; }
        /// <summary>
        /// Indicator candidates for percentage in non-listing mode; every indicator is kept and
        /// there is no default entry.
        /// </summary>
        public ObservableCollection<NommableValeurVM<ChampReport>> ChampsIndicateurPourcentage { get; }
        private static readonly string NomPropriete_IsPourcentage;
        private static readonly string NomPropriete_IsPourcentageLigne;
        private static readonly string NomPropriete_IsPourcentageColonne;
        private static readonly string NomPropriete_PourcentageColonne;
        private static readonly string NomPropriete_PourcentageLigne;
        private static readonly string NomPropriete_PourcentageIndicateur;
        public ReglePourcentage ReglePourcentage { get { return mReglePourcentage; } }
        public ReglePourcentageTcd ReglePourcentageTcd { get { return mReglePourcentageTcd; } }

        private readonly ReglePourcentage mReglePourcentage;
        private readonly ReglePourcentageTcd mReglePourcentageTcd;

        private bool mIsPourcentage;
        public RegleInformation InformationPourcentageRealiseRapportObjectif { get { return mInformationPourcentageRealiseRapportObjectif; } }
        private readonly RegleInformation mInformationPourcentageRealiseRapportObjectif;
        /// <summary>
        /// Percentage is exclusive with the other calculations in ITcd types. Setting it to true
        /// clears rank, cumulative and variation/difference, and those setters, receiving false,
        /// clear nothing further.
        /// </summary>
        public bool IsPourcentage
        {
            get { return mIsPourcentage; }
            set
            {
                mIsPourcentage = value;
                // The check uses the field just written, so assigning false never clears the other
                // calculations.
                if (mIsPourcentage && IsITcd)
                {
                    IsRang = false;
                    IsCumul = false;
                    IsVariationDifference = false;
                }
                RegleHelper.Verifier(Regles);
                OnPropertyChanged(NomPropriete_IsPourcentage);
            }
        }

        // Ligne
        private bool mIsPourcentageLigne;

        /// <summary>
        /// Same single-direction rule as for rank: in ITcd types row and column percentage cannot
        /// both be on.
        /// </summary>
        public bool IsPourcentageLigne
        {
            get { return mIsPourcentageLigne; }
            set
            {
                mIsPourcentageLigne = value;
                if (value && IsITcd)
                {
                    IsPourcentageColonne = false;
                }
                RegleHelper.Verifier(Regles);
                OnPropertyChanged(NomPropriete_IsPourcentageLigne);
            }
        }

        private bool mIsPourcentageColonne;

        public bool IsPourcentageColonne
        {
            get { return mIsPourcentageColonne; }
            set
            {
                mIsPourcentageColonne = value;
                if (value && IsITcd)
                {
                    IsPourcentageLigne = false;
                }
                RegleHelper.Verifier(Regles);
                OnPropertyChanged(NomPropriete_IsPourcentageColonne);
            }
        }
        #region RefColonne
        private NommableValeurVM<ChampReport> mPourcentageColonne;
        /// <summary>
        /// Reference column for the percentage, picked from ChampsColonnePourcentage; null when a
        /// stored reference was not found.
        /// </summary>
        public NommableValeurVM<ChampReport> PourcentageColonne
        {
            get { return mPourcentageColonne; }
            set
            {
                mPourcentageColonne = value;
                OnPropertyChanged(NomPropriete_PourcentageColonne);
            }
        }
        #endregion /RefColonne

        private NommableValeurVM<ChampReport> mPourcentageLigne;

        public NommableValeurVM<ChampReport> PourcentageLigne
        {
            get { return mPourcentageLigne; }
            set
            {
                mPourcentageLigne = value;
                OnPropertyChanged(NomPropriete_PourcentageLigne);
            }
        }

        private NommableValeurVM<ChampReport> mPourcentageIndicateur;

        /// <summary>
        /// Indicator the percentage is computed against; in non-listing mode it may be the edited
        /// field itself (see the constructor).
        /// </summary>
        public NommableValeurVM<ChampReport> PourcentageIndicateur
        {
            get { return mPourcentageIndicateur; }
            set
            {
                mPourcentageIndicateur = value;
                OnPropertyChanged(NomPropriete_PourcentageIndicateur);
            }
        }

        #endregion /Pourcentage

        #region Cumul
        //  Cumul
        private bool mIsCumul;
        private static readonly string NomPropriete_IsCumul;

        public RegleCumul RegleCumul { get { return mRegleCumul; } }
        public RegleCumulTcd RegleCumulTcd { get { return mRegleCumulTcd; } }

        private readonly RegleCumul mRegleCumul;
        private readonly RegleCumulTcd mRegleCumulTcd;

        /// <summary>
        /// Same exclusivity as IsPourcentage. Here the change notification is raised before the
        /// rule check, the reverse of most other setters.
        /// </summary>
        public bool IsCumul
        {
            get { return mIsCumul; }
            set
            {
                mIsCumul = value;
                // Setting true in an ITcd type clears rank, percentage and variation/difference;
                // their setters do not recurse because they receive false.
                if (mIsCumul && IsITcd)
                {
                    IsRang = false;
                    IsPourcentage = false;
                    IsVariationDifference = false;
                }
                OnPropertyChanged(NomPropriete_IsCumul);
                RegleHelper.Verifier(Regles);
            }
        }

        // CumulInverted
        private bool mIsCumulInverted;
        private static readonly string NomPropriete_IsCumulInverted;

        /// <summary>
        /// Inverting the cumulative only notifies; no rule check runs for it.
        /// </summary>
        public bool IsCumulInverted
        {
            get { return mIsCumulInverted; }
            set
            {
                mIsCumulInverted = value;
                OnPropertyChanged(NomPropriete_IsCumulInverted);
            }
        }

        // Ligne/Colonne
        private bool mIsCumulLigne;
        private static readonly string NomPropriete_IsCumulLigne;

        /// <summary>
        /// In ITcd types row and column cumulative exclude each other; outside ITcd both can stay
        /// on.
        /// </summary>
        public bool IsCumulLigne
        {
            get { return mIsCumulLigne; }
            set
            {
                mIsCumulLigne = value;
                if (value && IsITcd)
                {
                    IsCumulColonne = false;
                }
                RegleHelper.Verifier(Regles);
                OnPropertyChanged(NomPropriete_IsCumulLigne);
            }
        }
        private bool mIsCumulColonne;
        private static readonly string NomPropriete_IsCumulColonne;

        public bool IsCumulColonne
        {
            get { return mIsCumulColonne; }
            set
            {
                mIsCumulColonne = value;
                if (value && IsITcd)
                {
                    IsCumulLigne = false;
                }
                RegleHelper.Verifier(Regles);
                OnPropertyChanged(NomPropriete_IsCumulColonne);
            }
        }

        // RefCumulColonne
        private NommableValeurVM<ChampReport> mSelectedColonneCumul;
        private static readonly string NomPropriete_SelectedColonneCumul;

        /// <summary>
        /// Unlike the rank and percentage references, changing a cumulative reference runs the rule
        /// check.
        /// </summary>
        public NommableValeurVM<ChampReport> SelectedColonneCumul
        {
            get { return mSelectedColonneCumul; }
            set { mSelectedColonneCumul = value;
                RegleHelper.Verifier(Regles);
                OnPropertyChanged(NomPropriete_SelectedColonneCumul);
            }
        }

        // RefCumulLigne
        private NommableValeurVM<ChampReport> mSelectedLigneCumul;
        private static readonly string NomPropriete_SelectedLigneCumul;

        public NommableValeurVM<ChampReport> SelectedLigneCumul
        {
            get { return mSelectedLigneCumul; }
            set
            {
                mSelectedLigneCumul = value;
                RegleHelper.Verifier(Regles);
                OnPropertyChanged(NomPropriete_SelectedLigneCumul);
            }
        }
        #endregion /Cumul

        #region VarDiff
        //   VarDiff
        private bool mIsVariationDifference;
        private static readonly string NomPropriete_IsVariationDifference;

        public RegleVariationDifference RegleVariationDifference { get { return mRegleVariationDifference; } }
        public RegleVarDiffTcd RegleVariationDifferenceTcd { get { return mRegleVarDiffTcd; } }

        private readonly RegleVariationDifference mRegleVariationDifference;
        private readonly RegleVarDiffTcd mRegleVarDiffTcd;

        /// <summary>
        /// Besides the ITcd exclusivity, this flag drives its two sub-flags. Turning it off clears
        /// both difference and variation; turning it on when neither is set selects difference, so
        /// at least one kind is on whenever the flag is true.
        /// </summary>
        public bool IsVariationDifference
        {
            get { return mIsVariationDifference; }
            set
            {
                mIsVariationDifference = value;
                if (mIsVariationDifference && IsITcd)
                {
                    IsRang = false;
                    IsPourcentage = false;
                    IsCumul = false;
                }
                // Both assignments go through the setters, so each raises its own notification and
                // rule check.
                if (mIsVariationDifference == false)
                {
                    IsDifference = false;
                    IsVariation = false;
                }
                else
                if (IsDifference == false && IsVariation == false)
                {
                    // Difference is the kind chosen by default; an existing variation or
                    // difference choice is left as it is.
                    IsDifference = true;
                }
                RegleHelper.Verifier(Regles);
                OnPropertyChanged(NomPropriete_IsVariationDifference);
            }
        }

        private bool mIsDifference;
        private static readonly string NomPropriete_IsDifference;
        /// <summary>
        /// Difference and variation are not mutually exclusive here; only the combined flag's
        /// setter adjusts them.
        /// </summary>
        public bool IsDifference
        {
            get { return mIsDifference; }
            set { mIsDifference = value; OnPropertyChanged(NomPropriete_IsDifference); RegleHelper.Verifier(Regles); }
        }

        private bool mIsVariation;
        private static readonly string NomPropriete_IsVariation;
        public bool IsVariation
        {
            get { return mIsVariation; }
            set { mIsVariation = value; OnPropertyChanged(NomPropriete_IsVariation); RegleHelper.Verifier(Regles); }
        }

        private bool mIsVariationDifferenceLigne;
        private static readonly string NomPropriete_IsVariationDifferenceLigne;

        /// <summary>
        /// No ITcd exclusivity is applied between row and column for variation/difference, unlike
        /// the other calculations.
        /// </summary>
        public bool IsVariationDifferenceLigne
        {
            get { return mIsVariationDifferenceLigne; }
            set
            {
                mIsVariationDifferenceLigne = value;
                RegleHelper.Verifier(Regles);
                OnPropertyChanged(NomPropriete_IsVariationDifferenceLigne);
            }
        }

        private bool mIsVariationDifferenceColonne;
        private static readonly string NomPropriete_IsVariationDifferenceColonne;

        public bool IsVariationDifferenceColonne
        {
            get { return mIsVariationDifferenceColonne; }
            set
            {
                mIsVariationDifferenceColonne = value;
                RegleHelper.Verifier(Regles);
                OnPropertyChanged(NomPropriete_IsVariationDifferenceColonne);
            }
        }

        private NommableValeurVM<ChampReport> mDiffVarColonne;
        private static readonly string NomPropriete_DiffVarColonne;

        /// <summary>
        /// Reference column for variation/difference, picked from ChampsColonneCumulDiffVar;
        /// setting it does not run the rule check.
        /// </summary>
        public NommableValeurVM<ChampReport> DiffVarColonne
        {
            get { return mDiffVarColonne; }
            set
            {
                mDiffVarColonne = value;
                OnPropertyChanged(NomPropriete_DiffVarColonne);
            }
        }

        private NommableValeurVM<ChampReport> mDiffVarLigne;
        private static readonly string NomPropriete_DiffVarLigne;

        public NommableValeurVM<ChampReport> DiffVarLigne
        {
            get { return mDiffVarLigne; }
            set
            {
                mDiffVarLigne = value;
                OnPropertyChanged(NomPropriete_DiffVarLigne);
            }
        }

        private bool mIsDiffVarPrecedent;
        private static readonly string NomPropriete_IsDiffVarPrecedent;
        /// <summary>
        /// Keeps Precedent and Suivant as opposites. The other backing field is written directly
        /// instead of through its setter, which avoids the two setters calling each other
        /// endlessly, and both notifications are raised.
        /// </summary>
        public bool IsDiffVarPrecedent
        {
            get { return mIsDiffVarPrecedent; }
            set
            {
                mIsDiffVarPrecedent = value;
                OnPropertyChanged(NomPropriete_IsDiffVarPrecedent);
                mIsDiffVarSuivant = !value;
                OnPropertyChanged(NomPropriete_IsDiffVarSuivant);
            }
        }

        private bool mIsDiffVarSuivant;
        private static readonly string NomPropriete_IsDiffVarSuivant;
        /// <summary>
        /// Mirror of IsDiffVarPrecedent: writes both backing fields and notifies for both.
        /// </summary>
        public bool IsDiffVarSuivant
        {
            get { return mIsDiffVarSuivant; }
            set { mIsDiffVarSuivant = value; OnPropertyChanged(NomPropriete_IsDiffVarSuivant); mIsDiffVarPrecedent = !value; OnPropertyChanged(NomPropriete_IsDiffVarPrecedent); } }

        #endregion /VarDiff

        /// <summary>
        /// Inserts the null-valued "default" entry at index 0. Its display text comes from
        /// rs_ParDefaut, so the lookups in the constructor filter on Valeur != null before
        /// comparing Identifiant.
        /// </summary>
        private static void AddDefautValue_Invariant(ObservableCollection<NommableValeurVM<ChampReport>> source)
        {
            source.Insert(0, new NommableValeurTraduisibleVM<ChampReport>(null, (ChampReport champ) => rs_ParDefaut));
        }

        /// <summary>
        /// Wraps the first count fields of source in order. A count of 0 or less gives an empty
        /// list; a count larger than source would fail on source[i].
        /// </summary>
        private static ObservableCollection<NommableValeurVM<ChampReport>> InitialiserChamps(IList<ChampReport> source, int count)
        {
            ObservableCollection<NommableValeurVM<ChampReport>> lChamps = new ObservableCollection<NommableValeurVM<ChampReport>>();
            for (int i = 0; i < count; i++)
            {
                lChamps.Add(new NommableValeurVM<ChampReport>(source[i], champ => champ.Nom));
            }
            return lChamps;
        }

        /// <summary>
        /// Wraps all fields but the last, as NommableValeurTraduisibleVM. An empty source gives
        /// Take(-1), which yields an empty list.
        /// </summary>
        private static ObservableCollection<NommableValeurVM<ChampReport>> InitialiserChamps(ICollection<ChampReport> source)
        {
            // The lambda parameter is named ChampReport like the type; inside the lambda it
            // denotes the current field.
            return new ObservableCollection<NommableValeurVM<ChampReport>>(source.Take(source.Count - 1).Select(ChampReport => new NommableValeurTraduisibleVM<ChampReport>(ChampReport)));
        }

        /// <summary>
        /// Each modification is recorded through a ChampReportCalculUndo built from this instance.
        /// </summary>
        public override UndoRedoBase CreerUndoRedoPourModification()
        {
            return new ChampReportCalculUndo(this);
        }

        /// <summary>
        /// Creation is recorded the same way as a modification.
        /// </summary>
        public override UndoRedoBase CreerUndoRedoPourCreation()
        {
            return CreerUndoRedoPourModification();
        }

        /// <summary>
        /// Matches a candidate against the stored row rank reference. Callers must skip the
        /// null-valued default entry and call this only when Rang.ReferenceLigne is set, since both
        /// are dereferenced.
        /// </summary>
        private bool IsReferencedFor(NommableValeurVM<ChampReport> lChampListing)
        {
            return lChampListing.Valeur.Identifiant == GetChampReportVm().ObjetBinded.Rang.ReferenceLigne.Identifiant;
        }

        /// <summary>
        /// Column counterpart of IsReferencedFor; it requires Rang.ReferenceColonne to be set and a
        /// non-null Valeur.
        /// </summary>
        private bool IsReferencedForColonne(NommableValeurVM<ChampReport> lChamp)
        {
            return lChamp.Valeur.Identifiant == GetChampReportVm().ObjetBinded.Rang.ReferenceColonne.Identifiant;
        }
    }
}
