using MyCoreBI =  MyKernel.BI;
using MyBuilderBI =  MyBuilder.BI;
using MyPersistanceFW =  MyPersistance.FW.Persistance;
using MyExceptionFw =  MyException.FW;
using MyBuilderEngineInterface =  MyBuilder.Engine.Interface;
using System.Runtime.Serialization;

namespace VelmeRex.BI.Classe.DTO
{
	/// <summary>
	/// DTO pour un champ indicateur marqueur du centre de statistiques
	/// </summary>
    [DataContract]
	[MyCoreBI.Attribut.ClasseAutomatizedAttribute(Cle="CenterChampIndicateurMarqueur")]

	public sealed class CenterChampIndicateurMarqueurDTO : CenterChampDTO, MyCoreBI.BI.Interface.ICopyable
	{
		#region Constructeur
		/// <summary>
		/// Constructeur par défaut
		/// </summary>
		public CenterChampIndicateurMarqueurDTO()
			: base()
		{
			// Resets the map representation to Aucun and the marker colour to null after the base
			// constructor has run.
			Initialiser();
		}
		#endregion
        #region Propriétés
        /// <summary>
        /// Récupère la representation de la carte.
        /// </summary>
        [DataMember(Name = "mapRepresentation")]
        [MyCoreBI.Attribut.ProprieteAutomatizedAttribute(Cle = "mapRepresentation", ValeurParDefaut = default(MyBuilderBI.BI.MyEnum.EnumRepresentationCarte))]
        public MyBuilderBI.BI.MyEnum.EnumRepresentationCarte RepresentationCarte { get; set; }
        /// <summary>
        /// Récupère la couleur des marqueurs.
        /// </summary>
        [DataMember(Name = "markersColor")]
        [MyCoreBI.Attribut.ProprieteAutomatizedAttribute(Cle = "markersColor", ValeurParDefaut = null)]
        public string CouleurMarqueurs { get; set; }
        #endregion
        #region Méthodes redéfinies
        /// <summary>
        /// Crée une instance de CenterChampIndicateurMarqueurDTO avec les valeurs par défaut
        /// </summary>
        /// <returns>La nouvelle instance</returns>
        public override MyCoreBI.BI.Interface.ICopyable CreerInstance()
		{
			return new CenterChampIndicateurMarqueurDTO();
		}
		/// <summary>
		/// Charger
		/// </summary>
		/// <param name="groupe"></param>
		/// <param name="args"></param>
		/// <param name="isChargerDepuisGray"></param>
		/// <returns></returns>
		public override MyExceptionFw.Classe.RetourAvecListErreur Charger(MyPersistanceFW.Classe.GroupePersistantDico groupe, MyPersistanceFW.Interface.EnumEnregistrerArgs args, bool isChargerDepuisGray)
		{
			var retour = new MyExceptionFw.Classe.RetourAvecListErreur();
            // If the base fields fail to load, the base result is returned and the map keys are
            // left in the group.
            var retourBase = base.Charger(groupe, args, isChargerDepuisGray);
			if (!retourBase.IsOperationReussie)
				return retourBase;

            // RepresentationCarte
            RepresentationCarte = groupe.GetProprieteAndRemove<MyBuilderBI.BI.MyEnum.EnumRepresentationCarte>("mapRepresentation");
            // CouleurMarqueurs
            CouleurMarqueurs = groupe.GetProprieteAndRemove("markersColor");
            return retour;
		}
		/// <summary>
		/// Enregistrer
		/// </summary>
		/// <param name="groupe"></param>
		/// <param name="args"></param>
		public override void Enregistrer(MyPersistanceFW.Classe.GroupePersistantDico groupe, MyPersistanceFW.Interface.EnumEnregistrerArgs args)
		{
			// Aucun and null are given as the defaults here, and they match Initialiser and the
			// attributes. Keep these values aligned when changing any of them.
			base.Enregistrer(groupe, args);
            // RepresentationCarte
            groupe.AjouterValeur ( RepresentationCarte, "mapRepresentation", default(MyBuilderBI.BI.MyEnum.EnumRepresentationCarte));
            // CouleurMarqueurs
            groupe.AjouterValeur(CouleurMarqueurs, "markersColor", null);
        }
		/// <summary>
		/// Copy
		/// </summary>
		/// <param name="elementACopier"></param>
		/// <param name="copyArgs"></param>
		public override void Copy(MyCoreBI.BI.Interface.ICopyable elementACopier, MyCoreBI.BI.Interface.CopyArgs copyArgs)
		{
			// Copies the base fields first, then checks the type. A mismatched element throws only
			// after the base copy has been done.
			base.Copy(elementACopier, copyArgs);
			var element = elementACopier as CenterChampIndicateurMarqueurDTO;
			if (element == null)
				throw (new MyCore.FW.Classe.InterneException("L'élément à copier est de type " + elementACopier.GetType() + " au lieu de " + GetType()));
            // RepresentationCarte
            RepresentationCarte = element.RepresentationCarte;
            // CouleurMarqueurs
            CouleurMarqueurs = element.CouleurMarqueurs;
		}
        /// <summary>
        /// Initialiser
        /// </summary>
        protected override void Initialiser()
        {
            base.Initialiser();
            // Must stay the same as the ValeurParDefaut on the attribute and the default given in
            // Enregistrer.
            RepresentationCarte = default(MyBuilderBI.BI.MyEnum.EnumRepresentationCarte);
            CouleurMarqueurs = null;
        }
        #endregion
        #region Propriétés héritées
        /// <summary>
        /// Valeur attendue par le DTO en valeur dans le dictionnaire.
        /// </summary>
        public override string Cle => "CenterChampIndicateurMarqueur";
        #endregion
    }
}
