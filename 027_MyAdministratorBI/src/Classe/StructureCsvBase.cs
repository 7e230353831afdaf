/*
 * Base for CSV layouts of T rows: subclasses supply the ordered columns, one value per column and
 * the import rules. The internal helpers derive header labels, export values and cleaned import
 * cells from that one GetStructure list.
 */
using MyKernel.BI.BI.MyEnum;
using MyResource.BI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyAdministrator.BI.Classe
{

	public abstract class StructureCsvBase<T>
	{
		public abstract bool IsObligatoire(ColonneCsv colonne, List<string> splittedLigne, MyAdministrator.BI.MyEnum.EnumTypeImport typeImport);

		public abstract bool IsMiseAJourPossible { get; }

		public abstract IReadOnlyList<ColonneCsv> GetStructure();

		protected abstract (string Valeur, bool IsFailed) GetValeur(ColonneCsv colonne, T objet);

		internal IEnumerable<string> GetColumnLabels()
		{
			return GetStructure().Select(q => q.Libelle);
		}

		internal IEnumerable<(string Valeur, bool IsFailed)> GetValues(T objet)
		{
			return GetStructure().Select(colonne => GetValeur(colonne, objet));
		}
		internal void NormalizeValues(List<string> ListeValeur)
		{
			IReadOnlyList<ColonneCsv> ListeColonne = GetStructure();

			// Cells are matched to columns by position, so ListeValeur must not be longer than the
			// structure, or ListeColonne[i] throws.
			for (int i = 0; i < ListeValeur.Count; i++)
			{
				if (ListeValeur[i] != null)
				{
					if (ListeValeur[i].Equals(string.Empty, StringComparison.OrdinalIgnoreCase))
					{
						// Runs before the Booleen check, so an empty boolean cell first takes its
						// default, such as Ressource.ValeurFalse.
						ListeValeur[i] = ListeColonne[i].Defaut;
					}
					if (ListeColonne[i].Type == EnumChamp.Booleen)
					{
						if (ListeValeur[i].Equals("x", StringComparison.OrdinalIgnoreCase))
						{
							ListeValeur[i] = Ressource.ValeurTrue;
						}
						else if (ListeValeur[i].Equals(".", StringComparison.OrdinalIgnoreCase))
						{
							ListeValeur[i] = Ressource.ValeurFalse;
						}
					}
					if (ListeColonne[i].Type == EnumChamp.Texte)
					{
						// The ?. is needed because a default can be null, as with the password
						// column of StructureUtilisateurLicence.
						ListeValeur[i] = ListeValeur[i]?.Trim();
					}
				}
			}
		}
	}
}
