using MyCoreBI =  MyKernel.BI;
using MyBuilderBI =  MyBuilder.BI;
using MyPersistanceFW =  MyPersistance.FW.Persistance;
using MyExceptionFw =  MyException.FW;
using MyBuilderEngineInterface =  MyBuilder.Engine.Interface;
using System.Runtime.Serialization;

namespace VelmeRex.BI.Classe.DTO
{
	/// <summary>
	/// DTO pour un champ indicateur infobulle du centre de statistiques
	/// </summary>
    [DataContract]
	[MyCoreBI.Attribut.ClasseAutomatizedAttribute(Cle="CenterChampIndicateurInfobulle")]
	public sealed class CenterChampIndicateurInfobulleDTO : CenterChampDTO, MyCoreBI.BI.Interface.ICopyable
	{
		#region Constructeur
		/// <summary>
		/// Constructeur par défaut
		/// </summary>
		public CenterChampIndicateurInfobulleDTO()
			: base()
		{
			// This class adds no fields of its own. Creating, loading, saving and copying all rely
			// on the base class only.
			Initialiser();
		}
		#endregion

		#region Méthodes redéfinies
		/// <summary>
		/// Crée une instance de CenterChampIndicateurInfobulleDTO avec les valeurs par défaut
		/// </summary>
		/// <returns>La nouvelle instance</returns>
		public override MyCoreBI.BI.Interface.ICopyable CreerInstance()
		{
			return new CenterChampIndicateurInfobulleDTO();
		}
		/// <summary>
		/// Copy
		/// </summary>
		/// <param name="elementACopier"></param>
		/// <param name="copyArgs"></param>
		public override void Copy(MyCoreBI.BI.Interface.ICopyable elementACopier, MyCoreBI.BI.Interface.CopyArgs copyArgs)
		{
			// Unlike the other field classes, this one does not check the type of the element, so
			// the base copy accepts any copyable element it is given.
			base.Copy(elementACopier, copyArgs);
		}
		#endregion

        #region Propriétés héritées
        /// <summary>
        /// Valeur attendue par le DTO en valeur dans le dictionnaire.
        /// </summary>
        public override string Cle => "CenterChampIndicateurInfobulle";
        #endregion
    }
}
