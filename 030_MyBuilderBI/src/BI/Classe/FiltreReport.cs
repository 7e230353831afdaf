using MyBuilder.BI.BI.MyEnum;
using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System.Linq;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.MyEnum;
using static b;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Declares the persistence key and that post-load processing is expected for this type.
    /// </summary>
    [MyKernel.BI.Attribut.ClasseAutomatizedAttribute(Cle = "FilterReport", HasPostCharger = true)]
    public sealed partial class FiltreReport : MyKernel.BI.BI.Classe.Filtre, MyKernel.BI.BI.Interface.ICopyable, MyPersistance.FW.Persistance.Interface.IEnregistrable
    {
        private bool isNouvelleCondition1Execution;
        private string titreNouvelleCondition1Execution;
        private MyBuilder.BI.BI.MyEnum.EnumCreationNouvelleConditionFiltre typeNouvelleCondition1Execution;
        private string valeur1ParDefaut;
        private int valeursSelectionnableNouvelleInvite1;
        private bool isAfficherValeurTout1;
        private bool isAfficherValeurVide1;
        private bool isRafraichirAutoInvite1;
        private bool isNouvelleCondition2Execution;
        private string titreNouvelleCondition2Execution;
        private MyBuilder.BI.BI.MyEnum.EnumCreationNouvelleConditionFiltre typeNouvelleCondition2Execution;
        private string valeur2ParDefaut;
        private int valeursSelectionnableNouvelleInvite2;
        private bool isAfficherValeurTout2;
        private bool isAfficherValeurVide2;
        private bool isRafraichirAutoInvite2;
        private MyKernel.BI.Execution.Formule.FormuleBase libelleFormule;
        /// <summary>
        /// Parameterless constructor used only by CreerInstance, so copies can be created before
        /// Copy fills them.
        /// </summary>
        private FiltreReport()
        {
        }
        public FiltreReport(MyKernel.BI.BI.Interface.IChampOwner owner, string id, MyKernel.BI.BI.Classe.FiltreGroupe parent) : base(owner, id, parent)

        {
        }
        [MyKernel.BI.Attribut.ProprieteAutomatizedAttribute(IsPersistant = false, ValeurParDefaut = false)]
        public bool IsNouvelleCondition1Execution
        {
            get
            {
                return this.isNouvelleCondition1Execution;
            }

            set
            {
                this.isNouvelleCondition1Execution = value;
            }
        }
        [MyKernel.BI.Attribut.ProprieteAutomatizedAttribute(IsPersistant = false, ValeurParDefaut = "")]

        public string TitreNouvelleCondition1Execution
        {
            get
            {
                return this.titreNouvelleCondition1Execution;
            }

            set
            {
                this.titreNouvelleCondition1Execution = value;
            }
        }
        [MyKernel.BI.Attribut.ProprieteAutomatizedAttribute(IsPersistant = false, ValeurParDefaut = MyBuilder.BI.BI.MyEnum.EnumCreationNouvelleConditionFiltre.ListeDeroulante)]
        public MyBuilder.BI.BI.MyEnum.EnumCreationNouvelleConditionFiltre TypeNouvelleCondition1Execution
        {
            get
            {
                return this.typeNouvelleCondition1Execution;
            }

            set
            {
                this.typeNouvelleCondition1Execution = value;
            }
        }
        /// <summary>
        /// Persisted under a current key with a legacy fallback key, both read back in Charger.
        /// </summary>
        [MyKernel.BI.Attribut.ProprieteAutomatizedAttribute(Cle = "Value1ByDefault", CleGray = "Valeur1ParDefaut", ValeurParDefaut = "")]
        public string Valeur1ParDefaut
        {
            get
            {
                return this.valeur1ParDefaut;
            }

            set
            {
                this.valeur1ParDefaut = value;
            }
        }
        [MyKernel.BI.Attribut.ProprieteAutomatizedAttribute(Cle = "NbMaxValueSelectable1", CleGray = "NombreMaxValeur", ValeurParDefaut = 0)]

        public int ValeursSelectionnableNouvelleInvite1
        {
            get
            {
                return this.valeursSelectionnableNouvelleInvite1;
            }

            set
            {
                this.valeursSelectionnableNouvelleInvite1 = value;
            }
        }
        [MyKernel.BI.Attribut.ProprieteAutomatizedAttribute(IsPersistant = false, ValeurParDefaut = true)]
        public bool IsAfficherValeurTout1
        {
            get
            {
                return this.isAfficherValeurTout1;
            }

            set
            {
                this.isAfficherValeurTout1 = value;
            }
        }
        [MyKernel.BI.Attribut.ProprieteAutomatizedAttribute(IsPersistant = false, ValeurParDefaut = true)]
        public bool IsAfficherValeurVide1
        {
            get
            {
                return this.isAfficherValeurVide1;
            }

            set
            {
                this.isAfficherValeurVide1 = value;
            }
        }
        [MyKernel.BI.Attribut.ProprieteAutomatizedAttribute(IsPersistant = false, ValeurParDefaut = true)]
        public bool IsRafraichirAutoInvite1
        {
            get
            {
                return this.isRafraichirAutoInvite1;
            }

            set
            {
                this.isRafraichirAutoInvite1 = value;
            }
        }
        [MyKernel.BI.Attribut.ProprieteAutomatizedAttribute(IsPersistant = false, ValeurParDefaut = false)]

        public bool IsNouvelleCondition2Execution
        {
            get
            {
                return this.isNouvelleCondition2Execution;
            }

            set
            {
                this.isNouvelleCondition2Execution = value;
            }
        }
        [MyKernel.BI.Attribut.ProprieteAutomatizedAttribute(IsPersistant = false, ValeurParDefaut = "")]
        public string TitreNouvelleCondition2Execution
        {
            get
            {
                return this.titreNouvelleCondition2Execution;
            }

            set
            {
                this.titreNouvelleCondition2Execution = value;
            }
        }
        [MyKernel.BI.Attribut.ProprieteAutomatizedAttribute(IsPersistant = false, ValeurParDefaut = MyBuilder.BI.BI.MyEnum.EnumCreationNouvelleConditionFiltre.ListeDeroulante)]
        public MyBuilder.BI.BI.MyEnum.EnumCreationNouvelleConditionFiltre TypeNouvelleCondition2Execution
        {
            get
            {
                return this.typeNouvelleCondition2Execution;
            }

            set
            {
                this.typeNouvelleCondition2Execution = value;
            }
        }
        /// <summary>
        /// Persisted like Valeur1ParDefaut; the key spelling differs from the value-1 key and must
        /// stay as it is for stored reports to load.
        /// </summary>
        [MyKernel.BI.Attribut.ProprieteAutomatizedAttribute(Cle = "Value2ByDefaut", CleGray = "Valeur2ParDefaut", ValeurParDefaut = "")]
        public string Valeur2ParDefaut
        {
            get
            {
                return this.valeur2ParDefaut;
            }

            set
            {
                this.valeur2ParDefaut = value;
            }
        }
        /// <summary>
        /// No legacy fallback key here, unlike ValeursSelectionnableNouvelleInvite1; Charger passes
        /// null accordingly.
        /// </summary>
        [MyKernel.BI.Attribut.ProprieteAutomatizedAttribute(Cle = "NbMaxValueSelectable2", ValeurParDefaut = 0)]

        public int ValeursSelectionnableNouvelleInvite2
        {
            get
            {
                return this.valeursSelectionnableNouvelleInvite2;
            }

            set
            {
                this.valeursSelectionnableNouvelleInvite2 = value;
            }
        }
        [MyKernel.BI.Attribut.ProprieteAutomatizedAttribute(IsPersistant = false, ValeurParDefaut = true)]
        public bool IsAfficherValeurTout2
        {
            get
            {
                return this.isAfficherValeurTout2;
            }

            set
            {
                this.isAfficherValeurTout2 = value;
            }
        }
        [MyKernel.BI.Attribut.ProprieteAutomatizedAttribute(IsPersistant = false, ValeurParDefaut = true)]
        public bool IsAfficherValeurVide2
        {
            get
            {
                return this.isAfficherValeurVide2;
            }

            set
            {
                this.isAfficherValeurVide2 = value;
            }
        }
        [MyKernel.BI.Attribut.ProprieteAutomatizedAttribute(IsPersistant = false, ValeurParDefaut = true)]

        public bool IsRafraichirAutoInvite2
        {
            get
            {
                return this.isRafraichirAutoInvite2;
            }

            set
            {
                this.isRafraichirAutoInvite2 = value;
            }
        }
        /// <summary>
        /// Not copied in Copy, not reset in Initialiser and not persisted here; it keeps whatever
        /// was assigned directly.
        /// </summary>
        public MyKernel.BI.Execution.Formule.FormuleBase LibelleFormule
        {
            get
            {
                return this.libelleFormule;
            }

            set
            {
                this.libelleFormule = value;
            }
        }
        public override bool IsFiltreReport
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Starts from the base compatibility and only ever downgrades it to NonCompatible; the
        /// early returns keep the base result unchanged.
        /// </summary>
        public override MyKernel.BI.BI.MyEnum.EnumCompatibiliteExecutionFiltre GetCompatibilite(MyKernel.BI.Moteur.MyEnum.EnumTypeExecution typeExecution, bool isForcerEnfantMemeExecution, bool isTraductionSQLPossible)
        {
            MyKernel.BI.BI.MyEnum.EnumCompatibiliteExecutionFiltre compatibilite = base.GetCompatibilite(typeExecution, isForcerEnfantMemeExecution, isTraductionSQLPossible);
            // When the owner is not a ReportExecutableBase or has no source, the base result
            // applies unchanged.
            ReportExecutableBase reportExecutableBase = base.Owner as ReportExecutableBase;
            if (reportExecutableBase?.Source == null)
            {
                return compatibilite;
            }
            if (reportExecutableBase.Source.IsMySystem)
            {
                return compatibilite;
            }
            // A file model that is not loaded, or a multi-report, can never run this filter inside
            // the query.
            if (reportExecutableBase.Modele.IsModeleFichierSansChargement)
            {
                return MyKernel.BI.BI.MyEnum.EnumCompatibiliteExecutionFiltre.ExecutableUniquementTelbeZa;
            }
            if (reportExecutableBase.IsMultiReport)
            {
                return MyKernel.BI.BI.MyEnum.EnumCompatibiliteExecutionFiltre.ExecutableUniquementTelbeZa;
            }
            // The field check below only applies to multi-query sources whose base result is one
            // of the two query-level compatibilities; every other case keeps the base result.
            if (!reportExecutableBase.IsSourceMultiRequete || !compatibilite.IsIn(MyKernel.BI.BI.MyEnum.EnumCompatibiliteExecutionFiltre.ExecutableUniquementSQL, MyKernel.BI.BI.MyEnum.EnumCompatibiliteExecutionFiltre.ExecutableSoitSQLSoitTelbeZa))
            {
                return compatibilite;
            }
            System.Collections.Generic.List<MyKernel.BI.BI.Classe.Champ> list = [];
            // The formula is generated on a clone so this filter's own formula state is not
            // changed by the check.
            FiltreReport filtreReport = MyKernel.BI.BI.Helper.Cloneur.Cloner(this);
            MyKernel.BI.Execution.Helper.ExecutionHelper.GenererFormuleFiltre(filtreReport, new MyKernel.BI.BI.Classe.ContainerGenerateurIdentifiantChamp([base.Owner, reportExecutableBase.Modele]), reportExecutableBase.Modele, reportExecutableBase.GetProjet(), true, isTraductionSQLPossible, typeExecution);
            System.Collections.Generic.IEnumerable<MyKernel.BI.Execution.Formule.FormuleChamp> formulesChamp = ((MyKernel.BI.BI.Interface.IFormuleOnlyBI)filtreReport).FormuleTelbeZa.EnumererFormulesChamp();
            System.Collections.Generic.IEnumerable<MyKernel.BI.BI.Classe.Champ> champs = System.Linq.Enumerable.Select<MyKernel.BI.Execution.Formule.FormuleChamp, MyKernel.BI.BI.Classe.Champ>(formulesChamp, (MyKernel.BI.Execution.Formule.FormuleChamp fc) => fc.Champ);
            foreach (MyKernel.BI.BI.Classe.Champ current in champs)
            {
                // Collects every source field the generated formula touches, so the report can
                // tell whether they span different queries.
                current.RemplirChampSourceUtilise(list, false);
            }
            // If the fields come from different queries, the filter cannot run in a single
            // execution.
            return !reportExecutableBase.IsChampsRequetesDifferentes(list) ? compatibilite : MyKernel.BI.BI.MyEnum.EnumCompatibiliteExecutionFiltre.ExecutableUniquementTelbeZa;
        }
        /// <summary>
        /// For multi-reports the lookup falls back in three steps: source fields, then the base
        /// fields of the non-fictitious ones, then the base fields of those that are not math
        /// fields. The first match wins.
        /// </summary>
        protected override MyKernel.BI.BI.Classe.Champ GetChampSourceByNomSQL(string identifiant)
        {
            ReportExecutableBase reportExecutableBase = base.Owner as ReportExecutableBase;
            if (reportExecutableBase != null && reportExecutableBase.IsMultiReport)
            {
                System.Collections.Generic.List<MyKernel.BI.BI.Classe.Champ> list = System.Linq.Enumerable.ToList<MyKernel.BI.BI.Classe.Champ>(base.Owner.EnumererChampSource<MyKernel.BI.BI.Classe.Champ>(string.Empty));
#if AUTRE_VERSION_REPORT
                System.Collections.Generic.List<MyKernel.BI.BI.Classe.Champ> list2 = System.Linq.Enumerable.ToList<MyKernel.BI.BI.Classe.Champ>(System.Linq.Enumerable.Select<MyKernel.BI.BI.Classe.Champ, MyKernel.BI.BI.Classe.Champ>(System.Linq.Enumerable.Where<MyKernel.BI.BI.Classe.Champ>(list, (MyKernel.BI.BI.Classe.Champ ch) => !ch.IsChampFactice), (MyKernel.BI.BI.Classe.Champ ch) => ch.ChampDeBase));
                System.Collections.Generic.List<MyKernel.BI.BI.Classe.Champ> list3 = System.Linq.Enumerable.ToList<MyKernel.BI.BI.Classe.Champ>(System.Linq.Enumerable.Select<MyKernel.BI.BI.Classe.Champ, MyKernel.BI.BI.Classe.Champ>(System.Linq.Enumerable.Where<MyKernel.BI.BI.Classe.Champ>(list2, (MyKernel.BI.BI.Classe.Champ ch) => !ch.IsChampMath), (MyKernel.BI.BI.Classe.Champ ch) => ch.ChampDeBase));
#endif
                MyKernel.BI.BI.Classe.Champ champ = MyKernel.BI.BI.Interface.NomSQLHelper.GetByNomSQL<MyKernel.BI.BI.Classe.Champ>(list, identifiant);
#if AUTRE_VERSION_REPORT
                if (champ == null)
                {
                    champ = MyKernel.BI.BI.Interface.NomSQLHelper.GetByNomSQL<MyKernel.BI.BI.Classe.Champ>(list2, identifiant);
                }
                if (champ == null)
                {
                    champ = MyKernel.BI.BI.Interface.NomSQLHelper.GetByNomSQL<MyKernel.BI.BI.Classe.Champ>(list3, identifiant);
                }
#endif
                return champ;
            }
            return base.GetChampSourceByNomSQL(identifiant);
        }
        private RetourAvecListErreur TraiterApresChargement(MyPersistance.FW.Persistance.Classe.GroupePersistantDico groupe, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs args)
        {
            // A stored legacy marker value is mapped to the translated "all" label, so older saves
            // show the current wording.
            if (this.Valeur1ParDefaut == b.dx(-2086348919))
            {
                this.Valeur1ParDefaut = MyTranslation.FW.Traduction.rs_Tout;
            }
            if (this.Valeur2ParDefaut == b.dx(-2086348919))
            {
                this.Valeur2ParDefaut = MyTranslation.FW.Traduction.rs_Tout;
            }
            RetourAvecListErreur retourAvecListErreur = [];
#if AUTRE_VERSION_REPORT
            // Converts a legacy single prompt or single filter into a report filter: it picks
            // prompt or list mode and the matching zone type for both conditions, then retypes the
            // filter. After this the block does not run again on the same instance.
            if (base.FiltreType.IsIn(MyKernel.BI.BI.MyEnum.EnumFiltre.InviteUnique, MyKernel.BI.BI.MyEnum.EnumFiltre.FiltreUnique))
            {
                this.TypeNouvelleCondition1Execution = ((base.FiltreType == MyKernel.BI.BI.MyEnum.EnumFiltre.InviteUnique) ? MyBuilder.BI.BI.MyEnum.EnumCreationNouvelleConditionFiltre.Invite : MyBuilder.BI.BI.MyEnum.EnumCreationNouvelleConditionFiltre.ListeDeroulante);
                base.TypeZone1 = ((base.FiltreType == MyKernel.BI.BI.MyEnum.EnumFiltre.InviteUnique) ? MyKernel.BI.BI.MyEnum.EnumZone.Filtre : MyKernel.BI.BI.MyEnum.EnumZone.Liste);
                this.TypeNouvelleCondition2Execution = ((base.FiltreType == MyKernel.BI.BI.MyEnum.EnumFiltre.InviteUnique) ? MyBuilder.BI.BI.MyEnum.EnumCreationNouvelleConditionFiltre.Invite : MyBuilder.BI.BI.MyEnum.EnumCreationNouvelleConditionFiltre.ListeDeroulante);
                base.TypeZone2 = ((base.FiltreType == MyKernel.BI.BI.MyEnum.EnumFiltre.InviteUnique) ? MyKernel.BI.BI.MyEnum.EnumZone.Filtre : MyKernel.BI.BI.MyEnum.EnumZone.Liste);
                this.IsNouvelleCondition1Execution = true;

                // A second condition is only created for operators that take two values.
                this.IsNouvelleCondition2Execution = base.Operateur.IsOperateur2Valeurs();
                base.FiltreType = MyKernel.BI.BI.MyEnum.EnumFiltre.FiltreReport;
                // The spreadsheet connection is disposed by the using block; a failed connection
                // is recorded as an error, and Zone1 and Zone2 are then left unset.
                MyException.FW.Classe.RetourAvecErreurDisposable<MyTableur.FW.FW.Classe.TableurBase> connexion = MyTableur.FW.FW.Classe.FabriqueTableur.SeConnecter(MyTableur.FW.FW.Classe.TableurApplication.Tableur, MyTableur.FW.FW.MyEnum.EnumFiger.Default, true, false);
                using (connexion)
                {
                    if (!connexion.IsOperationReussie)
                    {
                        retourAvecListErreur.Add(connexion.ToRetourAvecErreur());
                    }
                    else
                    {
                        string suffixe = (base.Champ != null) ? (base.Champ.Nom + b.dx(-2086348899)) : string.Empty;
                        string text = (this.TypeNouvelleCondition1Execution == MyBuilder.BI.BI.MyEnum.EnumCreationNouvelleConditionFiltre.Invite) ? MyTranslation.FW.Traduction.rs_InviteUnderscore : MyTranslation.FW.Traduction.rs_ListeUnderscore;
                        text += suffixe;
                        text = text.FormatNomZone();
                        System.Collections.Generic.List<string> list = connexion.Retour.GetZones().Select<MyTableur.FW.FW.Struct.Zone, string>(z => z.Nom).ToList();
                        // New zone names must not clash with existing spreadsheet zones.
                        base.Zone1 = MyKernel.BI.BI.Helper.NomHelper.NouveauNom(list, text, true, false, 1);
                        if (this.IsNouvelleCondition2Execution)
                        {
                            // Zone1 is added to the taken names first, so Zone2 always gets a
                            // different name from Zone1.
                            list.Add(base.Zone1);
                            base.Zone2 = MyKernel.BI.BI.Helper.NomHelper.NouveauNom(list, text, true, false, 1);
                        }
                    }
                }
            }
#endif
            if (base.Champ != null)
            {
                if (base.IsEnteteValeurDynamique)
                {
                    base.EnteteValeur = base.CalculeValeurAffichage();
                }
            }
            // The formula text is rebuilt only when loading is not deferred.
            if (!base.IsChargementDiffere)
            {
                // With no formula text stored, dynamic text is regenerated. Otherwise a fixed text
                // formula is built from a legacy property, which is also removed from the group.
                if (string.IsNullOrEmpty(base.TexteFormuleTelbeZa.TexteOrigine))
                {
                    if (base.IsTexteDynamique)
                    {
                        MyKernel.BI.Moteur.Generateur.GenerateurTexteFormuleFiltre.GenererTexteFormuleFiltre(this, false);
                    }
                    else
                    {
#if AUTRE_VERSION_REPORT
                        string proprieteAndRemove = groupe.GetProprieteAndRemove(b.dx(-2086348891), string.Empty);
                        string nomFormule = MyKernel.BI.Execution.Formule.Helper.FormuleBIHelper.GetNomFormule(MyKernel.BI.BI.MyEnum.EnumFormule.SansConditionText, base.TexteFormuleTelbeZa.Langue);
                        base.TexteFormuleTelbeZa.SetTexteOrigine(nomFormule + b.dx(-2086348887) + proprieteAndRemove + b.dx(-2086347856), base.TexteFormuleTelbeZa.Langue);
#endif
                    }
                }
                else
                {
                    // Existing dynamic text is regenerated only on a language change, so it
                    // follows the new language.
                    if (args.IsIn(MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs.ChangementLangue) && base.IsTexteDynamique)
                    {
                        MyKernel.BI.Moteur.Generateur.GenerateurTexteFormuleFiltre.GenererTexteFormuleFiltre(this, false);
                    }
                }
            }
            return retourAvecListErreur;
        }
        public override MyKernel.BI.BI.Interface.ICopyable CreerInstance()
        {
            return new FiltreReport();
        }
        public override RetourAvecListErreur Charger(MyPersistance.FW.Persistance.Classe.GroupePersistantDico groupe, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retourAvecListErreur = [];
            // If the base load fails, its errors are returned before any of this class's
            // properties are read.
            RetourAvecListErreur retourAvecListErreur2 = base.Charger(groupe, args, isChargerDepuisGray);
            if (!retourAvecListErreur2.IsOperationReussie)
            {
                return retourAvecListErreur2;
            }
            // Each read takes a current key plus a legacy fallback key with a default value, and
            // removes the entry from the group.
            this.Valeur1ParDefaut = groupe.GetProprieteAndRemove(b.dx(-2086348865), b.dx(-2086348983), string.Empty, null);
            this.ValeursSelectionnableNouvelleInvite1 = groupe.GetProprieteAndRemove(b.dx(-2086348958), b.dx(-2086349050), 0, null);
            this.Valeur2ParDefaut = groupe.GetProprieteAndRemove(b.dx(-2086349040), b.dx(-2086349013), string.Empty, null);
            this.ValeursSelectionnableNouvelleInvite2 = groupe.GetProprieteAndRemove(b.dx(-2086350652), null, 0, null);
            // Must run after the four properties are read, since it rewrites the default values
            // and zones.
            RetourAvecListErreur retourAvecListErreur3 = this.TraiterApresChargement(groupe, args);
            if (!retourAvecListErreur3.IsOperationReussie)
            {
                retourAvecListErreur.AddRange(retourAvecListErreur3);
            }
            return retourAvecListErreur;
        }
        /// <summary>
        /// Only these four properties are written; the other runtime options are not persisted and
        /// get their defaults again on load.
        /// </summary>
        public override void Enregistrer(MyPersistance.FW.Persistance.Classe.GroupePersistantDico groupe, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);
            groupe.AjouterValeur(this.Valeur1ParDefaut, b.dx(-2086348865), string.Empty);
            groupe.AjouterValeur(this.ValeursSelectionnableNouvelleInvite1, b.dx(-2086348958), 0);
            groupe.AjouterValeur(this.Valeur2ParDefaut, b.dx(-2086349040), string.Empty);
            groupe.AjouterValeur(this.ValeursSelectionnableNouvelleInvite2, b.dx(-2086350652), 0);
        }
        public override void Copy(MyKernel.BI.BI.Interface.ICopyable elementACopier, MyKernel.BI.BI.Interface.CopyArgs copyArgs)
        {
            // The base copy runs before the type check, so the base state is already copied when a
            // mismatched type throws.
            base.Copy(elementACopier, copyArgs);
            FiltreReport filtreReport = elementACopier as FiltreReport;
            if (filtreReport == null)
            {
                throw new MyCore.FW.Classe.InterneException(b.dx(-2086347110) + elementACopier.GetType() + b.dx(-2086347166) + base.GetType());
            }
            this.IsNouvelleCondition1Execution = filtreReport.IsNouvelleCondition1Execution;
            this.TitreNouvelleCondition1Execution = filtreReport.TitreNouvelleCondition1Execution;
            this.TypeNouvelleCondition1Execution = filtreReport.TypeNouvelleCondition1Execution;
            this.Valeur1ParDefaut = filtreReport.Valeur1ParDefaut;
            this.ValeursSelectionnableNouvelleInvite1 = filtreReport.ValeursSelectionnableNouvelleInvite1;
            this.IsAfficherValeurTout1 = filtreReport.IsAfficherValeurTout1;
            this.IsAfficherValeurVide1 = filtreReport.IsAfficherValeurVide1;
            this.IsRafraichirAutoInvite1 = filtreReport.IsRafraichirAutoInvite1;
            this.IsNouvelleCondition2Execution = filtreReport.IsNouvelleCondition2Execution;
            this.TitreNouvelleCondition2Execution = filtreReport.TitreNouvelleCondition2Execution;
            this.TypeNouvelleCondition2Execution = filtreReport.TypeNouvelleCondition2Execution;
            this.Valeur2ParDefaut = filtreReport.Valeur2ParDefaut;
            this.ValeursSelectionnableNouvelleInvite2 = filtreReport.ValeursSelectionnableNouvelleInvite2;
            this.IsAfficherValeurTout2 = filtreReport.IsAfficherValeurTout2;
            this.IsAfficherValeurVide2 = filtreReport.IsAfficherValeurVide2;
            this.IsRafraichirAutoInvite2 = filtreReport.IsRafraichirAutoInvite2;
        }
        /// <summary>
        /// These defaults must match the ValeurParDefaut values given in the property attributes.
        /// </summary>
        protected override void Initialiser()
        {
            base.Initialiser();
            this.IsNouvelleCondition1Execution = false;
            this.TitreNouvelleCondition1Execution = string.Empty;
            this.TypeNouvelleCondition1Execution = MyBuilder.BI.BI.MyEnum.EnumCreationNouvelleConditionFiltre.ListeDeroulante;
            this.Valeur1ParDefaut = string.Empty;
            this.ValeursSelectionnableNouvelleInvite1 = 0;
            this.IsAfficherValeurTout1 = true;
            this.IsAfficherValeurVide1 = true;
            this.IsRafraichirAutoInvite1 = true;
            this.IsNouvelleCondition2Execution = false;
            this.TitreNouvelleCondition2Execution = string.Empty;
            this.TypeNouvelleCondition2Execution = MyBuilder.BI.BI.MyEnum.EnumCreationNouvelleConditionFiltre.ListeDeroulante;
            this.Valeur2ParDefaut = string.Empty;
            this.ValeursSelectionnableNouvelleInvite2 = 0;
            this.IsAfficherValeurTout2 = true;
            this.IsAfficherValeurVide2 = true;
            this.IsRafraichirAutoInvite2 = true;
        }
        public override string Cle
        {
            get
            {
                return b.dx(-2086350632);
            }
        }
    }
}
