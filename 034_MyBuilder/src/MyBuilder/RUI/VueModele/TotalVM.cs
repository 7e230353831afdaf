/*
 * Presents one report Total as an editable view model: its label, general aggregation, regrouping
 * field and source flag. The constructor copies these from the model Total and builds the choice
 * lists, which differ between a listing and a crosstab axis. It then creates two TCD rules; each
 * setter raises its change notification and re-runs those rules through VerifierRegles. The label
 * is kept in two forms: Libelle, shown with the translated rs_ValeurAccolade placeholder, and
 * libelleCalcule, which holds the {cle($$Valeurs)} token. Changing AgregationGenerale resets the
 * label only while it still equals the old default.
 */
namespace MyBuilder.RUI.VueModele
{ 
    public sealed partial class TotalVM : MyKernel.RUI.VueModele.ProprieteSelectedBase
    {
        /// <summary>
        /// Model total this VM was built from; its label and source flag are read at construction.
        /// </summary>
        internal readonly MyBuilder.BI.BI.Classe.Total total;
        /// <summary>
        /// Passed to ProprieteTotal.GetLibelle for default labels; when true, it also narrows the
        /// candidate fields with TakeWhile in the constructor.
        /// </summary>
        private readonly bool creerValeurs;
        private readonly MyBuilder.RUI.VueModele.Regles.RegleTotauxTcd regleTotauxTcd;
        private readonly MyBuilder.RUI.VueModele.Regles.RegleAvertissementTotauxTcd regleAvertissementTotauxTcd;
        /// <summary>
        /// Aggregation choices; only the listing variant turns on distinct and
        /// continuous-without-mixed aggregations.
        /// </summary>
        private readonly System.Collections.ObjectModel.ObservableCollection<MyKernel.RUI.VueModele.NommableValeurTraduisibleVM<MyKernel.BI.BI.MyEnum.EnumAgregation>> listeAgregations;
        /// <summary>
        /// Candidate fields for RegroupementSur; a null entry is inserted at index 0 after all
        /// filtering.
        /// </summary>
        private readonly System.Collections.ObjectModel.ObservableCollection<MyKernel.RUI.VueModele.NommableValeurTraduisibleVM<MyBuilder.BI.BI.Classe.ChampReport>> champsDispo;
        /// <summary>
        /// Property names are resolved once in the static constructor and passed to
        /// OnPropertyChanged.
        /// </summary>
        private static readonly string NomLibelle;
        private string libelle;
        /// <summary>
        /// Label in token form ({cle($$Valeurs)}), returned by GetLibelleCalcule and compared
        /// against default labels.
        /// </summary>
        private string libelleCalcule;
        private MyKernel.RUI.VueModele.NommableValeurTraduisibleVM<MyKernel.BI.BI.MyEnum.EnumAgregation> agregationGenerale;
        private static readonly string NomAgregationGenerale;
        private static readonly string NomIsSourceEtRegroupementPossible;
        private static readonly string NomRegroupementSur;
        private MyKernel.RUI.VueModele.NommableValeurTraduisibleVM<MyBuilder.BI.BI.Classe.ChampReport> regroupementSur;
        private static readonly string NomBaseSurSource;
        private bool baseSurSource;
        
