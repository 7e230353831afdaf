using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Moteur.MyEnum;

using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;


namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Champ de consolidation dans un modèle
    /// </summary>
    [DebuggerDisplay("Nom = {Nom}, Id = {Identifiant}")]
    [ClasseAutomatized(Cle = "FieldConso", HasPostCharger = true, HasPostEnregistrer = true)]
    public sealed class ChampConso : Champ
    {
        #region Attributs

        private List<Champ> _champSources;
        /// <summary>
        /// Champs sources de la consolidation
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<Champ> ChampSources { get { return _champSources; } private set { _champSources = value; } }

        private bool _hasSurchargeChampsSource;
        /// <summary>
        /// Indique si le champ à le droit de surcharer la liste des sources depuis 
        /// la table: suite à l'heritage de table ou à l'import d'un modèle
        /// </summary>		
        public bool HasSurchargeChampsSource { get { return _hasSurchargeChampsSource; } set { _hasSurchargeChampsSource = value; } }

        #endregion



        #region Constructeur


        private ChampConso()
        {

        }

        public ChampConso(IChampOwner owner) : base(owner)
        {

        }

        public ChampConso(string identifiant, string nomSQL, string nomChamp, ChampGroupe parent, IChampOwner owner)
            : base(identifiant, nomSQL, nomChamp, parent, owner)
        {

        }

        #endregion

        #region Properties

        /// <summary>
        /// A consolidation field with no source fields is reported as transformed.
        /// </summary>
        public override bool IsTransformed => ChampSources.Count == 0;

        #endregion


        #region Methods

        /// <summary>
        /// Remplie les champs utilisés
        /// </summary>
        /// <param name="champs"></param>		
        protected override void InterneRemplirChampUtilise(ICollection<Champ> champs, IChampOwner generateur, bool isRecursif)
        {

            // Without sources it behaves like a plain field; with sources only the sources are
            // added and the base handling is skipped.
            if (!ChampSources.Any())
            {
                base.InterneRemplirChampUtilise(champs, generateur, isRecursif);
                return;
            }

            //On ajoute les champ sources

            champs.AddRange(ChampSources);
        }

        /// <summary>
        /// Rempli la liste de champs
        /// </summary>
        /// <param name="champsFinaux"></param>
        /// <param name="champs"></param>
        internal override void IntRemplirChampV5(List<Champ> champsFinaux, List<Champ> champs, bool isRecursif)
        {
            if (!ChampSources.Any())
            {
                base.IntRemplirChampV5(champsFinaux, champs, isRecursif);
                return;
            }
            else
            {
                // Sources are added themselves and are then asked to add their own dependencies
                // recursively.
                champsFinaux.AddRange(ChampSources);
                foreach (Champ champ in ChampSources)
                {
                    champ.IntRemplirChampV5(champsFinaux, champs, isRecursif);
                }
            }
        }

        /// <summary>
        /// Indique si le champ est compatible SQL
        /// </summary>
        /// <param name="execution"></param>
        /// <returns></returns>
        public override bool IsCompatibleSQL(EnumTypeExecution execution, bool isTraductionSQLPossible)
        {
            // Only when the element source is the source fields does SQL compatibility depend on
            // them; All returns true on an empty source list.
            if (GestionnaireElementSourceChampHelper.RetrouverElementSource(this, execution) == EnumElementSource.ChampSource)
            {
                return ChampSources.All(c => c.IsCompatibleSQL(execution, isTraductionSQLPossible));
            }
            else
            {
                return base.IsCompatibleSQL(execution, isTraductionSQLPossible);
            }
        }

        /// <summary>
        /// Enregistrer les champs sources
        /// </summary>
        /// <param name="groupe"></param>
        internal void EnregistrerChampSource(GroupePersistantDico groupe)
        {
            // Each source is written as the table alias plus the field identifier, which is the
            // pair the loader resolves against the model tables. The cast to Table throws if a
            // source is owned by anything else.
            GroupePersistantList liste = groupe.AjouterGroupeList(StringCatalog.arw(-2049172990), ChampSources.Count);
            foreach (Champ champ in ChampSources)
            {
                var groupeChamp = liste.AjouterGroupe(StringCatalog.arw(-2049172937));
                groupeChamp.AjouterValeur(((Table)champ.Owner).Alias, StringCatalog.arw(-2049173176));
                groupeChamp.AjouterValeur(champ.Identifiant, StringCatalog.arw(-2049173237));
            }
        }

        /// <summary>
        /// Lit champ source
        /// </summary>
        /// <param name="groupe"></param>
        internal void ChargerSourcesDepuisGroupe(GroupePersistantDico groupe)
        {

            Modele modele = Owner as Modele;
            // Sources are only resolved for a model of local origin; in any other case the list
            // stays empty and ChampSource is not set.
            if (modele == null || modele.Origine != EnumOrigineModele.Local)
            {
                return;
            }

            GroupePersistantList listeChampSource = (GroupePersistantList)groupe.GetGroupeListAndRemove(StringCatalog.arw(-2049172990), StringCatalog.arw(-2049172955));
            if (listeChampSource != null)
            {
                //On recupere la liste des identifiants
                foreach (GroupePersistantDico groupeChamp in listeChampSource.OfType<GroupePersistantDico>())
                {
                    Champ source = null;

                    // Three saved formats are tried in order: alias plus identifier, table
                    // identifier plus field identifier, then identifier alone. Only the first
                    // format that matches is read for each entry.
                    if (groupeChamp.Contains(StringCatalog.arw(-2049173164)) && groupeChamp.Contains(StringCatalog.arw(-2049173151)))
                    {
                        //Commence en Alpha 107, ce format devrait être utilisé pour arreter de perdre la résolution des alias
                        //sur les multi table avec héritage en cours de route d'un modèle
                        string alias = groupeChamp.GetProprieteAndRemove(StringCatalog.arw(-2049173164), (string)null);
						string identifiantChampSource = groupeChamp.GetProprieteAndRemove(StringCatalog.arw(-2049173151), (string)null);
						source = GestionnaireHelper.RecupererChampParAliasEtIdChampDsMDL(modele, alias, identifiantChampSource);
                        
                    }
                    else if (groupeChamp.Contains(StringCatalog.arw(-2049173176)) && groupeChamp.Contains(StringCatalog.arw(-2049173237)))
                    {
                        //On recupère depuis l'identifiant du modèle: Anciennement, l'entête ne donnait que l'identifiant du champ source
                        //Ce qui ne fonctionnait pas avec des multi tables
                        string identifiantTable = groupeChamp.GetProprieteAndRemove(StringCatalog.arw(-2049173176), (string)null, null);
                        string identifiantChampSource = groupeChamp.GetProprieteAndRemove(StringCatalog.arw(-2049173237), (string)null, null);
                        // An unknown table leaves the source null, and that entry is skipped.
                        Table table = modele.GetTable(identifiantTable); //Au cas où les tables soient dans le modèle

                        if (table != null)
                        {
                            source = table.GetChampByIdentifiant<Champ>(identifiantChampSource);
                        }

                    }
                    // INFO : Ne sera bientôt plus utilisé mais laissé ici pour être sur et éviter des régréssions
                    else if (groupeChamp.Contains(StringCatalog.arw(-2049175324)))
                    {
                        source = GestionnaireChampHelper.GetChampSourceByIdentifiant<Champ>(
                            Owner, groupeChamp.GetProprieteAndRemove(StringCatalog.arw(-2049175324), (string)null));
                    }

                    // Sources that cannot be resolved are dropped without any error being
                    // reported.
                    if (source != null)
                    {
                        ChampSources.Add(source);
                    }
                }
            }
            // The first source, or null when there is none, becomes the single ChampSource of the
            // base field.
            ChampSource = ChampSources.FirstOrDefault();
        }

        /// <summary>
        /// Définit la taille en tenant compte du plus grand champ source
        /// </summary>
        public void SetTailleMax()
        {
            // Boolean sources are ignored. If no source remains, MaxBy returns null and the next
            // line throws.
            var champ = ChampSources.Where(c => c.Type != MyEnum.EnumChamp.Booleen).MaxBy(c => c.Taille);

            this.Taille = champ.Taille;
        }

        #region Champs de traduction

        /// <summary>
        /// Vérifie que le chargement est normal
        /// </summary>
        /// <param name="groupe"></param>
        private RetourAvecListErreur InterneControlerCharger(GroupePersistantDico groupe)
        {
            //On assigne les champs sources depuis les identifiants V1
            ChargerSourcesDepuisGroupe(groupe);

            //Il peut y avoir n'importe quoi ici
            return new RetourAvecListErreur();
        }
        #endregion

        /// <summary>
        /// Enregistre les champs sources
        /// </summary>
        /// <param name="groupe"></param>
        private void InterneEnregistrerChampSource(GroupePersistantDico groupe)
        {
            //On enregistre les identifiants des champs sources du champ      
            EnregistrerChampSource(groupe);
        }
        #endregion
        #region Tradition
        /// <summary>
        /// Crée une instance du champ
        /// </summary>
        /// <returns></returns>
        public override ICopyable CreerInstance()
        {
            // Uses the private constructor; the base constructor runs Initialiser, so ChampSources
            // is never null.
            return new ChampConso();
        }

        /// <summary>
        /// Charge le chap depuis une sauvegarde
        /// </summary>
        /// <param name="groupe"></param>
        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur rExn = new RetourAvecListErreur();

            RetourAvecListErreur rExnCharger = base.Charger(groupe, args, isChargerDepuisGray);

            // Sources are resolved only if the base load succeeded; on failure the base result is
            // returned as it is.
            if (!rExnCharger.IsOperationReussie)
            {
                return rExnCharger;
            }
            else
            {
                RetourAvecListErreur rExnControleCharger = InterneControlerCharger(groupe);
                if (!rExnControleCharger.IsOperationReussie)
                {
                    rExn.AddRange(rExnControleCharger);
                }

                return rExn;
            }
        }
        /// <summary>
        /// Sauvegarde le champ
        /// </summary>
        /// <param name="groupe"></param>
        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);
            InterneEnregistrerChampSource(groupe);
        }


        /// <summary>
        /// Copie un objet ICopyable dans au sein de la classe
        /// </summary>
        /// <param name="elementACopier"></param>
        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // The base copy runs first and already throws for a type that is not a ChampBase; this
            // check narrows it to ChampConso.
            base.Copy(elementACopier, copyArgs);

            ChampConso champ = elementACopier as ChampConso;
            if (champ == null)
            {
                throw new InterneException(StringCatalog.arw(-2049177044) + elementACopier.GetType() + StringCatalog.arw(-2049176684) + GetType());
            }

            Cloneur.CopyList(ChampSources, champ.ChampSources, copyArgs);
        }


        protected override void Initialiser()
        {
            base.Initialiser();
            // Created here so that both construction and each reload start with an empty source
            // list.
            ChampSources = new List<Champ>();
        }

        /// <summary>
        /// Retourne la clé
        /// </summary>
        public override string Cle => StringCatalog.arw(-2049172515);


        #endregion
    }
}
