using System;
using System.Collections.Generic; 
using System.Runtime.Serialization;

namespace MyKernel.BI.BI.Classe
{
	/// <summary>
	/// La définition de la recherche de l'analyse des impacts.
	/// </summary>
	[DataContract(Name = "ImpactEtDependanceAnalyseDetailParametres", Namespace = "TelbeZa.DataContract")]
	public sealed class ImpactEtDependanceAnalyseDetailParametres
	{
		/// <summary>
		/// La liste des champs à rechercher
		/// </summary> 
		[DataMember(Name = "IdChamps")]
		public IEnumerable<(string FullPath, string Legende)> IdChamps;
		
		/// <summary>
		/// Date à compter de laquelle on va rechercher les logs
		/// </summary>
		[DataMember(Name = "DepuisLe")]
		public DateTime DepuisLe;
		
		/// <summary>
		/// Liste incluse des des ID des diffusions - Optionnel
		/// </summary>
		[DataMember(Name = "IdsDiffusions")]
		public List<string> IdsDiffusions;
		
		/// <summary>
		/// Liste incluse des des ID des tableaux de bord - Optionnel
		/// </summary>
		[DataMember(Name = "IdsTableauxDeBord")]
		public List<string> IdsTableauxDeBord;

		/// <summary>
		/// Constructeur par défaut.
		/// </summary>
		/// <param name="idChamps"></param>
		/// <param name="depuisLe"></param>
		/// <param name="idsDiffusions"></param>
		/// <param name="idsTableauxDeBord"></param>
		public ImpactEtDependanceAnalyseDetailParametres(IEnumerable<(string FullPath, string Legende)> idChamps,
			DateTime depuisLe,
			List<string> idsDiffusions,
			List<string> idsTableauxDeBord)
		{
			// The field identifiers are a sequence of (FullPath, Legende) tuples kept by
			// reference, so a lazy sequence is not evaluated here.
			this.IdChamps = idChamps;
			this.DepuisLe = depuisLe;
			// These lists are optional filters and may be null.
			this.IdsDiffusions = idsDiffusions;
			this.IdsTableauxDeBord = idsTableauxDeBord;
		}
	}
}
