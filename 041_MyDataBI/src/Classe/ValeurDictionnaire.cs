/*
 * Describes one entry of a project dictionary, keyed by Clef, with an activity flag, a
 * qualification, a data type, a display mask, a description and a label. Initialiser sets every
 * property to its default and runs both in the constructor and at the start of Charger. Charger
 * reads each property from a GroupePersistantDico under an "Actif"-prefixed name, plus a second
 * name matching the attribute's CleGray where one exists, and then lets PostCharger replace the
 * mask. Enregistrer writes back the same names with the same defaults. Copy takes the values of
 * another instance and copies its mask into the existing Masque object.
 */
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyCore.FW.Interface;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;


namespace MyData.BI.Classe
{
    [ClasseAutomatized(Cle = "DicoValue", HasPostCharger = true)]
    public sealed class ValeurDictionnaire : IMyKeyedItem<string>, ICopyable, IEnregistrable
    {
        #region Constructeur

        public ValeurDictionnaire()
        {
            Initialiser();
        }

        #endregion

        #region Proprietes

        private bool m_isActif;

        /// <summary>
        /// Indique si la valeur est active sa vaeur par defaut est true
        /// </summary>
        [ProprieteAutomatized(Cle = "IsActif", ValeurParDefaut = true, TypeDeCopie = EnumCasDeCopie.TypeDeBase)]
        public bool IsActif
        {
            get { return m_isActif; }
            set { m_isActif = value; }
        }

        private string m_cle;

        /// <summary>
        /// Nom de la clé
        /// </summary>
        [ProprieteAutomatized(Cle = "Key", CleGray = "NomSource", ValeurParDefaut = "", TypeDeCopie = EnumCasDeCopie.TypeDeBase)]
        public string Clef
        {
            get { return m_cle; }
            set
            {
                m_cle = value;
            }
        }

        private EnumQualification m_qualification;

        /// <summary>
        /// Champs indiquant la qualification du champs par défaut il a pour valeur EnumQualification.Dimension
        /// </summary>
        [ProprieteAutomatized(Cle = "Qualif", CleGray = "Qualification",
            NomFonctionConvertionGrayPink = "Champ.ConvertEnumQualificationGrey", ValeurParDefaut = EnumQualification.Dimension)]
        public EnumQualification Qualification
        {
            get { return m_qualification; }
            set { m_qualification = value; }
        }

        private EnumChamp m_Type;

        /// <summary>
        /// Champs indiquant le type de données, dimension(EnumChamp.STRING, EnumChamp.INTEGER, EnumChamp.context, EnumChamp.FLOAT), par défaut il a pour valeur EnumChamp.String
        /// </summary>
        [ProprieteAutomatized(Cle = "Type", CleGray = "TypeChamp",
            NomFonctionConvertionGrayPink = "EnumChampHelper.ConvertirStringChampTypeGray", ValeurParDefaut = EnumChamp.Texte)]
        public EnumChamp Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        private MasqueAffichage m_masque;

