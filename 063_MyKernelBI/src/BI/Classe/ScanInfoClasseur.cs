/*
 * Immutable data-contract struct carrying the outcome of a scan: a count of obsolete elements,
 * extension errors, a flag, the models used with their fields, and a list of attributes.
 */
using System;
using MyException.FW.Classe;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MyKernel.BI.BI.Classe
{
	[DataContract(Name = "ScanInfoClasseur")]
	public readonly struct ScanInfoClasseur
	{
		#region Constructeur

		public ScanInfoClasseur(int nombreElementsObsoletes, List<RetourAvecErreur> erreursExtensions, bool hasInside, IReadOnlyList<Tuple<Modele, IReadOnlyList<Champ>>> modelesEtChamps, List<string> attributs)
		{
			NombreElementsObsoletes = nombreElementsObsoletes;
			ErreursExtensions = erreursExtensions;
			HasInside = hasInside;
			// Lists are stored as passed, so readonly does not stop callers from changing their
			// contents.
			ModelesEtChampsUtilised = modelesEtChamps;
			Attributs = attributs;
		}

		#endregion

		#region Accesseurs

		public int NombreElementsObsoletes { get; init; }
		public List<RetourAvecErreur> ErreursExtensions { get; init; }
		public bool HasInside { get; init; }
		public IReadOnlyList<Tuple<Modele, IReadOnlyList<Champ>>> ModelesEtChampsUtilised { get; init; }
		public List<string> Attributs { get; init; }

		#endregion
	}
}
