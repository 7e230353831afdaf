using MyBuilder.BI.BI.MyEnum;

using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;

using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyCore.FW.Classe;
using MyPersistance.FW.Persistance.Interface;

using System.Runtime.Serialization;

namespace VelmeRex.BI.Classe.DTO
{
    using NomCle = Nom;

    /// <summary>
    /// champs de chart
    /// </summary>
    [DataContract]
    [ClasseAutomatized(Cle = "CenterChampChart")]
    public sealed class CenterChampChartDTO : CenterChampDTO, ICopyable, IEnregistrable
    {
        #region Attributs privées

        /// <summary>
        /// position de l'indicateur de chargement du graphique
        /// </summary>
        /// <value>The position indicateur graphique.</value>
        [DataMember(Name = "positionChartFieldReport")]
        [ProprieteAutomatized(Cle = "positionChartFieldReport", ValeurParDefaut = default(EnumPositionIndicateurGraphique))]
        public EnumPositionIndicateurGraphique PositionIndicateurGraphique { get; set; }

        /// <summary>
        /// drill on field
        /// </summary>
        /// <value>La drill.</value>
        [DataMember(Name = "isDrill")]
        [ProprieteAutomatized(Cle = "isDrill", ValeurParDefaut = false)]
        public bool IsDrill { get; set; }

        #endregion Attributs privées

        #region Constructeurs

        /// <summary>
        /// Initializes a new instance of the <see cref="CenterChampChartDTO"/> class.
        /// </summary>
        public CenterChampChartDTO()
        {
            // Runs the override, which calls the base reset before resetting the chart fields.
            Initialiser();
        }

        #endregion Constructeurs

        #region ICopyable implementation

        /// <summary>
        /// Creer the instance.
        /// </summary>
        public override ICopyable CreerInstance()
        {
            return new CenterChampChartDTO();
        }

        #endregion ICopyable implementation

        #region IEnregistrable implementation

        /// <summary>
        /// Charger the specified groupe, args and isChargerDepuisGray.
        /// </summary>
        /// <param name="groupe">Groupe.</param>
        /// <param name="args">Arguments.</param>
        /// <param name="isChargerDepuisGray">If set to <c>true</c> is charger depuis gray.</param>
        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Errors from the base load are returned directly; this list is returned empty on
            // success.
            RetourAvecListErreur retour = new RetourAvecListErreur();

            // The base fields are loaded first, and the base Charger also resets the whole
            // instance through the virtual Initialiser.
            RetourAvecListErreur pRetour = base.Charger(groupe, args, isChargerDepuisGray);
            if (!pRetour.IsOperationReussie)
            {
                // If the base load fails, the chart fields are left at their reset values.
                return pRetour;
            }

            // A missing key falls back to the enum's default value, the same value Initialiser
            // sets.
            PositionIndicateurGraphique = groupe.GetProprieteAndRemove(NomCle.PROPRIETE_POSITIONINDICATEURGRAPHIQUE, null, default(EnumPositionIndicateurGraphique));
            IsDrill = groupe.GetProprieteAndRemove(NomCle.PROPRIETE_ISDRILL, null, false);

            return retour;
        }

        /// <summary>
        /// Enregistrer the specified groupe and args.
        /// </summary>
        /// <param name="groupe">Groupe.</param>
        /// <param name="args">Arguments.</param>
        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // The base fields are written before the chart fields, matching the load order.
            base.Enregistrer(groupe, args);

            groupe.AjouterValeur(PositionIndicateurGraphique, NomCle.PROPRIETE_POSITIONINDICATEURGRAPHIQUE, default(EnumPositionIndicateurGraphique));
            groupe.AjouterValeur(IsDrill, NomCle.PROPRIETE_ISDRILL, false);
        }

        /// <summary>
        /// Gets the cle.
        /// </summary>
        /// <value>The cle.</value>
        public override string Cle => NomCle.CHAMP_GRAPHIQUE;

        /// <summary>
        /// Copy the specified elementACopier and copyArgs.
        /// </summary>
        /// <param name="elementACopier">Element a copie.</param>
        /// <param name="copyArgs">Copy arguments.</param>
        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // The base copy runs before the type check and throws first on an unrelated type, so
            // this check only matters for a different CenterChampDTO subtype.
            base.Copy(elementACopier, copyArgs);

            if ((elementACopier is not CenterChampChartDTO copieChampChart))
            {
                throw new InterneException(ExceptionMessage.CONVERSION_ICOPIABLE_IMPOSSIBLE + elementACopier.GetType() + ExceptionMessage.VERS + GetType());
            }

            PositionIndicateurGraphique = copieChampChart.PositionIndicateurGraphique;
            IsDrill = copieChampChart.IsDrill;
        }

        /// <summary>
        /// Initialiser this instance.
        /// </summary>
        protected override void Initialiser()
        {
            base.Initialiser();

            // default is the enum's zero value, the same fallback used when loading and saving.
            PositionIndicateurGraphique = default;
            IsDrill = false;
        }

        #endregion IEnregistrable implementation
    }
}
