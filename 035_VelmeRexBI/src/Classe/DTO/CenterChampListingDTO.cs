using MyCore.FW.Classe;
using MyExceptionFw = MyException.FW;
using MyPersistanceFW = MyPersistance.FW.Persistance;
using MyCoreBI = MyKernel.BI;
using MyBuilderBI = MyBuilder.BI;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

[assembly: InternalsVisibleTo("VelmeRex.BI.Test")]
namespace VelmeRex.BI.Classe.DTO
{
	/// <summary>
	/// DTO pour un champ listing du centre de statistiques
	/// </summary>
	[DataContract]
	[MyCoreBI.Attribut.ClasseAutomatizedAttribute(Cle="CenterChampListing")]
	public sealed class CenterChampListingDTO : CenterChampDTO, MyCoreBI.BI.Interface.ICopyable
	{
		#region Constructeur
		/// <summary>
		/// Constructeur par défaut
		/// </summary>
		public CenterChampListingDTO()
			: base()
		{
			// Sets the listing defaults: not aggregated, no subtotal, sort index 0, an empty link,
			// no width and the Specification type.
			Initialiser();
		}
		#endregion

		#region Propriétés
		/// <summary>
		/// Récupère ou définit l'agrégation de la colonne
		/// </summary>
		[DataMember(Name = "isAggreged")]
		[MyCoreBI.Attribut.ProprieteAutomatizedAttribute(Cle = "isAggreged", ValeurParDefaut=false)]
		public bool IsAgrege { get; set; }
		/// <summary>
		/// Récupère ou définit si le sous-total existe
		/// </summary>  
		[DataMember(Name = "hasSubTotal")]
		[MyCoreBI.Attribut.ProprieteAutomatizedAttribute(Cle = "hasSubTotal", ValeurParDefaut = false)]
		public bool HasSousTotal { get; set; }
		/// <summary>
		/// Récupère ou définit l'index de la colonne de tri
		/// </summary>
		[DataMember(Name = "sortIndex")]
		[MyCoreBI.Attribut.ProprieteAutomatizedAttribute(Cle = "sortIndex", ValeurParDefaut=0)]
		public int IndexTri { get; set; }
		/// <summary>
		/// Récupère ou définit l'hyperlien
		/// </summary>
		[DataMember(Name = "hyperlink")]
		[MyCoreBI.Attribut.ProprieteAutomatizedAttribute(Cle = "hyperlink", ValeurParDefaut="")]
		public string LienHypertexte { get; set; }
		/// <summary>
		/// Récupère ou définit la largeur de la colonne
		/// </summary>
		[DataMember(Name = "columnWidth")]

		[MyCoreBI.Attribut.ProprieteAutomatizedAttribute(Cle = "columnWidth", ValeurParDefaut=null)]
		public int? LargeurColonne { get; set; }
		/// <summary>
		/// Récupère ou définit le type d'axe (champ, axe progressif, ou table de données)
		/// </summary>
		[DataMember(Name = "type")]
		[MyCoreBI.Attribut.ProprieteAutomatizedAttribute(Cle = "type", ValeurParDefaut= default(MyCoreBI.BI.MyEnum.EnumChamp))]
		public MyCoreBI.BI.MyEnum.EnumChamp Type { get; set; }
		#endregion
		#region Méthodes redéfinies
		/// <summary>
		/// Crée une instance de CenterChampListingDTO avec les valeurs par défaut
		/// </summary>
		/// <returns>La nouvelle instance</returns>
		public override MyCoreBI.BI.Interface.ICopyable CreerInstance()
		{
			return new CenterChampListingDTO();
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

			// The base fields are loaded first. On failure the base result is returned and the
			// listing keys stay in the group.
			var retourBase = base.Charger(groupe, args, isChargerDepuisGray);
			if (!retourBase.IsOperationReussie)
				return retourBase;

			// IsAgrege
			IsAgrege = groupe.GetProprieteAndRemove<bool>("isAggreged");
			// HasSousTotal
			HasSousTotal = groupe.GetProprieteAndRemove<bool>("hasSubTotal");
			// IndexTri
			IndexTri = groupe.GetProprieteAndRemove<int>("sortIndex");
			// LienHypertexte
			LienHypertexte = groupe.GetProprieteAndRemove("hyperlink", null, string.Empty);
			// LargeurColonne
			LargeurColonne = groupe.GetProprieteAsNullableAndRemove<int>("columnWidth");
			// Type
			Type = groupe.GetProprieteAndRemove<MyCoreBI.BI.MyEnum.EnumChamp>("type", null, default(MyCoreBI.BI.MyEnum.EnumChamp));


			return retour;
		}
		/// <summary>
		/// Enregistrer
		/// </summary>
		/// <param name="groupe"></param>
		/// <param name="args"></param>
		public override void Enregistrer(MyPersistanceFW.Classe.GroupePersistantDico groupe, MyPersistanceFW.Interface.EnumEnregistrerArgs args)
		{
			// The base fields are written before the listing keys, following the same order as
			// Charger.
			base.Enregistrer(groupe, args);

			// IsAgrege
			groupe.AjouterValeur<bool>(IsAgrege, "isAggreged", false);
			// HasSousTotal
			groupe.AjouterValeur<bool>(HasSousTotal, "hasSubTotal", false);
			// IndexTri
			groupe.AjouterValeur<int>(IndexTri, "sortIndex", 0);
			// LienHypertexte
			groupe.AjouterValeur(LienHypertexte, "hyperlink", string.Empty);
			// LargeurColonne
			if (LargeurColonne.HasValue)
				groupe.AjouterValeur<int>(LargeurColonne.Value, "columnWidth");
			// Type
			groupe.AjouterValeur<MyCoreBI.BI.MyEnum.EnumChamp>(Type, "type", default(MyCoreBI.BI.MyEnum.EnumChamp));
		}
		/// <summary>
		/// Copy
		/// </summary>
		/// <param name="elementACopier"></param>
		/// <param name="copyArgs"></param>
		public override void Copy(MyCoreBI.BI.Interface.ICopyable elementACopier, MyCoreBI.BI.Interface.CopyArgs copyArgs)
		{
			base.Copy(elementACopier, copyArgs);

			// The base fields have already been copied by the time the type is checked.
			var element = elementACopier as CenterChampListingDTO;
			if (element == null)
				throw (new MyCore.FW.Classe.InterneException("L'élément à copier est de type " + elementACopier.GetType() + " au lieu de " + GetType()));

			IsAgrege = element.IsAgrege;
			HasSousTotal = element.HasSousTotal;
			IndexTri = element.IndexTri;
			LienHypertexte = element.LienHypertexte;
			LargeurColonne = element.LargeurColonne;
			Type = element.Type;
		}
		/// <summary>
		/// Initialiser
		/// </summary>
		protected override void Initialiser()
		{
			base.Initialiser();

			IsAgrege = false;
			HasSousTotal = false;
			IndexTri = 0;
			// The default is an empty string, not null, which matches the fallback used in Charger
			// and Enregistrer.
			LienHypertexte = string.Empty;
			LargeurColonne = null;
			Type = default(MyCoreBI.BI.MyEnum.EnumChamp);
		}
		#endregion

		#region Propriétés héritées
		/// <summary>
		/// Valeur attendue par le DTO en valeur dans le dictionnaire.
		/// </summary>
		public override string Cle => "CenterChampListing";
		#endregion
	}
}