        internal TotalVM(MyBuilder.BI.BI.Classe.ReportExecutableBase report, MyBuilder.BI.BI.Classe.ChampReport champ, MyBuilder.BI.BI.Classe.Total totalModele, bool bCreerValeurs, bool isListing, bool surLignes, GalroVik.RUI.VueModele.Interface.ISelecteur selecteur) :
            base(selecteur)
        {
            // Carries the field and this VM for the Correspond and CorrespondAxe predicates used
            // by the queries below.
            var closure = new TotalVMClosure();
            closure.Champ = champ;
            closure.ProprietaireVM = this;
            total = totalModele;
            creerValeurs = bCreerValeurs;
            {
                // Display form: the stored token is replaced, ignoring case, by the translated
                // placeholder, while libelleCalcule keeps the raw model label.
                libelle = MyCore.FW.Helper.StringHelper.Remplacer(total.Libelle, "{cle($$Valeurs)}", MyTranslation.FW.Traduction.rs_ValeurAccolade, System.StringComparison.OrdinalIgnoreCase);
                SetLibelleCalcule(total.Libelle);
            }
            baseSurSource = total.IsBaseSurSource;
            if (isListing)
                listeAgregations = MyKernel.RUI.Helper.AgregationVMHelper.AgregationsPossibles(typeQualification: MyKernel.BI.BI.MyEnum.EnumQualification.Continue, typeChamp: MyKernel.BI.BI.MyEnum.EnumChamp.other, continuAvecDistinct: true, continuAvecMixte: true, continuSansMixte: true, false);
            else
                listeAgregations = MyKernel.RUI.Helper.AgregationVMHelper.AgregationsPossibles(typeQualification: MyKernel.BI.BI.MyEnum.EnumQualification.Continue, typeChamp: MyKernel.BI.BI.MyEnum.EnumChamp.other, continuAvecDistinct: false, continuAvecMixte: true, continuSansMixte: false, false);
            // First throws InvalidOperationException when no aggregation in the list satisfies
            // closure.Correspond, so at least one choice must match.
            agregationGenerale = System.Linq.Enumerable.First(source: ListeAgregations, predicate: closure.Correspond);
            {
                System.Collections.Generic.List<MyBuilder.BI.BI.Classe.ChampReport> champs;
                if (isListing)
                {
                    // Filtered listing fields are kept whole so that their last element can be
                    // compared with the head of the ordered list below.
                    var champsListing = System.Linq.Enumerable.ToList(source: System.Linq.Enumerable.Where<MyBuilder.BI.BI.Classe.ChampReport>(source: report.ChampListings, predicate: TotalVMDelegateCache.FiltreChampListings ??= TotalVMDelegateCache.Instance.FiltrerChampListing));
                    // Orderable fields are sorted by ascending key and then reversed, so the
                    // highest key comes first. Example: keys 1, 2, 3 become 3, 2, 1. If the key-3
                    // field is the last listing field, it is dropped, giving null, 2, 1.
                    champs = System.Linq.Enumerable.ToList(source: System.Linq.Enumerable.OrderBy(source: System.Linq.Enumerable.Where(source: champsListing, predicate: TotalVMDelegateCache.FiltreChampOrdonnables ??= TotalVMDelegateCache.Instance.FiltrerChampOrdonnable), keySelector: TotalVMDelegateCache.CleTriChamp ??= TotalVMDelegateCache.Instance.GetCleTri));
                    if (champs.Count > 0)
                        champs.Reverse();
                    // Keeps only the leading run, in descending order, for which
                    // closure.Correspond holds; it stops at the first field that fails.
                    if (creerValeurs)
                        champs = System.Linq.Enumerable.ToList(source: System.Linq.Enumerable.TakeWhile(source: champs, predicate: closure.Correspond));
                    // on ne prend pas en compte le champ source
                    if (champs.Count > 0 && champs[index: 0].Identifiant == System.Linq.Enumerable.Last(source: champsListing).Identifiant)
                        // Si la première case de la liste est identique à la dernière du listing, nous supprimons l'élément de la liste. Permet de supprimer la source.
                        champs.RemoveAt(index: 0);
                    // The null head is added after the source check, so it is never removed, and
                    // even an empty list ends with this one entry.
                    champs.Insert(index: 0, item: null);
                }
                else
                {
                    // Crosstab totals draw on the active fields of either the lines axis or the
                    // columns axis, chosen by surLignes.
                    if (surLignes)
                        champs = MyKernel.BI.BI.Interface.ActivableHelper.GetListActifs<MyBuilder.BI.BI.Classe.ChampReport>(report.ChampLignes);
                    else
                        champs = MyKernel.BI.BI.Interface.ActivableHelper.GetListActifs<MyBuilder.BI.BI.Classe.ChampReport>(report.ChampColonnes);

                    // Reversed so the last active axis field comes first. Example: active A, B, C
                    // become C, B, A; without creerValeurs that gives B, A, then null, B, A.
                    if (champs.Count > 0)
                        champs.Reverse();
                    if (creerValeurs)
                        champs = System.Linq.Enumerable.ToList(source: System.Linq.Enumerable.TakeWhile(source: champs, predicate: closure.CorrespondAxe));
                    // Drops the first remaining element without an identifier check, unlike the
                    // listing branch.
                    if (champs.Count > 0)
                        champs.RemoveAt(index: 0);
                    champs.Insert(index: 0, item: null);
                }
                // Each field, including the null head, goes through the cached CreerChampVM
                // selector.
                champsDispo = new System.Collections.ObjectModel.ObservableCollection<MyKernel.RUI.VueModele.NommableValeurTraduisibleVM<MyBuilder.BI.BI.Classe.ChampReport>>(System.Linq.Enumerable.Select(source: champs, selector: TotalVMDelegateCache.SelecteurChampVM ??= TotalVMDelegateCache.Instance.CreerChampVM));
                // FirstOrDefault leaves RegroupementSur null when no candidate satisfies
                // closure.Correspond.
                regroupementSur = System.Linq.Enumerable.FirstOrDefault(source: ChampsDispo, predicate: closure.Correspond);
            }
            // Both rules are told whether the report is a TableauCroiseTcd. They are created last,
            // so VerifierRegles does nothing until construction ends.
            regleTotauxTcd = new MyBuilder.RUI.VueModele.Regles.RegleTotauxTcd(this, report.TypeReport == MyBuilder.Engine.MyEnum.EnumTypeReport.TableauCroiseTcd);
            Regles.Add(item: RegleTotauxTcd);
            regleAvertissementTotauxTcd = new MyBuilder.RUI.VueModele.Regles.RegleAvertissementTotauxTcd(totalVM: this, bTotalTcd: report.TypeReport == MyBuilder.Engine.MyEnum.EnumTypeReport.TableauCroiseTcd);
            Avertissements.Add(item: RegleAvertissementTotauxTcd);
        }
        
