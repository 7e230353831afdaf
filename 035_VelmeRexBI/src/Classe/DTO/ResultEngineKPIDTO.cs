/*
 * Holds the result of one KPI: a main value, two comparisons that each carry value, variation, gap
 * and completion results, optional trend and formatting settings, and a title. It moves this to
 * and from a GroupePersistantDico group. Any of the nine results may be null. Enregistrer writes a
 * result or optional setting only when it is present, and Charger, through ChargerP, creates a
 * result object only when its key is in the group, so a missing result stays missing after a save
 * and reload. Copy follows the same rule through CopierResultat and fills existing result objects
 * in place where it can.
 */
using System.Runtime.Serialization;
using VelmeRex.BI.MyEnum;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Classe.DTO
{
    /// <summary>
    /// Définition du résultat d'un indicateur clé (KPI)
    /// </summary>
    [DataContract]
    [ClasseAutomatized(Cle = "ResultEngineKPI", HasPostCharger = true)]
    public sealed class ResultEngineKPIDTO : ICopyable, IEnregistrable
    {
        #region Constructeurs

        /// <summary>
        /// PArams par défaut
        /// </summary>
        public ResultEngineKPIDTO()
        {
            // Starts with an empty reference and title, all four optional settings null and all
            // nine results null; no ResultValueDTO exists until one is loaded or copied.
            InitParamParDefaut();
        }

        /// <summary>
        /// Créer un KPI
        /// </summary>
        public ResultEngineKPIDTO(string requestId, string titre)
        {
            // Sets only the reference and title; settings and results keep their language default
            // of null, the same state the default constructor leaves them in.
            RequestId = requestId;
            Titre = titre;
        }

        #endregion

        #region Proprietes

        /// <summary>
        /// Référence unique de la requête
        /// </summary>
        [DataMember(Name = "requestId")]
        [ProprieteAutomatized(Cle = "requestId", ValeurParDefaut = "")]
        public string RequestId { get; set; }
        /// <summary>
        /// Resultat value
        /// </summary>
        [DataMember(Name = "firstValue")]
        [ProprieteAutomatized(Cle = "firstValue", ValeurParDefaut = "$new ResultValueDTO()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, IsInitialiser = false, ConditionEnregistrer = "ValeurPrincipale != null", ConditionCharger = "false")]
        public ResultValueDTO ValeurPrincipale { get; set; }
        /// <summary>
        /// Resultat de la première comparaison relative à la valeur
        /// </summary>
        [DataMember(Name = "comparaison1Valeur")]
        [ProprieteAutomatized(Cle = "comparaison1Valeur", ValeurParDefaut = "$new ResultValueDTO()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, IsInitialiser = false, ConditionEnregistrer = "Comparaison1Valeur != null", ConditionCharger = "false")]
        public ResultValueDTO Comparaison1Valeur { get; set; }
        /// <summary>
        /// Resultat de la première comparaison relative à la variation par rapport à la première valeur
        /// </summary>
        [DataMember(Name = "comparaison1Variation")]
        [ProprieteAutomatized(Cle = "comparaison1Variation", ValeurParDefaut = "$new ResultValueDTO()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, IsInitialiser = false, ConditionEnregistrer = "Comparaison1Variation != null", ConditionCharger = "false")]
        public ResultValueDTO Comparaison1Variation { get; set; }
        /// <summary>
        /// Resultat de la première comparaison relative à l'écart par rapport à la première valeur
        /// </summary>
        [DataMember(Name = "comparaison1Ecart")]
        [ProprieteAutomatized(Cle = "comparaison1Ecart", ValeurParDefaut = "$new ResultValueDTO()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, IsInitialiser = false, ConditionEnregistrer = "Comparaison1Ecart != null", ConditionCharger = "false")]
        public ResultValueDTO Comparaison1Ecart { get; set; }
        /// <summary>
        /// Taux de réalisation dans la première comparaison relative à la valeur
        /// </summary>
        [DataMember(Name = "comparaison1Completion")]
        [ProprieteAutomatized(Cle = "comparaison1Completion", ValeurParDefaut = "$new ResultValueDTO()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, IsInitialiser = false, ConditionEnregistrer = "Comparaison1Completion != null", ConditionCharger = "false")]
        public ResultValueDTO Comparaison1Completion { get; set; }
        /// <summary>
        /// Resultat de la seconde comparaison relative à la valeur
        /// </summary>
        [DataMember(Name = "comparaison2Valeur")]
        [ProprieteAutomatized(Cle = "comparaison2Valeur", ValeurParDefaut = "$new ResultValueDTO()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, IsInitialiser = false, ConditionEnregistrer = "Comparaison2Valeur != null", ConditionCharger = "false")]
        public ResultValueDTO Comparaison2Valeur { get; set; }
        /// <summary>
        /// Resultat de la seconde comparaison relative à la variation par rapport à la première valeur
        /// </summary>
        [DataMember(Name = "comparaison2Variation")]
        [ProprieteAutomatized(Cle = "comparaison2Variation", ValeurParDefaut = "$new ResultValueDTO()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, IsInitialiser = false, ConditionEnregistrer = "Comparaison2Variation != null", ConditionCharger = "false")]
        public ResultValueDTO Comparaison2Variation { get; set; }
        /// <summary>
        /// Resultat de la seconde comparaison relative à l'écart par rapport à la première valeur
        /// </summary>
        [DataMember(Name = "comparaison2Ecart")]
        [ProprieteAutomatized(Cle = "comparaison2Ecart", ValeurParDefaut = "$new ResultValueDTO()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, IsInitialiser = false, ConditionEnregistrer = "Comparaison2Ecart != null", ConditionCharger = "false")]
        public ResultValueDTO Comparaison2Ecart { get; set; }
        /// <summary>
        /// Taux de réalisation dans la seconde comparaison relative à la valeur
        /// </summary>
        [DataMember(Name = "comparaison2Completion")]
        [ProprieteAutomatized(Cle = "comparaison2Completion", ValeurParDefaut = "$new ResultValueDTO()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, IsInitialiser = false, ConditionEnregistrer = "Comparaison2Completion != null", ConditionCharger = "false")]
        public ResultValueDTO Comparaison2Completion { get; set; }
        ///<summary>
        /// Sens du symbole de tendance
        ///</summary>
        [DataMember(Name = "tendencySymbol")]
        [ProprieteAutomatized(Cle = "tendencySymbol", ValeurParDefaut = null)]
        public EnumSensSymbole? TendanceSymbole { get; set; }
       ///<summary>
        /// Mise en forme principale
        ///</summary>
        [DataMember(Name = "mainFormatting")]
        [ProprieteAutomatized(Cle = "mainFormatting", ValeurParDefaut = null)]
        public EnumMiseEnForme? MiseEnFormePrincipale { get; set; }
        ///<summary>
        /// Mise en forme tendance du comparateur 1
        ///</summary>
        [DataMember(Name = "comparator1Formatting")]
        [ProprieteAutomatized(Cle = "comparator1Formatting", ValeurParDefaut = null)]
        public EnumMiseEnForme? MiseEnFormeTendanceComparateur1 { get; set; }
        ///<summary>
        /// Mise en forme tendance du comparateur 2
        ///</summary>
        [DataMember(Name = "comparator2Formatting")]
        [ProprieteAutomatized(Cle = "comparator2Formatting", ValeurParDefaut = null)]
        public EnumMiseEnForme? MiseEnFormeTendanceComparateur2 { get; set; }
        /// <summary>
        /// Libellé
        /// </summary>
        [DataMember(Name = "title")]
        [ProprieteAutomatized(Cle = "title", ValeurParDefaut = "")]
        public string Titre { get; private set; }

        #endregion
        #region Methodes
        /// <summary>
        /// Load side of the nine optional results. For each key present in the group, a new
        /// ResultValueDTO is assigned and filled from that entry; absent keys leave the property
        /// untouched. Example: a group holding only the main result and the first comparison's
        /// value sets ValeurPrincipale and Comparaison1Valeur and changes none of the other seven.
        /// </summary>
        private RetourAvecListErreur ChargerP(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {

            if (groupe.Contains(Constante.CHAMP_KPI_PREMIERERESULTAT))
            {
                // A new object is assigned before loading, so a result from an earlier load is
                // replaced, not merged into.
                ValeurPrincipale = new ResultValueDTO();
                groupe.ChargerIEnregistrable(isChargerDepuisGray, args, ValeurPrincipale, Constante.CHAMP_KPI_PREMIERERESULTAT);
            }
            if (groupe.Contains(Constante.CHAMP_KPI_PREMIERECOMPARAISON_VALEUR))
            {
                Comparaison1Valeur = new ResultValueDTO();
                groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Comparaison1Valeur, Constante.CHAMP_KPI_PREMIERECOMPARAISON_VALEUR);
            }
            if (groupe.Contains(Constante.CHAMP_KPI_PREMIERECOMPARAISON_VARIATION))
            {
                Comparaison1Variation = new ResultValueDTO();
                groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Comparaison1Variation, Constante.CHAMP_KPI_PREMIERECOMPARAISON_VARIATION);
            }
            if (groupe.Contains(Constante.CHAMP_KPI_PREMIERECOMPARAISON_ECART))
            {
                Comparaison1Ecart = new ResultValueDTO();
                groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Comparaison1Ecart, Constante.CHAMP_KPI_PREMIERECOMPARAISON_ECART);
            }
            if (groupe.Contains(Constante.CHAMP_KPI_PREMIERECOMPARAISON_REALISATION))
            {
                Comparaison1Completion = new ResultValueDTO();
                groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Comparaison1Completion, Constante.CHAMP_KPI_PREMIERECOMPARAISON_REALISATION);
            }
            // Second-comparison results follow the same pattern with the DEUXIEMECOMPARAISON keys;
            // each key must match the one Enregistrer uses for the same property.
            if (groupe.Contains(Constante.CHAMP_KPI_DEUXIEMECOMPARAISON_VALEUR))
            {
                Comparaison2Valeur = new ResultValueDTO();
                groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Comparaison2Valeur, Constante.CHAMP_KPI_DEUXIEMECOMPARAISON_VALEUR);
            }
            if (groupe.Contains(Constante.CHAMP_KPI_DEUXIEMECOMPARAISON_VARIATION))
            {
                Comparaison2Variation = new ResultValueDTO();
                groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Comparaison2Variation, Constante.CHAMP_KPI_DEUXIEMECOMPARAISON_VARIATION);
            }
            if (groupe.Contains(Constante.CHAMP_KPI_DEUXIEMECOMPARAISON_ECART))
            {
                Comparaison2Ecart = new ResultValueDTO();
                groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Comparaison2Ecart, Constante.CHAMP_KPI_DEUXIEMECOMPARAISON_ECART);
            }
            if (groupe.Contains(Constante.CHAMP_KPI_DEUXIEMECOMPARAISON_REALISATION))
            {
                Comparaison2Completion = new ResultValueDTO();
                groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Comparaison2Completion, Constante.CHAMP_KPI_DEUXIEMECOMPARAISON_REALISATION);
            }

            // No error is added anywhere in ChargerP; it always returns a fresh
            // RetourAvecListErreur.
            var retour = new RetourAvecListErreur();
            return retour;
        }
        #endregion

        #region ICopyable / IEnregistrable membres

        /// <summary>
        /// Creer Instance
        /// </summary>
        public ICopyable CreerInstance()
        {
            // The default constructor yields an empty instance with all nine results null, ready
            // to be filled by Copy or Charger.
            return new ResultEngineKPIDTO();
        }

        /// <summary>
        /// Charger
        /// </summary>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Resets only the reference, title and four optional settings. The nine results are
            // not reset, so a result whose key is missing from the group keeps whatever this
            // instance already held, and ChargerP replaces the rest.
            InitParamParDefaut();
            var retour = new RetourAvecListErreur();

            // The reference and, below, the title fall back to an empty string, passed as the last
            // argument, when their key is missing.
            RequestId = groupe.GetProprieteAndRemove(Constante.CHAMP_KPI_REFERENCEUNIQUEREQUETE, null, string.Empty);
            // The trend symbol and the three formatting settings are read as nullable values,
            // matching Enregistrer, which writes each one only when it has a value.
            TendanceSymbole = groupe.GetProprieteAsNullableAndRemove<EnumSensSymbole>(Constante.CHAMP_KPI_TENDANCE_SYMBOLE);
            MiseEnFormePrincipale = groupe.GetProprieteAsNullableAndRemove<EnumMiseEnForme>(Constante.CHAMP_KPI_MISE_EN_FORME_PRINCIPALE);
            MiseEnFormeTendanceComparateur1 = groupe.GetProprieteAsNullableAndRemove<EnumMiseEnForme>(Constante.CHAMP_KPI_MISE_EN_FORME_TENDANCE_COMPARATEUR_1);
            MiseEnFormeTendanceComparateur2 = groupe.GetProprieteAsNullableAndRemove<EnumMiseEnForme>(Constante.CHAMP_KPI_MISE_EN_FORME_TENDANCE_COMPARATEUR_2);
            Titre = groupe.GetProprieteAndRemove(Constante.CHAMP_KPI_TITRE, null, string.Empty);


            // Results are loaded after the scalar keys have been read and removed from the group.
            var ret = ChargerP(groupe, args, isChargerDepuisGray);
            if (!ret.IsOperationReussie)
            {
                retour.AddRange(ret);
            }

            return retour;
        }

        /// <summary>
        /// Writes the reference and title every time, and each result or setting only when present,
        /// so a null result leaves no key and Charger will not create one. Example: with only
        /// ValeurPrincipale and TendanceSymbole set, the group gets four entries: reference, main
        /// result, trend symbol and title.
        /// </summary>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(RequestId, Constante.CHAMP_KPI_REFERENCEUNIQUEREQUETE);
            // Each check below pairs one property with one constant key, and ChargerP uses the
            // same pairs. A mismatch between the two would load a result into the wrong property.
            if (ValeurPrincipale != null)
            {
                groupe.AjouterIEnregistrable(args, ValeurPrincipale, false, Constante.CHAMP_KPI_PREMIERERESULTAT);
            }
            if (Comparaison1Valeur != null)
            {
                groupe.AjouterIEnregistrable(args, Comparaison1Valeur, false, Constante.CHAMP_KPI_PREMIERECOMPARAISON_VALEUR);
            }
            if (Comparaison1Variation != null)
            {
                groupe.AjouterIEnregistrable(args, Comparaison1Variation, false, Constante.CHAMP_KPI_PREMIERECOMPARAISON_VARIATION);
            }
            if (Comparaison1Ecart != null)
            {
                groupe.AjouterIEnregistrable(args, Comparaison1Ecart, false, Constante.CHAMP_KPI_PREMIERECOMPARAISON_ECART);
            }
            if (Comparaison1Completion != null)
            {
                groupe.AjouterIEnregistrable(args, Comparaison1Completion, false, Constante.CHAMP_KPI_PREMIERECOMPARAISON_REALISATION);
            }
            if (Comparaison2Valeur != null)
            {
                groupe.AjouterIEnregistrable(args, Comparaison2Valeur, false, Constante.CHAMP_KPI_DEUXIEMECOMPARAISON_VALEUR);
            }
            if (Comparaison2Variation != null)
            {
                groupe.AjouterIEnregistrable(args, Comparaison2Variation, false, Constante.CHAMP_KPI_DEUXIEMECOMPARAISON_VARIATION);
            }
            if (Comparaison2Ecart != null)
            {
                groupe.AjouterIEnregistrable(args, Comparaison2Ecart, false, Constante.CHAMP_KPI_DEUXIEMECOMPARAISON_ECART);
            }
            if (Comparaison2Completion != null)
            {
                groupe.AjouterIEnregistrable(args, Comparaison2Completion, false, Constante.CHAMP_KPI_DEUXIEMECOMPARAISON_REALISATION);
            }
            // Only the underlying enum value is stored; HasValue decides whether the key exists at
            // all, and a missing key loads back as null.
            if (TendanceSymbole.HasValue)
            {
                groupe.AjouterValeur(TendanceSymbole.Value, Constante.CHAMP_KPI_TENDANCE_SYMBOLE);
            }
            if (MiseEnFormePrincipale.HasValue)
            {
                groupe.AjouterValeur(MiseEnFormePrincipale.Value, Constante.CHAMP_KPI_MISE_EN_FORME_PRINCIPALE);
            }
            if (MiseEnFormeTendanceComparateur1.HasValue)
            {
                groupe.AjouterValeur(MiseEnFormeTendanceComparateur1.Value, Constante.CHAMP_KPI_MISE_EN_FORME_TENDANCE_COMPARATEUR_1);
            }
            if (MiseEnFormeTendanceComparateur2.HasValue)
            {
                groupe.AjouterValeur(MiseEnFormeTendanceComparateur2.Value, Constante.CHAMP_KPI_MISE_EN_FORME_TENDANCE_COMPARATEUR_2);
            }
            // The title is always written, even when empty, so Charger always finds a value for it
            // after a save.
            groupe.AjouterValeur(Titre, Constante.CHAMP_KPI_TITRE);
        }

        /// <summary>
        /// Copier depuis un autre
        /// </summary>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // Only another ResultEngineKPIDTO is accepted; any other type raises an
            // InterneException naming both types.
            var rCDPD = elementACopier as ResultEngineKPIDTO;
            if (rCDPD == null)
                throw new InterneException("Impossible de copier un object de type " + elementACopier.GetType() + " dans un object " + GetType());
            RequestId = rCDPD.RequestId;
            // Each result is copied into the existing object on this instance, which is created
            // when still null. A null result on the source stays null here.
            ValeurPrincipale = CopierResultat(ValeurPrincipale, rCDPD.ValeurPrincipale, copyArgs);
            Comparaison1Valeur = CopierResultat(Comparaison1Valeur, rCDPD.Comparaison1Valeur, copyArgs);
            Comparaison1Variation = CopierResultat(Comparaison1Variation, rCDPD.Comparaison1Variation, copyArgs);
            Comparaison1Ecart = CopierResultat(Comparaison1Ecart, rCDPD.Comparaison1Ecart, copyArgs);
            Comparaison1Completion = CopierResultat(Comparaison1Completion, rCDPD.Comparaison1Completion, copyArgs);
            Comparaison2Valeur = CopierResultat(Comparaison2Valeur, rCDPD.Comparaison2Valeur, copyArgs);
            Comparaison2Variation = CopierResultat(Comparaison2Variation, rCDPD.Comparaison2Variation, copyArgs);
            Comparaison2Ecart = CopierResultat(Comparaison2Ecart, rCDPD.Comparaison2Ecart, copyArgs);
            Comparaison2Completion = CopierResultat(Comparaison2Completion, rCDPD.Comparaison2Completion, copyArgs);
            // Settings and title are plain values and are copied by assignment; Titre's private
            // setter can be reached here because Copy is a member of the class.
            TendanceSymbole = rCDPD.TendanceSymbole;
            MiseEnFormePrincipale = rCDPD.MiseEnFormePrincipale;
            MiseEnFormeTendanceComparateur1 = rCDPD.MiseEnFormeTendanceComparateur1;
            MiseEnFormeTendanceComparateur2 = rCDPD.MiseEnFormeTendanceComparateur2;
            Titre = rCDPD.Titre;
        }

        /// <summary>
        /// Copie un résultat dans la cible, créée si nécessaire
        /// </summary>
        private static ResultValueDTO CopierResultat(ResultValueDTO cible, ResultValueDTO source, CopyArgs copyArgs)
        {
            if (source == null)
                return null;
            // Reusing the target object means any other reference to it sees the copied data
            // rather than a stale object.
            var resultat = cible ?? new ResultValueDTO();
            resultat.Copy(source, copyArgs);
            return resultat;
        }

        /// <summary>
        /// The nine result properties are not touched here, so on a new instance they stay at their
        /// null default; only Charger and Copy ever assign them.
        /// </summary>
        private void InitParamParDefaut()
        {
            RequestId = string.Empty;
            TendanceSymbole = null;
            MiseEnFormePrincipale = null;
            MiseEnFormeTendanceComparateur1 = null;
            MiseEnFormeTendanceComparateur2 = null;
            Titre = string.Empty;
        }

        #endregion ICopyable / IEnregistrable membres

        /// <summary>
        /// Constant key that identifies this kind of object.
        /// </summary>
        public string Cle => Constante.RESULTENGINE_KPI_CLE;
    }
}
