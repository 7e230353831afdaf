/*
 * Holds the total settings for one kind of total (listing, row, column or sub-total): a list of
 * Total entries and the position where totals are shown. The private type field picks every
 * persistence key through GetCleTotaux and GetClePositionTotal, where true gives the current key
 * and false the legacy key. Charger resets the object, reads the list and position under the
 * current keys, with a legacy fallback for the position, and then lets PostCharger append totals
 * found under the legacy list key. Enregistrer writes only the current keys, and Copy takes the
 * type from the source along with the values.
 */
using System;
using System.Collections.Generic;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Helper;
using MyTranslation.FW;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Classe dont le rôle est de stocker les informations relatives aux totaux d'une ligne, d'une colonne ou d'un listing
    /// </summary>
    [ClasseAutomatized(Cle = "PropertyTotal", HasPostCharger = true)]
    public sealed partial class ProprieteTotal : ICopyable, IEnregistrable
    {
        public string Cle => PROPTOTAL_CLE;

        #region Attributs
        /// <summary>
        /// Excluded from initialisation and persistence, so only the constructors and Copy ever set
        /// it; Charger keeps the type the object was built with and picks its keys from it.
        /// </summary>
        [ProprieteAutomatized(IsInitialiser = false, IsPersistant = false)]
        private EnumTypeTotal type;
        #endregion Attributs

        #region Constructeurs
        /// <summary>
        /// Créée une instance de <see cref="ProprieteTotal"/>
        /// </summary>
        public ProprieteTotal(EnumTypeTotal typeTotal)
        {
            Initialiser();
            type = typeTotal;

        }

        /// <summary>
        /// Used by CreerInstance, so a bare instance starts as SousTotal until Copy overwrites its
        /// type from a source.
        /// </summary>
        private ProprieteTotal() : this(EnumTypeTotal.SousTotal)
        {
        }
        #endregion Constructeurs

        #region Méthodes privés/protégées/internes
        /// <summary>
        /// Listing and SousTotal share the same legacy key, so both read the same legacy list in
        /// PostCharger.
        /// </summary>
        private string GetCleTotaux(bool isbyRef)
        {
            switch (type)
            {

                case EnumTypeTotal.Listing:
                    return isbyRef ? CLE_TOTAUX : CLE_TOTAUX_PINK;
                case EnumTypeTotal.Ligne:
                    return isbyRef ? CLE_TOTAUX_EN_LIGNE : Totaux_En_Ligne;
                case EnumTypeTotal.Colonne:
                    return isbyRef ? Totaux_En_Colonne : Totaux_En_Colonne_Old;
                case EnumTypeTotal.SousTotal:
                    return isbyRef ? CLE_SOUS_TOTAUX_Ligne : CLE_TOTAUX_PINK;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// Same current/legacy scheme as GetCleTotaux; here too Listing and SousTotal share the
        /// legacy key CLE_POSITION_TOTAL.
        /// </summary>
        private string GetClePositionTotal(bool isbyRef)
        {
            switch (type)
            {

                case EnumTypeTotal.Listing:
                    return isbyRef ? CLE_POSITION_TOTAL_LIGNE : CLE_POSITION_TOTAL;
                case EnumTypeTotal.Ligne:
                    return isbyRef ? CLE_POSITION_TOTAL_EN_LIGNE : CLE_TOTAL_POSTION_Total_EN_LIGNE_gray;
                case EnumTypeTotal.Colonne:
                    return isbyRef ? CLE_POSTION_TOTAL_EN_COLONNE : CLE_TOTAL_POSTION_Total_EN_COLONNE_gray;
                case EnumTypeTotal.SousTotal:
                    return isbyRef ? CLE_SOUS_TOTAL_POSITION_Ligne : CLE_POSITION_TOTAL;
                default:
                    throw new ArgumentOutOfRangeException();
            }

        }
        #endregion Méthodes privés/protégées/internes
        #region API publiques

        private List<Total> totaux;
        /// <summary>
        /// Récupère ou définit une liste de <see cref="Total"/>
        /// </summary>
        [ProprieteAutomatized(Cle = "$GetCleTotaux(true)$", ValeurParDefaut = "$d => new Total()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<Total> Totaux
        {
            get { return totaux; }
            set { totaux = value; }
        }

        private EnumPositionElement positionTotal;
        /// <summary>
        /// Position des totaux
        /// </summary>
        [ProprieteAutomatized(Cle = "$GetClePositionTotal(true)$", CleGray = "$GetClePositionTotal(false)$", NomFonctionConvertionGrayPink = "ProprieteTableauCroise.ConvertEnumPositionElementGray", ValeurParDefaut = "$EnumPositionElement.Pied$")]
        public EnumPositionElement PositionTotal
        {
            get { return positionTotal; }
            set { positionTotal = value; }
        }

        private static EnumAgregation ParseEnumAgregation(string valeur)
        {
            // Drops one leading "$" before parsing by name, so "$Somme" and "Somme" both give
            // EnumAgregation.Somme. An empty string makes Substring throw, and an unknown name
            // makes Enum.Parse throw.
            valeur = valeur.Substring(0, 1) == "$" ? valeur.Remove(0, 1) : valeur;
            return (EnumAgregation)Enum.Parse(typeof(EnumAgregation), valeur);
        }

        /// <summary>
        /// Récupère le libellé correspondant à une fonction d'agrégation sous la forme : Somme | sous total
        /// </summary>
        public static string GetLibelle(EnumAgregation agregation, bool isSousTotal)
        {
            // The label is the aggregation text followed directly by the sub-total text, with no
            // separator. For example, Somme with isSousTotal true gives rs_Somme + rs_SousTotaux.
            // Aucune gives only the suffix, which is empty when isSousTotal is false.
            string sousTotal = isSousTotal ? Traduction.rs_SousTotaux : string.Empty;
            switch (agregation)
            {
                case EnumAgregation.Defaut:
                    return Traduction.rs_Total + sousTotal;
                case EnumAgregation.Aucune:
                    return sousTotal;
                case EnumAgregation.Somme:
                    return Traduction.rs_Somme + sousTotal;
                case EnumAgregation.Moyenne:
                    return Traduction.rs_Moyenne + sousTotal;
                case EnumAgregation.Maximum:
                    return Traduction.rs_Maximum + sousTotal;
                case EnumAgregation.Minimum:
                    return Traduction.rs_Minimum + sousTotal;
                case EnumAgregation.NombreDe:
                    return Traduction.rs_NombreDe + sousTotal;
                case EnumAgregation.NombreDeSansDoublon:
                    return Traduction.rs_NombreDeSansDoublon + sousTotal;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        internal void SetChampOwner(IGestionnaireChamp champOwner)
        {
            // Reaches only the Total entries already in the list at the time of the call.
            foreach (var totaux in this.Totaux)
            {
                totaux.SetChampOwner(champOwner);
            }
        }

        /// <summary>
        /// Reads the legacy list, where each entry is a ProprieteString holding an aggregation
        /// name, and turns each one into a Total.
        /// </summary>
        private RetourAvecListErreur PostCharger(GroupePersistantDico groupe)
        {
            if (groupe.Contains(GetCleTotaux(false)))
            {
                var listGroupeTotal = groupe.GetGroupeListAndRemove(GetCleTotaux(false));
                foreach (var propGroupeTotal in listGroupeTotal)
                {
                    EnumAgregation eFoncAgreg = ParseEnumAgregation(((ProprieteString)propGroupeTotal).Valeur);

                    // NombreDeSansDoublon uses the three-argument Total constructor with both
                    // flags true, while every other aggregation uses the one-argument form. The
                    // label is marked as a sub-total only when this object's type is SousTotal.
                    if (eFoncAgreg.IsIn(EnumAgregation.NombreDeSansDoublon))
                        Totaux.Add(new Total(eFoncAgreg, true, true) { Libelle = ProprieteTotal.GetLibelle(eFoncAgreg, type == EnumTypeTotal.SousTotal) });
                    else
                        Totaux.Add(new Total(eFoncAgreg) { Libelle = ProprieteTotal.GetLibelle(eFoncAgreg, type == EnumTypeTotal.SousTotal) });
                }
            }
            return new RetourAvecListErreur();
        }

        /// <summary>
        /// Créée une nouvelle instance de ProprieteTotal
        /// </summary>
        /// <returns></returns>
        public ICopyable CreerInstance()
        {
            return new ProprieteTotal();
        }

        /// <summary>
        /// Permet de charger l'élément à partir d'un groupe
        /// </summary>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Resets the list and the position but keeps the type, so the keys below match the
            // type set at construction or by a previous Copy.
            Initialiser();
            var ret = new RetourAvecListErreur();
            // The current-key list has no legacy key (null is passed), and each entry is created
            // with new Total() before it loads its own values.
            ret.AddRange(groupe.GetListAndRemove(Totaux, isChargerDepuisGray, args, GetCleTotaux(true), null, d => new Total()));
            // Tries the current key first, then the legacy key converted by
            // ConvertEnumPositionElementGray, and defaults to Pied when neither key is present.
            PositionTotal = groupe.GetProprieteAndRemove((GetClePositionTotal(true)), GetClePositionTotal(false), EnumPositionElement.Pied, ProprieteTableauCroise.ConvertEnumPositionElementGray);
            // Runs after the current list has loaded, so totals from the legacy key are added
            // after those entries instead of replacing them.
            var retPostCharger = PostCharger(groupe);
            if (!retPostCharger.IsOperationReussie)
            {
                ret.AddRange(retPostCharger);
            }

            return ret;
        }

        /// <summary>
        /// Permet d'enregistrer l'élément dans un groupe
        /// </summary>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // Only current keys are written, so an object loaded from legacy keys is saved back
            // under the current ones.
            groupe.AjouterFromList(args, Totaux, GetCleTotaux(true));

            groupe.AjouterValeur(PositionTotal, GetClePositionTotal(true), EnumPositionElement.Pied);
        }

        /// <summary>
        /// Permet de copier l'élément <paramref name="elementACopier"/> dans cet élément.
        /// </summary>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            var source = elementACopier as ProprieteTotal;
            if (source == null)
                throw new InterneException("Impossible de copier un élément du type " + elementACopier.GetType() + " en tant qu'élément du type " + GetType());

            // The type is copied first, so this object then uses the source's keys; this matters
            // when it was created through CreerInstance as SousTotal.
            type = source.type;
            Cloneur.CopyList(Totaux, source.Totaux, copyArgs);

            PositionTotal = source.PositionTotal;
        }
        #endregion API publiques

        #region Méthodes privées / protégées / internes
        /// <summary>
        /// The type is deliberately left untouched here, because it is set by the constructor.
        /// </summary>
        private void Initialiser()
        {
            Totaux = new List<Total>();
            PositionTotal = EnumPositionElement.Pied;
        }
        #endregion Méthodes privées / protégées / internes
    }
}
