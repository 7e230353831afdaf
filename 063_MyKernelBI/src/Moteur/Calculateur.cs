/*
 * Evaluates computed fields over a stream of records, and can first filter the records with a
 * boolean formula. CalculerEtFiltrer registers the fields through InitialiserChamps. For each
 * record it stores the record in currentRetour and currentEnregistrement, clears the fields'
 * computed flags and calls CalculerChamp for each field. Formulas read values back through the
 * IChampResolver members, which compute a referenced field on demand, so fields are evaluated in
 * dependency order rather than list order. Because those members read the current-record fields,
 * one instance handles one record at a time, and Qualite reuses that same state for a single
 * record.
 */
using MyException.FW.Classe;
using MyException.FW.Helper;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Interface;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.BI.Moteur
{
    public sealed partial class Calculateur : IChampResolver
    {
        #region Fields

        private readonly string tag;
        /// <summary>
        /// When true, computed Aucun and Interne fields also get a duplicated state, taken from the
        /// single source field their formula reads.
        /// </summary>
        private readonly bool isMultireport;
        /// <summary>
        /// Holds every field registered by any InitialiserChamps call on this instance; the list
        /// only grows, and each member is given the whole list.
        /// </summary>
        private readonly List<ChampCalculateur> champsCalcules;

        /// <summary>
        /// Starts at 1 and increases once per record handled by CalculerEtFiltrer, so formulas see
        /// 2 through GetCount on the first record.
        /// </summary>
        private int currentNiveau;
        private RetourAvecListErreur<Enregistrement> currentRetour;
        private Enregistrement currentEnregistrement;
        /// <summary>
        /// Maps a field reference in a formula to the registered SQL or Tableur field with the same
        /// type and source field id, or to null; it is built once in the constructor through
        /// MemoiseurHelper.Memoiser.
        /// </summary>
        private readonly Func<FormuleChamp, ChampCalculateur> formuleChampCache;
        /// <summary>
        /// Built on the first GetChampCalculateur call instead of in the constructor.
        /// </summary>
        private Func<(Champ champ, EnumAgregation enumAgregation), ChampCalculateur> champAgregationCache;

        #endregion

        #region Constructeurs 

        public Calculateur(bool isMultireport, string tag)
        {
            this.tag = tag;
            this.isMultireport = isMultireport;
            champsCalcules = new List<ChampCalculateur>();
            currentNiveau = 1;

            formuleChampCache = MemoiseurHelper.Memoiser<FormuleChamp,ChampCalculateur>(TrouverChampCalculateur);
        }

        #endregion

        #region Public Method

        /// <summary>
        /// Lazy: nothing is computed until the result is enumerated, and records are processed one
        /// at a time as the caller pulls them. No filter is applied, so every record is yielded.
        /// </summary>
        public IEnumerable<RetourAvecListErreur<Enregistrement>> Calculer(IEnumerable<RetourAvecListErreur<Enregistrement>> enregistrements, IReadOnlyList<ChampCalculateur> champs)
        {
            return CalculerEtFiltrer(enregistrements,champs,null,false,false,true);
        }

        /// <summary>
        /// Forces the lazy Calculer through ToList and discards the list; the computed values stay
        /// in the records passed in.
        /// </summary>
        public void CalculerMaintenant(IEnumerable<RetourAvecListErreur<Enregistrement>> enregistrements, IReadOnlyList<ChampCalculateur> champs)
        {
            Calculer(enregistrements, champs).ToList();
        }

        /// <summary>
        /// Returns null when there is no filter or the group holds no IFiltreExecution, and
        /// CalculerEtFiltrer then skips filtering entirely.
        /// </summary>
        private static FormuleBase CreerFormuleFiltre(IFiltreGroupeExecution filtre, bool isRemonterProblemeFiltre)
        {
            if(filtre != null && filtre.Enumerer().OfType<IFiltreExecution>().Any())
                return FilterCache.CreerFormuleFiltre(filtre, isRemonterProblemeFiltre);

            return null;
        }

        /// <summary>
        /// Iterator: work happens record by record as the result is enumerated, and records
        /// rejected by the filter are never yielded.
        /// </summary>
        public IEnumerable<RetourAvecListErreur<Enregistrement>> CalculerEtFiltrer(IEnumerable<RetourAvecListErreur<Enregistrement>> enregistrements, IReadOnlyList<ChampCalculateur> champs, IFiltreGroupeExecution filtre, bool isFiltrerQueInterne,bool isRemonterProblemeFiltre, bool isForcerCalcul = true)
        {
            InitialiserChamps(champs, false);
            var formule = CreerFormuleFiltre(filtre,isRemonterProblemeFiltre);
            foreach (var enregistrement in enregistrements)
            {
                currentNiveau++;
                // The fields are calculated again for each record (those InitialiserQualite registered alone keep their flag).
                foreach (var champ in champs) champ.SetIsCalcule(false);
                currentRetour = enregistrement;
                currentEnregistrement = enregistrement.Retour;

                if(formule != null)
                {
                    // With isRemonterProblemeFiltre false, every record is eligible; with it true,
                    // only records whose IsOK is true are eligible.
                    var retourIsOk = (isRemonterProblemeFiltre && enregistrement.IsOK) || !isRemonterProblemeFiltre;
                    // A null filter result counts as false, so the record is dropped.
                    var isConservee = retourIsOk && formule.ParseBoolean(this).Retour == true;
                    if(!isConservee)
                        continue;

                    if(isFiltrerQueInterne)
                    {
                        // Collects the SQL and Tableur fields the filter formula reads; the lookup
                        // only returns those kinds.
                        var infoCalcul = formule.EnumererFormulesChamp().Select(x => formuleChampCache(x)).Where(x => x != null && x.GetEnumCalcul() != EnumCalcul.Interne).ToList();
                        foreach(var famule in infoCalcul)
                        {
                            // Resets each such value through ReinitialiserRetour, then
                            // CalculerChamp marks it computed, because for these kinds it
                            // evaluates nothing, so the field loop below leaves it alone.
                            enregistrement.Retour.ReinitialiserRetour(famule.GetIndex());
                            CalculerChamp(famule,enregistrement);
                        }
                    }
                }

                // Without isRemonterProblemeFiltre, every kept record is calculated; with it, a
                // record carrying errors is yielded without field calculation.
                var isOK = !isRemonterProblemeFiltre || enregistrement.IsOK;
                if(isOK)
                    foreach(var champ in champs)
                        CalculerChamp(champ,enregistrement);

                yield return enregistrement;
            }
        }

        /// <summary>
        /// Each field is computed at most once per record, because the IsCalcule flag guards it. Ignored
        /// fields are marked as computed without being evaluated.
        /// </summary>
        private void CalculerChamp(ChampCalculateur champ,RetourAvecListErreur<Enregistrement> enregistrementCalcul)
        {
            // This check also covers dependencies: a field already evaluated for this record,
            // directly or through another formula, returns at once.
            if(champ.IsCalcule())
                return;
            
            if(!champ.IsIgnore()) 
            {
                switch(champ.GetEnumCalcul())
                {
                    // SQL and Tableur values are not evaluated here; they are only marked computed
                    // below.
                    case EnumCalcul.SQL:
                        break;
                    case EnumCalcul.Tableur:
                        break;
                    case EnumCalcul.Aucun:
                        {
                            // A field with a parent takes the parent's value and computes the
                            // parent first. Example: if the parent at index 2 holds 5 and this
                            // field is at index 7, Retour[7] becomes 5.
                            var parent = champ.GetParent();

                            if(parent != null)
                            {
                                CalculerChamp(parent,enregistrementCalcul);
                                enregistrementCalcul.Retour[champ.GetIndex()] = enregistrementCalcul.Retour[parent.GetIndex()];
                            }

                            // Done only when the field has a formula, because GetIsDupliqued reads
                            // FormuleTelbeZa.
                            if(isMultireport && champ.FormuleTelbeZa != null)
                                enregistrementCalcul.Retour.SetDuplicatedState(champ.GetIndex(), GetIsDupliqued(champ,enregistrementCalcul));
                            break;
                        }
                    case EnumCalcul.Interne:
                        {
                            CalculerValeurChamp(enregistrementCalcul,champ);
                            if(isMultireport)
                                enregistrementCalcul.Retour.SetDuplicatedState(champ.GetIndex(), GetIsDupliqued(champ,enregistrementCalcul));
                            break;
                        }
                    default:
                        // Any other EnumCalcul value throws before the computed flag is set.
                        throw new ArgumentOutOfRangeException();
                }
            }

            champ.SetIsCalcule(true);
        }

        /// <summary>
        /// Lets formulas read the per-record counter described on currentNiveau.
        /// </summary>
        int IChampResolver.GetCount()
        {
            return currentNiveau;
        }

        object IChampResolver.GetValueFor(ChampCalculateur c)
        {
            // Computes a dependency on demand if it still needs computing, so a formula may read a
            // field listed after its own.
            if(c.IsACalculer())
                CalculerChamp(c,currentRetour);

            // Reads currentRetour, which CalculerEtFiltrer or Qualite must have set to the record
            // in hand.
            return currentRetour.Retour[c.GetIndex()];
        }

        /// <summary>
        /// Unlike GetValueFor, this never computes the field and reads currentEnregistrement, which
        /// Qualite leaves unchanged.
        /// </summary>
        object IChampResolver.GetValueForAggregate(ChampCalculateur champ)
        {
            // Reads the record being calculated; null before the first record.
            return currentEnregistrement?[champ.GetIndex()];
        }

        /// <summary>
        /// Evaluates the field's formula with the parser that matches its EnumChamp and stores the
        /// result at the field's index. When a parse fails or throws, including an invalid cast of
        /// the parse result, an error naming the field is added to the record and the slot is set
        /// to null, and calculation goes on with the next field. An EnumChamp value the switch does
        /// not handle leaves the slot unchanged.
        /// </summary>
        private void CalculerValeurChamp(RetourAvecListErreur<Enregistrement> enregistrementCalcul,ChampCalculateur champ)
        {
            var formule = champ.FormuleTelbeZa;
            var nom = champ.GetNom();
            var i = champ.GetIndex();
            try
            {
                switch(champ.GetEnumChamp())
                {
                    case EnumChamp.Date:
                    case EnumChamp.DateHeure:
                        {
                            var f = (RetourAvecErreur<DateTime?>)formule.ParseDateTime(this);
                            if(!f.IsOperationReussie)
                            {
                                enregistrementCalcul.Add(new RetourAvecErreur(false,string.Format(Traduction.rs_ProblemeChamp,nom,f.MessageErreur),f.DetailErreur,false,null));
                                enregistrementCalcul.Retour[i] = null;
                            }
                            else
                                enregistrementCalcul.Retour[i] = f.Retour;
                            break;
                        }
                    case EnumChamp.Heure:
                        {
                            var f = (RetourAvecErreur<TimeSpan?>)formule.ParseTimeSpan(this);
                            if(!f.IsOperationReussie)
                            {
                                enregistrementCalcul.Add(new RetourAvecErreur(false,string.Format(Traduction.rs_ProblemeChamp,nom,f.MessageErreur),f.DetailErreur,false,null));
                                enregistrementCalcul.Retour[i] = null;
                            }
                            else
                                enregistrementCalcul.Retour[i] = f.Retour;
                            break;
                        }
                    case EnumChamp.Entier:
                        {
                            var f = (RetourAvecErreur<int?>)formule.ParseInteger(this);
                            if(!f.IsOperationReussie)
                            {
                                enregistrementCalcul.Add(new RetourAvecErreur(false,string.Format(Traduction.rs_ProblemeChamp,nom,f.MessageErreur),f.DetailErreur,false,null));
                                enregistrementCalcul.Retour[i] = null;
                            }
                            else
                                enregistrementCalcul.Retour[i] = f.Retour;
                            break;
                        }
                    case EnumChamp.Decimal:
                        {
                            var f = (RetourAvecErreur<decimal?>)formule.ParseDecimal(this);
                            if(!f.IsOperationReussie)
                            {
                                enregistrementCalcul.Add(new RetourAvecErreur(false,string.Format(Traduction.rs_ProblemeChamp,nom,f.MessageErreur),f.DetailErreur,false,null));
                                enregistrementCalcul.Retour[i] = null;
                            }
                            else
                                enregistrementCalcul.Retour[i] = f.Retour;
                            break;
                        }
                    case EnumChamp.Booleen:
                        {
                            var f = (RetourAvecErreur<bool?>)formule.ParseBoolean(this);
                            if(!f.IsOperationReussie)
                            {
                                enregistrementCalcul.Add(new RetourAvecErreur(false,string.Format(Traduction.rs_ProblemeChamp,nom,f.MessageErreur),f.DetailErreur,false,null));
                                enregistrementCalcul.Retour[i] = null;
                            }
                            else
                                enregistrementCalcul.Retour[i] = f.Retour;
                            break;
                        }
                    case EnumChamp.Texte:
                        {
                            var f = (RetourAvecErreur<string>)formule.GetStringValue(this);
                            if(!f.IsOperationReussie)
                            {
                                enregistrementCalcul.Add(new RetourAvecErreur(false,string.Format(Traduction.rs_ProblemeChamp,nom,f.MessageErreur),f.DetailErreur,false,null));
                                enregistrementCalcul.Retour[i] = null;
                            }
                            else
                                enregistrementCalcul.Retour[i] = f.Retour;
                            break;
                        }
                }
            }
            catch(Exception e)
            {
                // An exception yields no error detail, only the message from GetMessage(false).
                enregistrementCalcul.Add(new RetourAvecErreur(false,string.Format(Traduction.rs_ProblemeChamp,nom,e.GetMessage(false)),null,false,null));
                enregistrementCalcul.Retour[i] = null;
            }
        }

        /// <summary>
        /// Uses a source field's duplicated state only when the formula reads exactly one field and
        /// that field is a registered SQL or Tableur field. Any other case, such as a formula
        /// reading two fields, gives (false, -1).
        /// </summary>
        private (bool isDupliqued, int indexOrigine) GetIsDupliqued(ChampCalculateur champ,RetourAvecListErreur<Enregistrement> enregistrementCalcul)
        {
            var formuleChamps = champ.FormuleTelbeZa.EnumererFormulesChamp().ToList();
            if(formuleChamps.Count == 1)
            {
                var c = formuleChampCache(formuleChamps[0]);
                if(c != null)
                    return enregistrementCalcul.Retour.GetIsDupliqued(c.GetIndex());
            }

            return (false,-1);
        }

        /// <summary>
        /// Registers the fields already marked computed. CalculerEtFiltrer clears the flag only for
        /// the fields passed to it, so CalculerChamp never evaluates these unless they are passed
        /// there too.
        /// </summary>
        public void InitialiserQualite(IReadOnlyList<ChampCalculateur> champsDestination)
        {
            InitialiserChamps(champsDestination, true);
        }
        
        /// <summary>
        /// Evaluates a boolean formula against one record by wrapping it as the current record; any
        /// field the formula reads is computed through GetValueFor if it still needs computing.
        /// </summary>
        public RetourAvecErreur<bool?> Qualite(Enregistrement enregistrement, FormuleBase formule)
        {
            currentRetour = new RetourAvecListErreur<Enregistrement>(enregistrement);
            return (RetourAvecErreur<bool?>)formule.ParseBoolean(this);
        }

        /// <summary>
        /// Finds the registered field for this source field and aggregation through the memoiser;
        /// when nothing matches, TrouverChampAgregation throws.
        /// </summary>
        public ChampCalculateur GetChampCalculateur(Champ champ, EnumAgregation agregation)
        {
            champAgregationCache ??= MemoiseurHelper.Memoiser<(Champ,EnumAgregation),ChampCalculateur>(ObtenirChampAgregation);
            return champAgregationCache((champ, agregation));
        }

        private ChampCalculateur TrouverChampCalculateur(FormuleChamp x)
        {
            // Returns the first registered SQL or Tableur field whose type matches the reference
            // and whose source field id equals the reference's; null on both sides also counts as
            // equal.
            return champsCalcules.FirstOrDefault(c => (c.GetEnumCalcul() == EnumCalcul.SQL || c.GetEnumCalcul() == EnumCalcul.Tableur) && c.GetEnumChamp() == x.EnumChamp() && c.GetChamp()?.IdChamp == x.proprieteChampSource?.IdChamp);
        }

        #endregion

        #region Private Method

        internal static ChampCalculateur TrouverChampAgregation(IEnumerable<ChampCalculateur> champs, (Champ champ, EnumAgregation enumAgregation) formule)
        {
            // Matches only top-level fields (no parent) of the same type and aggregation; First
            // throws InvalidOperationException when no field matches.
            return champs.First(c => ChampHelper.IsChampAEgaliteFonctionnelle(c.GetChamp(), formule.champ) && c.GetParent() == null && c.GetEnumChamp() == formule.champ.EnumChamp && c.GetAgregation() == formule.enumAgregation);
        }

        private ChampCalculateur ObtenirChampAgregation((Champ champ, EnumAgregation enumAgregation) c)
        {
            return TrouverChampAgregation(champsCalcules,c);
        }

        /// <summary>
        /// A field's index is its position in the list of the call that first registers it, and
        /// later calls leave its index and flag alone. Example: after [A, B], a call with [A, B, C]
        /// gives C index 2 and keeps A at 0. Each registered field is then given the whole list.
        /// </summary>
        private void InitialiserChamps(IReadOnlyList<ChampCalculateur> champs, bool isCalcule)
        {
            for(var index = 0; index < champs.Count; index++)
            {
                var champ = champs[index];
                if(!champsCalcules.Contains(champ))
                {
                    champ.SetIndex(index);
                    champ.SetIsCalcule(isCalcule);
                    champsCalcules.Add(champ);
                }
            }

            foreach(var champ in champsCalcules)
            {
                champ.SetChampsCalculateur(champsCalcules);
            }
        }
    }

    #endregion
}