        /// <summary>
        /// Runs once, before the type is first used; each name comes from a property lambda rather
        /// than a literal.
        /// </summary>
        static TotalVM()
        {
            NomLibelle = MyCore.FW.Helper.ReflexionHelper<TotalVM>.GetNomMembreAvecAjout<string>(totalVM => totalVM.Libelle);
            NomAgregationGenerale = MyCore.FW.Helper.ReflexionHelper<TotalVM>.GetNomMembreAvecAjout<MyKernel.RUI.VueModele.NommableValeurTraduisibleVM<MyKernel.BI.BI.MyEnum.EnumAgregation>>(totalVM => totalVM.AgregationGenerale);
            NomIsSourceEtRegroupementPossible = MyCore.FW.Helper.ReflexionHelper<TotalVM>.GetNomMembreAvecAjout<bool>(totalVM => totalVM.IsSourceEtRegroupementPossible);
            NomRegroupementSur = MyCore.FW.Helper.ReflexionHelper<TotalVM>.GetNomMembreAvecAjout<MyKernel.RUI.VueModele.NommableValeurTraduisibleVM<MyBuilder.BI.BI.Classe.ChampReport>>(totalVM => totalVM.RegroupementSur);
            NomBaseSurSource = MyCore.FW.Helper.ReflexionHelper<TotalVM>.GetNomMembreAvecAjout<bool>(totalVM => totalVM.BaseSurSource);
        }
        
        public MyBuilder.RUI.VueModele.Regles.RegleTotauxTcd RegleTotauxTcd
        {
            get
            {
                return regleTotauxTcd;
            }
        }
        
        public MyBuilder.RUI.VueModele.Regles.RegleAvertissementTotauxTcd RegleAvertissementTotauxTcd
        {
            get
            {
                return regleAvertissementTotauxTcd;
            }
        }
        
        public System.Collections.ObjectModel.ObservableCollection<MyKernel.RUI.VueModele.NommableValeurTraduisibleVM<MyKernel.BI.BI.MyEnum.EnumAgregation>> ListeAgregations
        {
            get
            {
                return listeAgregations;
            }
        }
        
        public System.Collections.ObjectModel.ObservableCollection<MyKernel.RUI.VueModele.NommableValeurTraduisibleVM<MyBuilder.BI.BI.Classe.ChampReport>> ChampsDispo
        {
            get
            {
                return champsDispo;
            }
        }
        
        public string Libelle
        {
            get
            {
                return libelle;
            }
            
            set
            {
                libelle = value;
                {
                    // Rebuilds the token form by turning the translated placeholder back into
                    // {cle($$Valeurs)}, the reverse of the constructor and ResetLibelle.
                    SetLibelleCalcule(MyCore.FW.Helper.StringHelper.Remplacer(value, MyTranslation.FW.Traduction.rs_ValeurAccolade, "{cle($$Valeurs)}", System.StringComparison.OrdinalIgnoreCase));
                }
                OnPropertyChanged(propertyName: NomLibelle);
            }
        }
        
        internal string GetLibelleCalcule()
        {
            return libelleCalcule;
        }

        private void SetLibelleCalcule(string nouveauLibelle)
        {
            libelleCalcule = nouveauLibelle;
        }
        
