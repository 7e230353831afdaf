/*
 * Holds a BI project that adds two things to the Projet base: a keyed dictionary of
 * ValeurDictionnaire entries and a list of ETL programmes. Loading runs the base Charger first and
 * then fills the dictionary from the same persisted group. SaveDictionnaire writes the dictionary,
 * and Copy copies base state before the dictionary list. The public constructor creates both
 * collections, while the private constructor, which CreerInstance also uses, leaves them unset
 * until another path assigns them. Every programme lookup by identifier searches the same
 * ProgrammesETLs list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyData.BI.Helper;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Helper;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyData.BI.Classe
{
    /// <summary>
    /// Objet représentant le projet en mémoire ou serialisé
    /// </summary>
    [ClasseAutomatized(Cle = "Project", HasPostCharger = true)]
    public partial class ProjetData : Projet, IProjetProgrammation
    {
        #region Constructeurs

        /// <summary> ne pas supprimer, utilisé pour le fichier config.
        /// </summary>
        private ProjetData()
        {
        }

        /// <summary>
        /// Constructeur utilisé pour le créateur de fiche
        /// </summary>
        /// <param name="produit"></param>
        public ProjetData(EnumProduit produit) : base(produit)
        {
            Dictionnaire = new MyKeyedCollection<string, ValeurDictionnaire>();
            m_ProgrammesETLs = new List<ProgrammeEtl>();
        }
        #endregion

        #region Membres de IProjet de BIStudio

        /// <summary>
        /// Clé d'un dictionnaire contenant les valeurs possibles des champs du projet.
        /// </summary>
        private MyKeyedCollection<string, ValeurDictionnaire> m_dictionnaire;

        /// <summary>
        /// Clé d'un dictionnaire contenant les valeurs possibles des champs du projet.
        /// </summary>
        [ProprieteAutomatized(Cle = "Dictionary", IsPersistant = false, IsInitialiser = false, TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public MyKeyedCollection<string, ValeurDictionnaire> Dictionnaire
        {
            get { return m_dictionnaire; }
            private set { m_dictionnaire = value; }
        }

        /// <summary>
        /// Merges entries by key without overwriting. An entry whose GetKey is already present is
        /// skipped, and among duplicates in the input the first one wins. Example: the dictionary
        /// holds key A and the input has keys A, B, B; only the first B is added.
        /// </summary>
        public void ImporterValeursDico(IEnumerable<ValeurDictionnaire> values)
        {
            foreach (ValeurDictionnaire import in values)
                if (!Dictionnaire.Contains(import.GetKey()))
                    Dictionnaire.Add(import);
        }

        internal void SaveDictionnaire(GroupePersistantDico groupe)
        {
            // The "Dictionary" name must match the one ChargerValeursDico reads, so that saved
            // entries are found again on load.
            groupe.AjouterFromList(EnumEnregistrerArgs.ModeProjet, Dictionnaire, "Dictionary");
        }
        #endregion

        #region Membres de IProjetProgrammation

        private bool m_isProgrammationsETLsCharged;

        public bool IsProgrammationsETLsCharged
        {
            get => m_isProgrammationsETLsCharged;
            set => m_isProgrammationsETLsCharged = value;
        }

        private readonly List<ProgrammeEtl> m_ProgrammesETLs;
        public List<ProgrammeEtl> ProgrammesETLs => m_ProgrammesETLs;

        /// <summary>
        /// The type argument is never read. It only makes the compiler pick this overload over the
        /// IProgrammable one, and both search ProgrammesETLs.
        /// </summary>
        public ProgrammeEtl GetByIdentifiant(string id, ProgrammeEtl type)
        {
            return ProgrammesETLs.GetByIdentifiant(id);
        }

        public string GetPrefixeIdentifiant(ProgrammeEtl type)
        {
            // Returns the enum member name, so ETL programmes get a different prefix from the
            // "Donnees" one returned for IProgrammable.
            return EnumTypeProgramme.ETL.ToString();
        }

        public IEnumerable<string> RecuperNomsIndexProjet()
        {
            // Flattens the NomIndex of every field of every model yielded by EnumererArbreModele,
            // lazily and without removing duplicates.
            return this.EnumererArbreModele().SelectMany(m => m.Champs.Select(c => c.NomIndex));
        }

        public IEnumerable<ProgrammeEtl> GetProgrammesETLsExtension(string cleProduit)
        {
            return ProgrammesETLs.FiltrerElementsExtension(cleProduit);
        }
        #endregion

        #region Membres de IProjetProgrammation données

        public virtual IProgrammable GetByIdentifiant(string id, IProgrammable type)
        {
            return ProgrammesETLs.GetByIdentifiant(id);
        }

        public string GetPrefixeIdentifiant(IProgrammable type)
        {
            return "Donnees";
        }
        #endregion

        #region Methodes privees
        private RetourAvecListErreur ChargerValeursDico(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Replaces the whole collection with what the group holds under "Dictionary", starting
            // each entry from a new ValeurDictionnaire. The result returned is a fresh
            // RetourAvecListErreur with nothing added.
            Dictionnaire = groupe.GetListAndRemove<string, ValeurDictionnaire>(
               isChargerDepuisGray,
               args,
               "Dictionary",
               null,
               x => new ValeurDictionnaire());

            return new RetourAvecListErreur();
        }

        #endregion

        #region Methodes
        public override ICopyable CreerInstance()
        {
            return new ProjetData();
        }

        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = new RetourAvecListErreur();
            // Base state is loaded first. If it fails, its result is returned at once and the
            // dictionary is not read.
            var res = base.Charger(groupe, args, isChargerDepuisGray);
            if (!res.IsOperationReussie)
            {
                return res;
            }
            RetourAvecListErreur resultValeursDico = ChargerValeursDico(groupe, args, isChargerDepuisGray);
            if (!resultValeursDico.IsOperationReussie)
            {
                retour.AddRange(resultValeursDico);
            }

            // When the base load succeeds, the returned result carries only dictionary errors; the
            // base result itself is not passed on.
            return retour;
        }

        #endregion

        #region Methodes de IKeyCollectionable

        public override string Cle => "BiProject";

        #endregion

        #region Methodes de ICopyable
        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // Base state is copied before the type check, so a source that is not a ProjetData has
            // its base part copied and then the exception is thrown.
            base.Copy(elementACopier, copyArgs);
            var projetSource = elementACopier as ProjetData;
            if (projetSource == null)
                throw new InterneException($"L'élément n'est pas de type : {elementACopier.GetType()} mais de type : {GetType()}");
            Cloneur.CopyList(Dictionnaire, projetSource.Dictionnaire, copyArgs);
        }
        #endregion
    }
}
