using MyBuilder.Engine.MyEnum;
using System;
using MyBuilder.BI.BI.MyEnum;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// La classe permet de stocker les options de calcul et d'affichage d'un tableau croisé
    /// </summary>
    [ClasseAutomatized(Cle = "PropertyCrossedTable", HasPreCharger = true)]
    public sealed partial class ProprieteTableauCroise : ICopyable, IEnregistrable
    {
        public string Cle => PROP_CLE;

        #region Attributs

        private bool isAfficheLibelleLigne;
        private bool isAfficheLibelleColonne;
        private bool isAfficheLibelleIndicateur;
        private bool isPositionIndicateurAmont;
        private bool isFusion;

        private bool isFixerLigne;
        private bool isFixerColonne;
        private EnumPositionElement sparklineLigne;
        private EnumPositionElement sparklineColonne;
        #endregion Attributs

        #region Constructeurs
        internal ProprieteTableauCroise()
        {
            Initialiser();
        }
        #endregion Constructeurs

        #region API publiques

        /// <summary>
        /// Récupère ou définit si le libellé de ligne doit etre affiché
        /// </summary>
        [ProprieteAutomatized(Cle = "IsShowRowLabel", CleGray = "IsAfficheLibelleLigne", ValeurParDefaut = false)]
        public bool IsAfficheLibelleLigne
        {
            get { return isAfficheLibelleLigne; }
            set { isAfficheLibelleLigne = value; }
        }

        /// <summary>
        /// Récupère ou définit si le libellé de colonne doit etre affiché
        /// </summary>
        [ProprieteAutomatized(Cle = "IsShowColumnLabel", CleGray = "IsAfficheLibelleColonne", ValeurParDefaut = false)]
        public bool IsAfficheLibelleColonne
        {
            get { return isAfficheLibelleColonne; }
            set { isAfficheLibelleColonne = value; }
        }

        /// <summary>
        /// Récupère ou définit si le libellé des indicateurs de colonne doit etre affiché
        /// </summary>
        [ProprieteAutomatized(Cle = "IsShowIndicatorLabel", CleGray = "IsAfficheLibelleIndicateur", ValeurParDefaut = true)]
        public bool IsAfficheLibelleIndicateur
        {
            get { return isAfficheLibelleIndicateur; }
            set { isAfficheLibelleIndicateur = value; }
        }

        /// <summary>
        /// Récupère ou définit si la position des indicateurs de colonne doit etre en amont ou en aval des dimensions de colonne
        /// </summary>
        [ProprieteAutomatized(Cle = "IsAmountPositionIndicator", CleGray = "IsPosIndicAmont", ValeurParDefaut = false)]
        public bool IsPositionIndicateurAmont
        {
            get { return isPositionIndicateurAmont; }
            set { isPositionIndicateurAmont = value; }
        }

        /// <summary>
        /// Récupère ou définit si les cellules doivent etre fusionnées
        /// </summary>
        [ProprieteAutomatized(Cle = "IsFusion", ValeurParDefaut = true)]
        public bool IsFusion
        {
            get { return isFusion; }
            set { isFusion = value; }
        }

        /// <summary>
        /// Never null after construction, because Initialiser always assigns it; SetChampOwner and
        /// Copy call into it without a check.
        /// </summary>
        private ProprieteTotal proprieteTotalEnLigne;
        /// <summary>
        /// Récupère ou définit la propriété totaux pour les totaux en ligne
        /// </summary>
        [ProprieteAutomatized(Cle = "", ValeurParDefaut = "$new ProprieteTotal(EnumTypeTotal.Ligne)$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public ProprieteTotal ProprieteTotalEnLigne
        {
            get { return proprieteTotalEnLigne; }
            private set { proprieteTotalEnLigne = value; }
        }

        private ProprieteTotal proprieteTotalEnColonne;
        /// <summary>
        /// Récupère ou définit la propriété totaux pour les totaux en colonne
        /// </summary>
        [ProprieteAutomatized(Cle = "", ValeurParDefaut = "$new ProprieteTotal(EnumTypeTotal.Colonne)$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public ProprieteTotal ProprieteTotalEnColonne
        {
            get { return proprieteTotalEnColonne; }
            private set { proprieteTotalEnColonne = value; }
        }

        /// <summary>
        /// Hands the field owner down to both total objects, which pass it on to each Total they
        /// hold.
        /// </summary>
        internal void SetChampOwner(IGestionnaireChamp champOwner)
        {
            ProprieteTotalEnColonne.SetChampOwner(champOwner);
            ProprieteTotalEnLigne.SetChampOwner(champOwner);
        }

        private TriFixerHierarchique fixerLigne;
        /// <summary>
        /// Récupère ou définit le tri en ligne
        /// </summary>
        [ProprieteAutomatized(Cle = "", ValeurParDefaut = "$new TriFixerHierarchique(true)$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public TriFixerHierarchique FixerLigne
        {
            get { return fixerLigne; }
            set { fixerLigne = value; }
        }

        /// <summary>
        /// Récupère ou définit si la ligne de titre est fixe ou non dans le tableau de restiturion vue client riche et pdf
        /// </summary>
        [ProprieteAutomatized(Cle = "IsFixedRow", ValeurParDefaut = false, IsChargerSiPropExiste = true)]
        public bool IsFixerLigne
        {
            get { return isFixerLigne; }
            set { isFixerLigne = value; }
        }

        private TriFixerHierarchique fixerColonne;
        /// <summary>
        /// Récupère ou définit le tri en colonne
        /// </summary>
        [ProprieteAutomatized(Cle = "", ValeurParDefaut = "$new TriFixerHierarchique(false)$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public TriFixerHierarchique FixerColonne
        {
            get { return fixerColonne; }
            set { fixerColonne = value; }
        }

        /// <summary>
        /// Récupère ou définit si la colonne de titre est fixe ou non dans le tableau de restiturion vue client riche et pdf
        /// </summary>
        [ProprieteAutomatized(Cle = "IsFixedColumn", ValeurParDefaut = false, IsChargerSiPropExiste = true)]
        public bool IsFixerColonne
        {
            get { return isFixerColonne; }
            set { isFixerColonne = value; }
        }

        /// <summary>
        /// Maps a saved position string to EnumPositionElement; any name the enum already knows is
        /// taken as is, and only the three legacy names below are remapped.
        /// </summary>
        internal static EnumPositionElement ConvertEnumPositionElementGray(string val)
        {
            EnumPositionElement ret;
            if (Enum.TryParse(val, out ret)) return ret;
            switch (val)
            {
                case "Pink_Bottom":
                    return EnumPositionElement.Pied;
                case "Pink_Left":
                    return EnumPositionElement.Tete;
#if AUTRE_VERSION_REPORT
                case "Pink_Right":
                    return EnumPositionElement.Colonne;
#endif
                default:
                    // Any other unknown string stops the load with an exception instead of falling
                    // back to a default.
                    throw new InterneException("Pas de valeur gray correspondante à");
            }

        }

        /// <summary>
        /// Récupère ou définit la position affichage de la sparkline en face des lignes
        /// </summary>
        [ProprieteAutomatized(Cle = "SparklineRow", CleGray = "SparklinePositionColonne", NomFonctionConvertionGrayPink = nameof(ConvertEnumPositionElementGray), ValeurParDefaut = EnumPositionElement.Aucun)]
        public EnumPositionElement SparklineLigne
        {
            get { return sparklineLigne; }
            set { sparklineLigne = value; }
        }

        /// <summary>
        /// Récupère ou définit la position affichage de la sparkline en face des colonnes
        /// </summary>
        [ProprieteAutomatized(Cle = "SparklineColumns", CleGray = "SparklinePositionLigne", NomFonctionConvertionGrayPink = nameof(ConvertEnumPositionElementGray), ValeurParDefaut = EnumPositionElement.Aucun)]
        public EnumPositionElement SparklineColonne
        {
            get { return sparklineColonne; }
            set { sparklineColonne = value; }
        }

        private RetourAvecErreur PreCharger(GroupePersistantDico groupe)
        {
            // Must run before the load calls below, so the file being loaded only has to hold
            // these keys for the flags to start as true; a saved explicit value read later in
            // Charger overrides this guess.
            IsFixerLigne = groupe.Contains(CLE_FIXER_LIGNE);
            IsFixerColonne = groupe.Contains(CLE_TRI_FIXER_COLONNE);
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Créée une nouvelle instance de ProprieteTableauCroise
        /// </summary>
        /// <returns></returns>
        public ICopyable CreerInstance()
        {
            return new ProprieteTableauCroise();
        }

        /// <summary>
        /// Permet de charger l'élément à partir d'un groupe
        /// </summary>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Resets every option and replaces the total and sort objects with fresh ones, so
            // values left from an earlier load or copy never leak into this one.
            Initialiser();

            var ret = new RetourAvecListErreur();
            // PreCharger only sets the two fixed flags from key presence and always reports
            // success here, so the early return exists only for a failing result.
            var precharger = PreCharger(groupe);
            if (!precharger.IsOperationReussie)
            {
                ret.Add(precharger);
                return ret;
            }

            IsAfficheLibelleLigne = groupe.GetProprieteAndRemove(CLE_AFFICHE_LIBELLE_LIGNE,PropertyShowRowLabel,false);
            IsAfficheLibelleColonne = groupe.GetProprieteAndRemove(CLE_AFFICHE_LIBELLE_COLONNE, PropertyShowColumnLabel, false);
            IsAfficheLibelleIndicateur = groupe.GetProprieteAndRemove(CLE_AFFICHE_LIBELLE_INDICATEUR, PropertyShowIndicatorLabel, true);
            IsPositionIndicateurAmont = groupe.GetProprieteAndRemove(CLE_POSITION_INDICATEUR_AMONT, PropertyAmountPositionIndicator, false);
            // IsFusion has no legacy key, so null is passed and only the current key is read.
            IsFusion = groupe.GetProprieteAndRemove(CLE_FUSION, null, true);
            // Both total objects are loaded with an empty prefix, so each one finds its own keys
            // through its own EnumTypeTotal, not through a prefix.
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, ProprieteTotalEnLigne, string.Empty);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, ProprieteTotalEnColonne, string.Empty);
            
            // Tri_Fixer
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, FixerLigne, string.Empty);
            // The explicit fixed-row value is read only when its key is present; otherwise the
            // value guessed by PreCharger stays.
            if (groupe.Contains(CLE_FIXER_FILE))
                IsFixerLigne = groupe.GetProprieteAndRemove<bool>(CLE_FIXER_FILE);

            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, FixerColonne, string.Empty);
            if (groupe.Contains(CLE_FIXER_COLONNE))
                IsFixerColonne = groupe.GetProprieteAndRemove<bool>(CLE_FIXER_COLONNE);

            // The current key is tried first and the legacy key second; note the crossing, the row
            // sparkline comes from the legacy column key and the column sparkline from the legacy
            // row key.
            SparklineLigne = groupe.GetProprieteAndRemove(PropSparklineLigne, PropSparklineColonneGray, EnumPositionElement.Aucun, ConvertEnumPositionElementGray);
            SparklineColonne = groupe.GetProprieteAndRemove(PropSparklineColonne, PropSparklineLigneGray, EnumPositionElement.Aucun, ConvertEnumPositionElementGray);
            return ret;
        }

        /// <summary>
        /// Permet d'enregistrer l'élément dans un groupe
        /// </summary>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(IsAfficheLibelleLigne, CLE_AFFICHE_LIBELLE_LIGNE,false);
            groupe.AjouterValeur(IsAfficheLibelleColonne, CLE_AFFICHE_LIBELLE_COLONNE, false);
            groupe.AjouterValeur(IsAfficheLibelleIndicateur, CLE_AFFICHE_LIBELLE_INDICATEUR, true);
            groupe.AjouterValeur(IsPositionIndicateurAmont, CLE_POSITION_INDICATEUR_AMONT, false);
            groupe.AjouterValeur(IsFusion, CLE_FUSION, true);

            groupe.AjouterIEnregistrable(args, ProprieteTotalEnLigne);

            groupe.AjouterIEnregistrable(args, ProprieteTotalEnColonne);

            groupe.AjouterIEnregistrable(args, FixerLigne);
            groupe.AjouterValeur(IsFixerLigne, CLE_FIXER_FILE, false);

            groupe.AjouterIEnregistrable(args, FixerColonne);
            groupe.AjouterValeur(IsFixerColonne, CLE_FIXER_COLONNE, false);
            groupe.AjouterValeur(SparklineLigne, PropSparklineLigne, EnumPositionElement.Aucun);
            groupe.AjouterValeur(SparklineColonne, PropSparklineColonne, EnumPositionElement.Aucun);
        }

        /// <summary>
        /// Permet de copier l'élément <paramref name="elementACopier"/> dans cet élément.
        /// </summary>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            var source = elementACopier as ProprieteTableauCroise;
            if (source == null)
                throw new InterneException("Impossible de copier un élément du type " + elementACopier.GetType() + " en tant qu'élément du type " + GetType());

            IsAfficheLibelleLigne = source.IsAfficheLibelleLigne;
            IsAfficheLibelleColonne = source.IsAfficheLibelleColonne;
            IsAfficheLibelleIndicateur = source.IsAfficheLibelleIndicateur;
            IsPositionIndicateurAmont = source.IsPositionIndicateurAmont;
            IsFusion = source.IsFusion;
            ProprieteTotalEnLigne.Copy(source.ProprieteTotalEnLigne, copyArgs);
            ProprieteTotalEnColonne.Copy(source.ProprieteTotalEnColonne, copyArgs);
            FixerLigne.Copy(source.FixerLigne, copyArgs);
            IsFixerLigne = source.IsFixerLigne;
            FixerColonne.Copy(source.FixerColonne, copyArgs);
            IsFixerColonne = source.IsFixerColonne;
            SparklineLigne = source.SparklineLigne;
            SparklineColonne = source.SparklineColonne;
        }
        #endregion API publiques

        #region Méthodes privées / protégées / internes
        /// <summary>
        /// Holds the same defaults as the ValeurParDefaut attributes; if one of them changes,
        /// change both.
        /// </summary>
        private void Initialiser()
        {
            IsAfficheLibelleLigne = false;
            IsAfficheLibelleColonne = false;
            IsAfficheLibelleIndicateur = true;
            IsPositionIndicateurAmont = false;
            IsFusion = true;
            ProprieteTotalEnLigne = new ProprieteTotal(EnumTypeTotal.Ligne);
            ProprieteTotalEnColonne = new ProprieteTotal(EnumTypeTotal.Colonne);
            FixerLigne = new TriFixerHierarchique(true);
            IsFixerLigne = false;
            FixerColonne = new TriFixerHierarchique(false);
            IsFixerColonne = false;
            SparklineLigne = EnumPositionElement.Aucun;
            SparklineColonne = EnumPositionElement.Aucun;
        }
        #endregion Méthodes privées / protégées / internes

    }
}