        public MyKernel.RUI.VueModele.NommableValeurTraduisibleVM<MyKernel.BI.BI.MyEnum.EnumAgregation> AgregationGenerale
        {
            get
            {
                return agregationGenerale;
            }
            
            set
            {
                // Must be computed before the assignment because it reads the current aggregation;
                // creerValeurs selects the default-label variant.
                var ancienLibelleParDefaut = MyBuilder.BI.BI.Classe.ProprieteTotal.GetLibelle(AgregationGenerale.Valeur, creerValeurs);
                agregationGenerale = value;
                OnPropertyChanged(propertyName: NomAgregationGenerale);
                // IsSourceEtRegroupementPossible is derived from AgregationGenerale, so it is
                // notified along with it.
                OnPropertyChanged(propertyName: NomIsSourceEtRegroupementPossible);
                // Ordinal comparison in token form: a label still equal to the old default follows
                // the new aggregation, while an edited label is kept.
                if (ancienLibelleParDefaut.Equals(GetLibelleCalcule(), System.StringComparison.Ordinal))
                    ResetLibelle();
                VerifierRegles();
            }
        }
        
        public bool IsSourceEtRegroupementPossible
        {
            get
            {
                // False only for sourceSeule and sourceSeulePresenceRegroupement; any other
                // aggregation allows source and regrouping.
                return !MyCore.FW.Helper.ExtensionsHelper.IsIn(AgregationGenerale.Valeur, new[] { MyKernel.BI.BI.MyEnum.EnumAgregation.sourceSeule, MyKernel.BI.BI.MyEnum.EnumAgregation.sourceSeulePresenceRegroupement });
            }
        }
        
        public MyKernel.RUI.VueModele.NommableValeurTraduisibleVM<MyBuilder.BI.BI.Classe.ChampReport> RegroupementSur
        {
            get
            {
                return regroupementSur;
            }
            
            set
            {
                regroupementSur = value;
                OnPropertyChanged(propertyName: NomRegroupementSur);
                VerifierRegles();
            }
        }
        
        public bool BaseSurSource
        {
            get
            {
                return baseSurSource;
            }
            
            set
            {
                baseSurSource = value;
                OnPropertyChanged(propertyName: NomBaseSurSource);
                VerifierRegles();
            }
        }
        
        internal void VerifierRegles()
        {
            // The null checks make calls made before the constructor has built both rules do
            // nothing.
            if (RegleTotauxTcd != null && RegleAvertissementTotauxTcd != null)
            {
                // The rule added to Regles is checked before the one added to Avertissements.
                RegleTotauxTcd.Verifier();
                RegleAvertissementTotauxTcd.Verifier();
            }
        }
        
        public void ResetLibelle()
        {
            // Goes through the Libelle setter, so the display text, libelleCalcule and the
            // notification are all refreshed.
            Libelle = MyCore.FW.Helper.StringHelper.Remplacer(MyBuilder.BI.BI.Classe.ProprieteTotal.GetLibelle(AgregationGenerale.Valeur, creerValeurs), "{cle($$Valeurs)}", MyTranslation.FW.Traduction.rs_ValeurAccolade, System.StringComparison.OrdinalIgnoreCase);
        }

        [System.Serializable]
        private sealed partial class TotalVMDelegateCache
        {
            /// <summary>
            /// Static delegate slots, filled with ??= from Instance methods on first use, then
            /// reused by every later TotalVM.
            /// </summary>
            public static System.Func<MyBuilder.BI.BI.Classe.ChampReport, bool> FiltreChampListings;
            public static System.Func<MyBuilder.BI.BI.Classe.ChampReport, bool> FiltreChampOrdonnables;
            public static System.Func<MyBuilder.BI.BI.Classe.ChampReport, int> CleTriChamp;
            public static System.Func<MyBuilder.BI.BI.Classe.ChampReport, string> SelecteurLibelleChamp;
            public static System.Func<MyBuilder.BI.BI.Classe.ChampReport, MyKernel.RUI.VueModele.NommableValeurTraduisibleVM<MyBuilder.BI.BI.Classe.ChampReport>> SelecteurChampVM;
            /// <summary>
            /// Shared instance whose methods back the cached delegates.
            /// </summary>
            public static readonly TotalVMDelegateCache Instance = new TotalVMDelegateCache();
        }

        private sealed partial class TotalVMClosure
        {
            /// <summary>
            /// Captured state read by the Correspond and CorrespondAxe predicate methods.
            /// </summary>
            public TotalVM ProprietaireVM;
            public MyBuilder.BI.BI.Classe.ChampReport Champ;
        }
    }
}
