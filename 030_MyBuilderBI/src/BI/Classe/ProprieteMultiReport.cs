/*
 * Holds the links (Liaison) between the sub-reports of a multi-report and loads, saves and copies
 * them for its owning report m_Report. Charger first reads the stored links, then turns any stored
 * joins (Jointure) into new links. Joins that share a field are chained into one link by a
 * recursive walk. Each new link also adds "is filled" filters to a new AND group in the report's
 * where filter, and report fields that used a joined field are pointed at the link's field. Copy
 * copies the links and then rebinds each detail to this report's sub-report with the same
 * identifier.
 */
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Metadata;
using MyKernel.BI.Moteur.Generateur;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Stocke les propriétés d'un multi report dans le fichier répor.
    /// </summary>
    [ClasseAutomatized(Cle = "", HasPostCharger = true, HasPostCopy = true)]
    public sealed partial class ProprieteMultiReport : ICopyable, IEnregistrable
    {
        #region Attributes

        /// <summary>
        /// Backing field for Liaisons; it is replaced by a new empty list on construction and at
        /// the start of every Charger.
        /// </summary>
        private List<Liaison> _m_LienReport;
        #endregion

        #region Constructeur


        /// <summary>
        /// Constructeur pour la désérialisation.
        /// </summary>
        private ProprieteMultiReport()
        {
            // Ensures Liaisons is non-null even for instances built by CreerInstance, which sets
            // no report.
            v_InitialiserAttributs();
        }

        /// <summary>
        /// Constructeur par défaut.
        /// </summary>
        /// <param name="report">Report.</param>
        internal ProprieteMultiReport(ReportExecutableBase report)
            : this()
        {
            // Every load and rebind step reads m_Report: its sub-report list, model, filters and
            // fields.
            m_Report = report;
        }

        #endregion

        #region Accesseurs

        /// <summary>
        /// Liste des liaisons entre les différents sous reports.
        /// </summary>
        [ProprieteAutomatized(Cle = "Links", CleGray = "ConsolidationLinks", ValeurParDefaut = "$c => new Liaison(_Report, _Report.Modele)$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<Liaison> Liaisons
        {
            get
            {
                return _m_LienReport;
            }
            private set
            {
                _m_LienReport = value;
            }
        }
        #endregion

        #region Méthodes de chargement
        /// <summary>
        /// Builds one persisted join: for each side it finds the sub-report by name in
        /// m_Report.SousReportList, then the field in that sub-report by SQL name. A side with
        /// neither key stays null; a report that is not multi-report yields an empty Jointure.
        /// </summary>
        private Jointure v_Charger(GroupePersistantDico  groupePersistant)
        {
            if (!m_Report.IsMultiReport)
            {
                return new Jointure();              
            }

            var champ1 = (Champ) null;
            if (groupePersistant.Contains(MyBuilderResource.GroupePersistant_Report) || groupePersistant.Contains(MyBuilderResource.GroupePersistant_IdChamp))
            {
                var report1 = NomHelper.GetByNom(m_Report.SousReportList, ((ProprieteString) groupePersistant[MyBuilderResource.GroupePersistant_Report]).Valeur);
                var str1 = ((ProprieteString) groupePersistant[MyBuilderResource.GroupePersistant_IdChamp]).Valeur;
                champ1 = NomSQLHelper.GetByNomSQL((report1.GetChampsReport(false, true, false)), str1);
            }
            var champ2 = (Champ) null;
            if (groupePersistant.Contains(MyBuilderResource.GroupePersistant_Report2) || groupePersistant.Contains(MyBuilderResource.GroupePersistant_IdChamp2))
            {
                var report2 = NomHelper.GetByNom(m_Report.SousReportList, ((ProprieteString) groupePersistant[MyBuilderResource.GroupePersistant_Report2]).Valeur);
                var str2 = ((ProprieteString) groupePersistant[MyBuilderResource.GroupePersistant_IdChamp2]).Valeur;
                champ2 = NomSQLHelper.GetByNomSQL((report2.GetChampsReport(false, true, false)), str2);
            }

            var jointure = new Jointure(champ1, champ2);
            // The join is owned by the report's model rather than by either sub-report.
            jointure.ChangerOwner(m_Report.Modele);
            return jointure;
        }

        /// <summary>
        /// Returns a filter name not yet used as a field name by any Filtre in the group: the
        /// report prefix, the group identifier and the default filter identifier, then a counter
        /// from 2 if needed. Example: with base name B, if B and B2 are taken, the loop tries B,
        /// B2, B3 and returns B3.
        /// </summary>
        private string v_ObtenirNomFiltreMultiReport(FiltreGroupe filtreMR)
        {
            string str1;
            var @int = 0;
            var str2 = m_Report.GetPrefixeIdentifiant((MyKernel.BI.BI.Classe.FiltreBase)null) + filtreMR.Identifiant + MyKernel.BI.BI.Classe.Filtre.IdentifiantParDefaut;
            // The first pass (counter 1) tries the base name without a suffix.
            do
            {
                ++@int;
                str1 = str2;
                if (@int != 1)
                    str1 = str1 + @int;
            }
            while (filtreMR.Enumerer().FirstOrDefault((i => (i as MyKernel.BI.BI.Classe.Filtre)?.Champ?.Nom == str1)) != null);

            return str1;
        }

        /// <summary>
        /// Seeds one detail without a field for every sub-report, then attaches the join's two
        /// fields, so the link lists each sub-report once.
        /// </summary>
        private void v_GererLiaisonDetail(Liaison liaison, Jointure jointure)
        {
            foreach (var sousReport in m_Report.SousReportList)
            {
                liaison.LiaisonDetails.Add(new LiaisonDetail(sousReport));
            }

            v_GererLiaisonDetail(liaison, jointure.Champ1 as Champ);

            v_GererLiaisonDetail(liaison, jointure.Champ2 as Champ);

        }

        /// <summary>
        /// A null field is ignored. If a detail already holds a field with the same name, its field
        /// is replaced; otherwise a new detail is added for the field's owning sub-report, found by
        /// name.
        /// </summary>
        private void v_GererLiaisonDetail(Liaison liaison, Champ champ)
        {
            if (champ != null)
            {
                var liaisonDetail = liaison.LiaisonDetails.FirstOrDefault((ld => ld.Champ.Nom == champ.Nom));
                if (liaisonDetail != null)
                {
                    liaisonDetail.Champ = champ;
                    return;
                }

                // The field's owner is cast to ReportExecutableBase, so a field owned by anything
                // else throws InvalidCastException here.
                liaison.LiaisonDetails.Add(new LiaisonDetail(NomHelper.GetByNomOrDefault(m_Report.SousReportList, ((ReportExecutableBase)champ.Owner).Nom), champ));
            }
        }

        /// <summary>
        /// Recursive chaining: every unmarked join that shares a field (same owner and same field)
        /// with the current join is marked, its other field is added to the link, and the walk
        /// continues from it. Example: joins A–B and B–C both end up in the link started from A–B.
        /// The current join's Champ1 must be non-null; the top-level caller checks it, and
        /// recursive calls only pass joins with both fields.
        /// </summary>
        private void v_GerenLiaison(KeyValuePair<Jointure, bool> jointureAll, Dictionary<Jointure, bool> jointureAChanger, Liaison liaison)
        {
            // Snapshot of the unmarked joins, taken so that marking entries here and in deeper
            // calls does not change the sequence being enumerated.
            var jointureToChanges = jointureAChanger.Where<KeyValuePair<Jointure, bool>>((k => !k.Value)).ToList<KeyValuePair<Jointure, bool>>();
            
            foreach (var jointureAGerer in jointureToChanges)
            {
                IChampOwner IOwnerJointureC1 = jointureAll.Key.Champ1.Owner;
                IChampOwner IOwnerJointureC2 = jointureAll.Key.Champ2 != null ? jointureAll.Key.Champ2.Owner : null;

                // A join missing a side cannot connect to anything, so it is left unmarked.
                if (jointureAGerer.Key.Champ1 == null || jointureAGerer.Key.Champ2 == null)
                {
                    continue;
                }

                IChampOwner IOwnerJointureAG_C1 = jointureAGerer.Key.Champ1.Owner;
                IChampOwner IOwnerJointureAG_C2 = jointureAGerer.Key.Champ2.Owner;

                var hasJointure = false;
                //gestion du 1er champ.
                if (IOwnerJointureC1 == IOwnerJointureAG_C1 && jointureAll.Key.Champ1 == jointureAGerer.Key.Champ1
                    || IOwnerJointureC2 == IOwnerJointureAG_C1 && jointureAll.Key.Champ2 == jointureAGerer.Key.Champ1)
                {
                    // Its first field matches the current join, so its second field is the one new
                    // to the link.
                    jointureAChanger[jointureAGerer.Key] = true;

                    v_GererLiaisonDetail(liaison, jointureAGerer.Key.Champ2 as Champ);
                    hasJointure = true;
                }//gestion du 2eme cham
                else if (IOwnerJointureC2 == IOwnerJointureAG_C2 && jointureAll.Key.Champ2 == jointureAGerer.Key.Champ2
                      || IOwnerJointureC1 == IOwnerJointureAG_C2 && jointureAll.Key.Champ1 == jointureAGerer.Key.Champ2)
                {
                    // Its second field matches the current join, so its first field is the one new
                    // to the link.
                    jointureAChanger[jointureAGerer.Key] = true;

                    v_GererLiaisonDetail(liaison, jointureAGerer.Key.Champ1 as Champ);
                    hasJointure = true;
                }

                if(hasJointure)
                { 
                    // Continues from the matched join so that fields reached through it join the
                    // same link.
                    v_GerenLiaison(jointureAGerer, jointureAChanger, liaison);
                }
            }
        }

        /// <summary>
        /// Turns the persisted joins into links and filters; the filter group is created only when
        /// at least one join was read.
        /// </summary>
        private RetourAvecListErreur v_Charger(GroupePersistantDico groupePersistant, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Reads and removes the join entries, each built by the single-group v_Charger.
            var listeJointure = groupePersistant.GetListAndRemove<Jointure>(isChargerDepuisGray, args, MyBuilderResource.Proprietes_MultiReport_Jointure_Value, null, (x) => v_Charger(x));

            
            if(listeJointure.Any())
            {
                // One AND group per load, with a generated identifier, holds every "is filled"
                // filter produced below.
                var groupeReport = new FiltreGroupe(m_Report.GenererIdentifiant<FiltreBase>(false, MyKernel.BI.BI.Classe.Filtre.IdentifiantParDefaut), m_Report.FiltreWhere)
                {
                    Operateur = EnumOperateurLogique.And
                };

                m_Report.FiltreWhere.Liste.Add(groupeReport);

                // Every join starts unmarked; the chaining walk marks those it absorbs.
                var listeIsUse = new Dictionary<Jointure, bool>();
                foreach (var jointure in listeJointure)
                {
                    listeIsUse.Add(jointure, false);
                }

                foreach (var itemJointureAll in listeIsUse.ToList())
                {

                    if (!itemJointureAll.Value)
                    {
                        listeIsUse[itemJointureAll.Key] = true;


                        // A join without a first field produces no link and no filter.
                        if (itemJointureAll.Key.Champ1 != null)
                        {
                            // The link is named after the source of the join's first field.
                            var liaison = new Liaison(m_Report, m_Report.Modele) { Nom = ((Champ)itemJointureAll.Key.Champ1).ChampSource.Nom };
                            v_GererLiaisonDetail(liaison, itemJointureAll.Key);
                            v_GerenLiaison(itemJointureAll, listeIsUse, liaison);
                            Liaisons.Add(liaison);
                            // Left and simple joins require the first field to be filled; right
                            // and simple joins require the second. Example: a simple join adds two
                            // filters, named B and B2, because the first is added to the group
                            // before the second name is computed.
                            if (itemJointureAll.Key.Type == EnumJointure.Gauche || itemJointureAll.Key.Type == EnumJointure.Simple)
                            {
                                var filtre1 = new FiltreReport(m_Report, v_ObtenirNomFiltreMultiReport(groupeReport),groupeReport)
                                {
                                    Champ = (Champ)itemJointureAll.Key.Champ1,
                                    Operateur = EnumOperateur.EstRenseigne,
                                };
                                // The header value, the label and the formula text are computed
                                // only after Champ and Operateur are set, since they depend on
                                // both.
                                filtre1.EnteteValeur = filtre1.CalculeValeurAffichage();
                                filtre1.EnteteLibelle = filtre1.CalculerEnteteLibelle();
                                GenerateurTexteFormuleFiltre.GenererTexteFormuleFiltre(filtre1, false);
                                groupeReport.Liste.Add(filtre1);
                            }
                            if (itemJointureAll.Key.Type == EnumJointure.Droite || itemJointureAll.Key.Type == EnumJointure.Simple)
                            {
                                var filtre2 = new FiltreReport(m_Report, v_ObtenirNomFiltreMultiReport(groupeReport), groupeReport)
                                {
                                    Champ = (Champ)itemJointureAll.Key.Champ2,
                                    Operateur = EnumOperateur.EstRenseigne,
                                };
                                filtre2.EnteteValeur = filtre2.CalculeValeurAffichage();
                                filtre2.EnteteLibelle = filtre2.CalculerEnteteLibelle();
                                GenerateurTexteFormuleFiltre.GenererTexteFormuleFiltre(filtre2, false);
                                groupeReport.Liste.Add(filtre2);
                            }

                            foreach (var liaisonDetail in liaison.LiaisonDetails)
                            {
                                if (liaisonDetail.Champ != null)
                                {
                                    // Report fields whose source is a field joined in this link
                                    // are redirected to the link's own field.
                                    foreach (var champReport in m_Report.GetChampsReport(true, true, false).Where((cr) => cr.ChampSource == liaisonDetail.Champ))
                                    {
                                        champReport.ChampSource = liaison.GetChamp();
                                    }
                                }
                            }

                        }

                    }
                }


            }        

            // Initialises the field of every link, both the stored ones and those just built from
            // joins.
            Liaisons.ForEach((i => i.InitChamp()));
            return new RetourAvecListErreur();
        }

        /// <summary>
        /// Rebinds each detail that has a report to the sub-report of m_Report with the same
        /// Identifiant; details without a report are skipped.
        /// </summary>
        private void v_RechargerReportInLiaison()
        {
            foreach (var l in Liaisons)
            {
                foreach (var detail in l.LiaisonDetails)
                {
                    if(detail.Report != null)
                    {
                        var rep_New = IdentifiableHelper.GetByIdentifiant(m_Report.SousReportList, detail.Report.Identifiant);
                        detail.PreCharger(rep_New);
                    }
                }
            }
        }
        #endregion

        #region Methodes 'ICopyable'

        /// <summary>
        /// Créer une nouvelle instance de cet objet.
        /// </summary>
        /// <returns>La nouvelle instance.</returns>
        public ICopyable CreerInstance()
        {
            return new ProprieteMultiReport();
        }

        /// <summary>
        /// Charge le groupe persistant.
        /// </summary>
        /// <param name="groupe">Groupe.</param>
        /// <param name="args">Paramètres.</param>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Resets the list, so loading twice does not add links on top of earlier ones.
            v_InitialiserAttributs();

            var retour = new RetourAvecListErreur();

            // Stored links are loaded first, each created against the current report and model;
            // the links built from joins are appended after them.
            retour.AddRange(groupe.GetListAndRemove<Liaison>(Liaisons, isChargerDepuisGray, args, MyBuilderResource.Proprietes_SousReport_Value, MyBuilderResource.Proprietes_SousReport_Value, (g => new Liaison(m_Report, m_Report.Modele))));

            var retourJointure = v_Charger(groupe, args, isChargerDepuisGray);
            // Only a failed join conversion adds its errors to the result.
            if (!retourJointure.IsOperationReussie)
            {
                retour.AddRange(retourJointure);
            }

            return retour;
        }

        /// <summary>
        /// Enregistre le groupe persistant.
        /// </summary>
        /// <param name="groupe">Groupe.</param>
        /// <param name="args">Paramètres.</param>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // Only the links are written; joins converted at load are not written back as joins,
            // so the next save stores them as links.
            groupe.AjouterFromList(args, Liaisons, MyBuilderResource.Proprietes_SousReport_Value);
        }

        /// <summary>
        /// Effectue une copie sur l'élément spécifié.
        /// </summary>
        /// <param name="elementACopier">Element.</param>
        /// <param name="copyArgs">Parametres.</param>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // The source must be another ProprieteMultiReport, otherwise an InterneException is
            // thrown.
            var prop = elementACopier as ProprieteMultiReport;
            if (prop == null)
            {
                throw new InterneException(BIResource.MemberIsNotOfCorrectType(elementACopier.GetType(), GetType()));
            }

            //Copies de la proprités Liaison
            Cloneur.CopyList(Liaisons, prop.Liaisons, copyArgs);

            // Must follow the list copy, because the copied details are what get rebound to this
            // report's sub-reports.
            v_RechargerReportInLiaison();
        }
        private void v_InitialiserAttributs()
        {
            Liaisons = new List<Liaison>();
        }
        #endregion

        #region Méthode 'ICleAssociation'

        /// <summary>
        /// Clé d'association.
        /// </summary>
        public string Cle
        {
            get
            {
                // Always empty, matching the empty Cle given in the class attribute.
                return string.Empty;
            }
        }

        #endregion
    }
}
