using System.Runtime.Serialization;

namespace MyKernel.BI.BI.Classe
{
	/// <summary>
	/// le résultat de l'analyse au format
	/// </summary>
	[DataContract(Name = "ImpactEtDependanceAnalyseDetail", Namespace = "TelbeZa.DataContract")]
	public sealed class ImpactEtDependanceAnalyseDetail
	{
		/// <summary>
		/// Les détails des tableaux de bord
		/// </summary>
		[DataMember(Name = "DetailsTableauDeBord")]
	    public System.Collections.Generic.List<ImpactEtDependanceDetailTableauDeBord> DetailsTableauDeBord;
	
		/// <summary>
		/// Les détails des diffusions
		/// </summary>
		[DataMember(Name = "DetailsDiffusion")]
		public System.Collections.Generic.List<ImpactEtDependanceDetailDiffusion> DetailsDiffusion;
	
		/// <summary>
		/// Les détails des classeurs autres que tableaux de bord et diffusions
		/// </summary>
		[DataMember(Name = "DetailsClasseur")]
		public System.Collections.Generic.List<ImpactEtDependanceDetailClasseur> DetailsClasseur;

		/// <summary>
		/// Constructeur par défaut.
		/// </summary>
		/// <param name="detailsTableauDeBord"></param>
		/// <param name="detailsDiffusion"></param>
		/// <param name="detailsClasseur"></param>
		public ImpactEtDependanceAnalyseDetail(System.Collections.Generic.List<ImpactEtDependanceDetailTableauDeBord> detailsTableauDeBord,
			System.Collections.Generic.List<ImpactEtDependanceDetailDiffusion> detailsDiffusion,
			System.Collections.Generic.List<ImpactEtDependanceDetailClasseur> detailsClasseur)
		{
			// The lists are stored by reference, not copied, and nulls are accepted.
			DetailsTableauDeBord = detailsTableauDeBord;
			DetailsDiffusion = detailsDiffusion;
			DetailsClasseur = detailsClasseur;
		}
	}
}
