using System.Collections.Generic;
using MyCoreBI =  MyKernel.BI;
using MyBuilderBI =  MyBuilder.BI;
using MyPersistanceFW =  MyPersistance.FW.Persistance;
using MyExceptionFw =  MyException.FW;
using MyBuilderEngineInterface =  MyBuilder.Engine.Interface;
using System.Runtime.Serialization;

namespace VelmeRex.BI.Classe.DTO
{
	/// <summary>
	/// DTO pour un champ indicateur choroplèthe du centre de statistiques
	/// </summary>
    [DataContract]
	[MyCoreBI.Attribut.ClasseAutomatizedAttribute(Cle="CenterChampIndicateurChoroplethes")]
	public sealed class CenterChampIndicateurChoroplethesDTO : CenterChampDTO, MyCoreBI.BI.Interface.ICopyable
	{
		#region Constructeur
		/// <summary>
		/// Constructeur par défaut
		/// </summary>
		public CenterChampIndicateurChoroplethesDTO()
			: base()
		{
			// Puts the choropleth lists and the flag in their default state once the base
			// constructor has run, so a new instance holds two empty lists rather than null.
			Initialiser();
		}
		#endregion
        #region Propriétés
        /// <summary>
        /// Récupère les couleurs de chaque partie de la choroplèthe.
        /// </summary>
        /// 
        [DataMember(Name = "choroplethsColors")]
        [MyCoreBI.Attribut.ProprieteAutomatizedAttribute(Cle = "choroplethsColors", ValeurParDefaut = "$ new List<string>()$", TypeDeCopie = MyCoreBI.Attribut.EnumCasDeCopie.ListeDeTypeDeBase)]
        public List<string> CouleursChoroplethes { get; set; }
        /// <summary>
        /// Récupère les seuils de chaque partie de la choroplèthe.
        /// </summary>
        [DataMember(Name = "choroplethsSteps")]
        [MyCoreBI.Attribut.ProprieteAutomatizedAttribute(Cle = "choroplethsSteps", ValeurParDefaut = "$ new List<double>()$", TypeDeCopie = MyCoreBI.Attribut.EnumCasDeCopie.ListeDeTypeDeBase)]
        public List<double> SeuilsChoroplethes { get; set; }
        /// <summary>
        /// Récupère un booléen vrai, si il faut appliquer un pourcentage sur les seuils des choroplèthes.
        /// </summary>
        [DataMember(Name = "arePercentSteps")]
        [MyCoreBI.Attribut.ProprieteAutomatizedAttribute(Cle = "arePercentSteps", ValeurParDefaut = false)]
        public bool IsSeuilPourcent { get; set; }
        #endregion

        #region Méthodes redéfinies
        /// <summary>
        /// Crée une instance de CenterChampIndicateurChoroplethesDTO avec les valeurs par défaut
        /// </summary>
        /// <returns>La nouvelle instance</returns>
        public override MyCoreBI.BI.Interface.ICopyable CreerInstance()
		{
			return new CenterChampIndicateurChoroplethesDTO();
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
            // The base fields are read first. If that fails, its result is returned as it is and
            // none of the choropleth keys are read.
            var retourBase = base.Charger(groupe, args, isChargerDepuisGray);
			if (!retourBase.IsOperationReussie)
				return retourBase;

            // Couleurs
            groupe.FillIListAndRemove(CouleursChoroplethes, "choroplethsColors");
            // Seuils
            groupe.FillIListAndRemove(SeuilsChoroplethes, "choroplethsSteps");
            // Pourcentages
            IsSeuilPourcent = groupe.GetProprieteAndRemove<bool>("arePercentSteps");

			// The keys that were read have been removed from the group by the calls above, so
			// whatever is left in it afterwards was not claimed by this class or its base.
			return retour;
		}
		/// <summary>
		/// Enregistrer
		/// </summary>
		/// <param name="groupe"></param>
		/// <param name="args"></param>
		public override void Enregistrer(MyPersistanceFW.Classe.GroupePersistantDico groupe, MyPersistanceFW.Interface.EnumEnregistrerArgs args)
		{
			// The base fields are written before the choropleth keys, which follows the same order
			// as Charger.
			base.Enregistrer(groupe, args);

			// Couleurs
            groupe.AjouterFromIList(CouleursChoroplethes, "choroplethsColors");
            // Seuils
            groupe.AjouterFromIList(SeuilsChoroplethes, "choroplethsSteps");
            // Pourcentages
            groupe.AjouterValeur< bool>(IsSeuilPourcent, "arePercentSteps", false);
			
		}
		/// <summary>
		/// Copy
		/// </summary>
		/// <param name="elementACopier"></param>
		/// <param name="copyArgs"></param>
		public override void Copy(MyCoreBI.BI.Interface.ICopyable elementACopier, MyCoreBI.BI.Interface.CopyArgs copyArgs)
		{
			// The base copy runs before the type check, so a mismatched element has already had
			// its base fields copied when the exception is thrown.
			base.Copy(elementACopier, copyArgs);
			var element = elementACopier as CenterChampIndicateurChoroplethesDTO;
			if (element == null)
				throw (new MyCore.FW.Classe.InterneException("L'élément à copier est de type " + elementACopier.GetType() + " au lieu de " + GetType()));

            // New lists are built so that the copy and the source never share a list. Changing the
            // colours or thresholds on one afterwards leaves the other as it was.
            CouleursChoroplethes = new List<string>(element.CouleursChoroplethes);
            SeuilsChoroplethes = new List<double>(element.SeuilsChoroplethes);
            IsSeuilPourcent = element.IsSeuilPourcent;
            
        }
		/// <summary>
		/// Initialiser
		/// </summary>
		protected override void Initialiser()
		{
			base.Initialiser();
            // The colours and thresholds are kept as two separate lists. Nothing here checks that
            // they have the same length.
            CouleursChoroplethes = new List<string>();
            SeuilsChoroplethes = new List<double>();
            IsSeuilPourcent = false;
        }
        #endregion

        #region Propriétés héritées
        /// <summary>
        /// Valeur attendue par le DTO en valeur dans le dictionnaire.
        /// </summary>
        public override string Cle => "CenterChampIndicateurChoroplethes";
        #endregion
    }
}
