/*
 * Describes a KPI block of a center report and moves it to and from a GroupePersistantDico and
 * between instances. The block holds a main value, optional second and third values, conditional
 * formatting for the main value, two optional trend comparators, alignment, the alert source and a
 * background color. Initialiser runs in the constructor and always leaves ValeurPrincipale and
 * MiseEnFormePrincipale allocated. The optional parts start null and exist only when a loaded
 * group holds their key or a copied source has them. Charger reads each part after base.Charger,
 * Enregistrer writes them under the same keys and defaults, and Copy takes the same fields from
 * another instance of this class.
 */
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyException.FW.Classe;
using VelmeRex.BI.Classe.DTO.Enum;
using VelmeRex.BI.MyEnum;
using MyCore.FW.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VelmeRex.BI.Classe.DTO
{
    /// <summary>
    /// Alias de Indicateur
    /// </summary>
    [DataContract]
    [ClasseAutomatized(Cle = "CenterReportKPI", HasPostCopy = true, HasPostCharger = true,HasPreCharger = true)]
    public sealed partial class CenterReportKPIDTO : CenterReportBaseDTO, ICopyable, IEnregistrable
    {
        #region Constructeur

        public CenterReportKPIDTO()
        {
            Initialiser();
        }

        #endregion

        #region Proprietes

        /// <summary>
        /// valeur de la cellule principale : valeur de l'indicateur
        /// </summary>
        [DataMember(Name = "mainValue")]
        [ProprieteAutomatized(Cle = "mainValue", TypeDeCopie = EnumCasDeCopie.TypeDObjet, ValeurParDefaut = "$new CenterChampDTO()$")]
        public CenterChampDTO ValeurPrincipale { get; set; }

        /// <summary>
        /// valeur de la deuxieme cellule : valeur comparative si présente de l'indicateur
        /// </summary>
        [DataMember(Name = "secondValue")]
        [ProprieteAutomatized(Cle = "secondValue", TypeDeCopie = EnumCasDeCopie.TypeDObjet, ValeurParDefaut = null, ConditionEnregistrer = "ValeurSecondaire != null", IsInitialiser = false, ConditionCharger = "false")]
        public CenterChampDTO ValeurSecondaire { get; set; }

        /// <summary>
        /// Third cell value, handled like ValeurSecondaire: it is saved only when set, and its
        /// attribute sets ConditionCharger to "false"; in this class Charger restores it through
        /// Actualiser_Valeurs.
        /// </summary>
        [DataMember(Name = "thirdValue")]
        [ProprieteAutomatized(Cle = "thirdValue", TypeDeCopie = EnumCasDeCopie.TypeDObjet, ValeurParDefaut = null, ConditionEnregistrer = "ValeurTertiaire != null", IsInitialiser = false, ConditionCharger = "false")]
        public CenterChampDTO ValeurTertiaire { get; set; }


        /// <summary>
        /// mise en forme conditionnelle attaché a la valeur principale, définis dans le designer
        /// </summary>
        [DataMember(Name = "conditionalFormatting")]
        [ProprieteAutomatized(Cle = "conditionalFormatting", TypeDeCopie = EnumCasDeCopie.TypeDObjet, ValeurParDefaut = "$new MiseEnFormeDTO()$")]
        public MiseEnFormeDTO MiseEnFormePrincipale { get; set; }

        /// <summary>
        /// Pour les indicateurs doubles, representation visuel de la tendences par délégation du premier (fleche, couleur)
        /// </summary>
        [DataMember(Name = "tendencyComparator1")]
        [ProprieteAutomatized(Cle = "tendencyComparator1", IsCopyable = false, TypeDeCopie = EnumCasDeCopie.TypeDObjet, IsToujoursEnregistrer = true, ValeurParDefaut = null, ConditionCharger = "TendanceComparateur1!=null")]
        public TendanceDTO TendanceComparateur1 { get; set; }

        /// <summary>
        /// Pour les indicateurs double et triple, representation visuel de la tendences par délégation du second (fleche, couleur)
        /// </summary>
        [DataMember(Name = "tendencyComparator2")]
        [ProprieteAutomatized(Cle = "tendencyComparator2", IsCopyable = false, TypeDeCopie = EnumCasDeCopie.TypeDObjet, IsToujoursEnregistrer = true, ValeurParDefaut = null, ConditionCharger = "TendanceComparateur2 != null")]
        public TendanceDTO TendanceComparateur2 { get; set; }

        /// <summary>
        /// Alignement horizontal du rendu
        /// </summary>
        [DataMember(Name = "horizontalAlignment")]
        [ProprieteAutomatized(Cle = "horizontalAlignment", ValeurParDefaut = EnumAlignementHorizontalDTO.Gauche)]
        public EnumAlignementHorizontalDTO AlignementHorizontal { get; set; }

        /// <summary>
        /// Alignement vertical du rendu
        /// </summary>
        [DataMember(Name = "verticalAlignment")]
        [ProprieteAutomatized(Cle = "verticalAlignment", ValeurParDefaut = EnumAlignementVerticalDTO.Haut)]
        public EnumAlignementVerticalDTO AlignementVertical { get; set; }


        /// <summary>
        /// Quel element sert à definir la mise en forme du bloc principal : Indicateur principal,Indicateur secondaire ,Tendance N1 ou Tendance N2
        /// </summary>
        [DataMember(Name = "alertChoice")]
        [ProprieteAutomatized(Cle = "alertChoice", ValeurParDefaut = EnumChoixAlerte.IndicateurPrincipal)]
        public EnumChoixAlerte ChoixAlerte { get; set; }

        /// <summary>
        /// Couleur de l'indicateur
        /// </summary>
        [DataMember(Name = "backgroundColor")]
        [ProprieteAutomatized(Cle = "backgroundColor", ValeurParDefaut = null, TypeDeCopie = EnumCasDeCopie.TypeDeBase)]
        public string? CouleurDeFond { get; set; }

        #endregion

        #region Methodes

        /// <summary>
        /// Creates and fills ValeurSecondaire and ValeurTertiaire only when the group holds their
        /// key. A missing key leaves the property as it was, which is null on a new instance. The
        /// returned list is created here and nothing is added to it.
        /// </summary>
        private RetourAvecListErreur Actualiser_Valeurs(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = new();
            if (groupe.Contains(Debut_Secondaire))
            {
                ValeurSecondaire = new CenterChampDTO();
                groupe.ChargerIEnregistrable(isChargerDepuisGray, args, ValeurSecondaire, Debut_Secondaire);
            }

            if (groupe.Contains(Debut_Tertiaire))
            {
                ValeurTertiaire = new CenterChampDTO();
                groupe.ChargerIEnregistrable(isChargerDepuisGray, args, ValeurTertiaire, Debut_Tertiaire);
            }

            return retour;
        }
        /// <summary>
        /// Copies each comparator of the source into a new TendanceDTO, so the two instances do not
        /// hold the same trend object. A comparator that is null on the source is not touched, so
        /// the target keeps its current value for it.
        /// </summary>
        private void Actualiser_Tendances(CenterReportKPIDTO elementACopier, CopyArgs copyArgs)
        {
            if (elementACopier.TendanceComparateur1 != null)
            {
                TendanceComparateur1 = new TendanceDTO();
                TendanceComparateur1.Copy(elementACopier.TendanceComparateur1, copyArgs);
            }
            if (elementACopier.TendanceComparateur2 != null)
            {
                TendanceComparateur2 = new TendanceDTO();
                TendanceComparateur2.Copy(elementACopier.TendanceComparateur2, copyArgs);
            }
        }

        /// <summary>
        /// Only creates empty comparators for the keys present in the group and loads nothing into
        /// them. Charger must call it before its trend region, which fills a comparator only when
        /// it is not null. It returns OperationReussie on every path.
        /// </summary>
        private RetourAvecErreur Actualiser_Tendance(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            if (groupe.Contains(Debut_Tendance1))
            {
                TendanceComparateur1 = new TendanceDTO();
            }

            if (groupe.Contains(Debut_Tendance2))
            {
                TendanceComparateur2 = new TendanceDTO();
            }
            return RetourAvecErreur.OperationReussie;
        }

        #endregion

        #region Interface


        public override ICopyable CreerInstance()
        {
            return new CenterReportKPIDTO();
        }

        /// <summary>
        /// Order matters here. A failure of base.Charger is returned unchanged. Then the
        /// comparators are created, the main value, formatting and comparators are filled, the
        /// scalar properties are read, and the optional values come last. Example: a group with
        /// Debut_Tendance1 and no alignment entries gives a filled TendanceComparateur1, leaves
        /// TendanceComparateur2 as it was, and sets AlignementHorizontal to Gauche.
        /// </summary>
        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = new();

            RetourAvecListErreur retourTmp = base.Charger(groupe, args, isChargerDepuisGray);
            if (!retourTmp.IsOperationReussie)
            {
                return retourTmp;
            }
            RetourAvecErreur retourTmpUni = Actualiser_Tendance(groupe, args, isChargerDepuisGray);
            if (!retourTmpUni.IsOperationReussie)
            {
                retour.Add(retourTmpUni);
                return retour;
            }

            #region Indicateurs

            // Loads into the object made by Initialiser instead of creating one, so
            // ValeurPrincipale must not be null; the same holds for MiseEnFormePrincipale below.
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, ValeurPrincipale, IndicateurPrincipal);

            #endregion
            #region Mef

            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, MiseEnFormePrincipale, IndicateurMef);

            #endregion

            #region Charger Tendance

            if (TendanceComparateur1 != null)
            {
                groupe.ChargerIEnregistrable(isChargerDepuisGray, args, TendanceComparateur1, Debut_Tendance1);
            }

            if (TendanceComparateur2 != null)
            {
                groupe.ChargerIEnregistrable(isChargerDepuisGray, args, TendanceComparateur2, Debut_Tendance2);
            }
            #endregion

            #region Alignement

            // Each read also removes its entry from the group. An absent entry gives the third
            // argument (Gauche, Haut, IndicateurPrincipal), the same values Initialiser sets.
            AlignementHorizontal = groupe.GetProprieteAndRemove(NomPropriete_AlignementH, null, EnumAlignementHorizontalDTO.Gauche);
            AlignementVertical = groupe.GetProprieteAndRemove(NomPropriete_AlignementV, null, EnumAlignementVerticalDTO.Haut);
            ChoixAlerte = groupe.GetProprieteAndRemove(NomPropriete_ChoixAlerte, null, EnumChoixAlerte.IndicateurPrincipal);

            #endregion


            #region Couleur

            // Unlike the reads above, no default is passed here.
            CouleurDeFond = groupe.GetProprieteAndRemove(NomPropriete_Backgroundcolor);

            #endregion

            // Errors from the optional values are added to the result instead of ending the load,
            // because every other part has already been read.
            RetourAvecListErreur retourValeurSecondaire = Actualiser_Valeurs(groupe, args, isChargerDepuisGray);
            if (!retourValeurSecondaire.IsOperationReussie)
            {
                retour.AddRange(retourValeurSecondaire);
            }

            return retour;
        }

        /// <summary>
        /// Sauvegarde de l'indicateur
        /// </summary>
        /// <param name="groupe"></param>
        /// <param name="args"></param>
        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);

            #region Indicateurs

            // The main value is always written, while the second and third are written only when
            // set. A missing key on load therefore means the value was null when saved.
            groupe.AjouterIEnregistrable(args, ValeurPrincipale, false, IndicateurPrincipal);
            if (ValeurSecondaire != null)
            {
                groupe.AjouterIEnregistrable(args, ValeurSecondaire, false, Debut_Secondaire);
            }
            if (ValeurTertiaire != null)
            {
                groupe.AjouterIEnregistrable(args, ValeurTertiaire, false, Debut_Tertiaire);
            }

            #endregion
            #region Mef

            groupe.AjouterIEnregistrable(args, MiseEnFormePrincipale, false, IndicateurMef);
            
            #endregion

            // The comparators are passed even when null, and with the flag set to true, unlike the
            // other objects written here.
            groupe.AjouterIEnregistrable(args, TendanceComparateur1, true, Debut_Tendance1);
            groupe.AjouterIEnregistrable(args, TendanceComparateur2, true, Debut_Tendance2);

            // Each default given here is the one Charger falls back to, so a value equal to its
            // default reads back the same.
            groupe.AjouterValeur(AlignementHorizontal, NomPropriete_AlignementH, EnumAlignementHorizontalDTO.Gauche);
            groupe.AjouterValeur(AlignementVertical, NomPropriete_AlignementV, EnumAlignementVerticalDTO.Haut);
            groupe.AjouterValeur(ChoixAlerte, NomPropriete_ChoixAlerte, EnumChoixAlerte.IndicateurPrincipal);
            groupe.AjouterValeur(CouleurDeFond, NomPropriete_Backgroundcolor, null);
        }

        /// <summary>
        /// Copies from another CenterReportKPIDTO after base.Copy; a source of any other type
        /// throws InterneException naming both types.
        /// </summary>
        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);

            var copyIndicateur = elementACopier as CenterReportKPIDTO;
            if (copyIndicateur == null) throw new InterneException(LRMessagesErreur.CopieType + elementACopier.GetType() + " dans un " + GetType());
            // The main value and formatting are copied into the existing objects. The optional
            // values are rebuilt as new objects or set to null to follow the source.
            ValeurPrincipale.Copy(copyIndicateur.ValeurPrincipale, copyArgs);
            ValeurSecondaire = copyIndicateur.ValeurSecondaire == null ? null : new CenterChampDTO();
            ValeurSecondaire?.Copy(copyIndicateur.ValeurSecondaire, copyArgs);
            ValeurTertiaire = copyIndicateur.ValeurTertiaire == null ? null : new CenterChampDTO();
            ValeurTertiaire?.Copy(copyIndicateur.ValeurTertiaire, copyArgs);

            MiseEnFormePrincipale.Copy(copyIndicateur.MiseEnFormePrincipale, copyArgs);

            AlignementHorizontal = copyIndicateur.AlignementHorizontal;
            AlignementVertical = copyIndicateur.AlignementVertical;
            ChoixAlerte = copyIndicateur.ChoixAlerte;
            CouleurDeFond = copyIndicateur.CouleurDeFond;
            Actualiser_Tendances(copyIndicateur, copyArgs);
        }


        /// <summary>
        /// Resets this class's properties to the defaults that Charger and Enregistrer use.
        /// ValeurSecondaire and ValeurTertiaire are not assigned here, so they keep what they held,
        /// which is null on a new instance.
        /// </summary>
        protected override void Initialiser()
        {
            base.Initialiser();
            ValeurPrincipale = new CenterChampDTO();
            MiseEnFormePrincipale = new MiseEnFormeDTO();
            TendanceComparateur1 = null;
            TendanceComparateur2 = null;
            AlignementHorizontal = EnumAlignementHorizontalDTO.Gauche;
            AlignementVertical = EnumAlignementVerticalDTO.Haut;
            ChoixAlerte = EnumChoixAlerte.IndicateurPrincipal;
            CouleurDeFond = null;
        }
        #endregion
        public override string Cle => Debut_CenterKpi;
    }
}