        /// <summary>
        /// Masque d'affichage du champ
        /// </summary>
        [ProprieteAutomatized(Cle = "FieldMask", ValeurParDefaut = "$FabriqueMasqueAffichage.CreerMasque(EnumMasqueAffichage.MasqueStandard)$",
            TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public MasqueAffichage Masque
        {
            get { return m_masque; }
            set { m_masque = value; }
        }

        private string m_description;
        /// <summary>
        /// La description du champ
        /// </summary>
        [ProprieteAutomatized(Cle = "Description", ValeurParDefaut = "", IsAvecRetourChariot = true)]
        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        private string m_libelle;
        /// <summary>
        /// Libellé du champ de la source;
        /// </summary>
        [ProprieteAutomatized(Cle = "Label", CleGray = "Nom", ValeurParDefaut = "")]
        public string Libelle
        {
            get { return m_libelle; }
            set { m_libelle = value; }
        }

        #endregion

        #region Methodes de IKeyItem

        /// <summary>
        /// Retourne la clé de l'élément
        /// </summary>
        /// <returns></returns>
        public string GetKey()
        {
            // ImporterValeursDico relies on this key to skip entries already in the dictionary, so
            // two values with the same Clef count as duplicates.
            return Clef;
        }
        #endregion

        #region Methodes Privees

        /// <summary>
        /// Keeps the mask loaded by Charger unless
        /// Champ.AffecterMasqueAffichageCompatibiliteAscendante, reading the same group, returns a
        /// non-null mask, which then replaces it. The result returned has nothing added.
        /// </summary>
        private RetourAvecListErreur PostCharger(GroupePersistantDico groupe)
        {
            Masque =
                Champ.AffecterMasqueAffichageCompatibiliteAscendante(groupe)
                ?? Masque;

            return new RetourAvecListErreur();
        }
        #endregion

        #region Methodes de ISerialisable

        public ICopyable CreerInstance()
        {
            return new ValeurDictionnaire();
        }
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Resets every property first. Above all, this creates a new standard Masque, which
            // the mask load below fills.
            Initialiser();
            RetourAvecListErreur retour = new RetourAvecListErreur();
            // Each read passes the stored name, an alternate name equal to the property's CleGray
            // (null where there is none) and a default. The defaults match Initialiser and
            // Enregistrer.
            IsActif = groupe.GetProprieteAndRemove("ActifIsActif", null, true);
            Clef = groupe.GetProprieteAndRemove("ActifKey", "NomSource", string.Empty);
            // Qualification and Type pass the same converter that NomFonctionConvertionGrayPink
            // names on their attributes.
            Qualification = groupe.GetProprieteAndRemove("ActifQualif", "Qualification", EnumQualification.Dimension,
                Champ.ConvertEnumQualificationGrey);
            Type = groupe.GetProprieteAndRemove(
                "ActifType",
                "TypeChamp",
                EnumChamp.Texte,
                EnumChampHelper.ConvertirStringChampTypeGray);

            // The call's result is not assigned, so the mask is loaded through the Masque object
            // passed in. Masque must not be null at this point.
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Masque, "ActifFieldMask");

            // OterDiese here pairs with AjouterDiese in Enregistrer. Changing one without the
            // other changes what a description looks like after a save and load.
            Description = groupe.GetProprieteAndRemove("ActifDescription", null, String.Empty).OterDiese();
            Libelle = groupe.GetProprieteAndRemove("ActifLabel", "Nom", string.Empty);
            // PostCharger runs after the mask load, so a mask from the compatibility helper
            // overrides the one just loaded.
            RetourAvecListErreur resulatPostCharger = PostCharger(groupe);
            if (!resulatPostCharger.IsOperationReussie)
            {
                retour.AddRange(resulatPostCharger);
            }
            return retour;
        }

        /// <summary>
        /// Writes the names Charger reads, each with the same default. Keep the names and defaults
        /// in step across Initialiser, Charger and Enregistrer.
        /// </summary>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(IsActif, "ActifIsActif", true);
            groupe.AjouterValeur(Clef, "ActifKey", string.Empty);
            groupe.AjouterValeur(Qualification, "ActifQualif", EnumQualification.Dimension);
            groupe.AjouterValeur(Type, "ActifType", EnumChamp.Texte);
            groupe.AjouterIEnregistrable(args, Masque, false, "ActifFieldMask");
            groupe.AjouterValeur(Description.AjouterDiese(), "ActifDescription", string.Empty);
            groupe.AjouterValeur(Libelle, "ActifLabel", string.Empty);
        }

        #region Methodes de ICopyable

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            var valeurDicoSource = elementACopier as ValeurDictionnaire;
            // The type is checked before any assignment, so a wrong source leaves this instance
            // unchanged.
            if (valeurDicoSource == null)
                throw new InterneException(
                    $"L'élément n'est pas de type : {elementACopier.GetType()} mais de type : {GetType()}");
            IsActif = valeurDicoSource.IsActif;
            Clef = valeurDicoSource.Clef;
            Qualification = valeurDicoSource.Qualification;
            Type = valeurDicoSource.Type;
            // The source mask's values are copied into this instance's own Masque, so the two
            // instances keep separate mask objects. Masque must be non-null, which Initialiser
            // ensures unless the setter is given null.
            Masque.Copy(valeurDicoSource.Masque, copyArgs);
            Description = valeurDicoSource.Description;
            Libelle = valeurDicoSource.Libelle;
        }

        #endregion
        #endregion

        #region Methodes de IKeyCollectionable

        private void Initialiser()
        {
            IsActif = true;
            Clef = string.Empty;
            Qualification = EnumQualification.Dimension;
            Type = EnumChamp.Texte;
            Masque = FabriqueMasqueAffichage.CreerMasque(EnumMasqueAffichage.MasqueStandard);
            Description = string.Empty;
            Libelle = string.Empty;
        }

        public string Cle => "DicoValue";
        #endregion
    }
}
