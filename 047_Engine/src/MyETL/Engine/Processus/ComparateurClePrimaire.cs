/*
 * Orders records by their primary key fields, taken in the order of the given index collection.
 * Each field is compared by its EnumChamp type, and the first field that differs decides the
 * result. Records that are equal on every key field compare as 0.
 */
using System.Collections.Generic;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;

namespace MyETL.Engine.Processus
{
	public sealed class ComparateurClePrimaire : IComparer<Enregistrement>
	{
		private readonly IReadOnlyCollection<IMyIndex<EnumChamp>> _IndexClePrimaireOrigine;

		internal ComparateurClePrimaire(IReadOnlyCollection<IMyIndex<EnumChamp>> indexClePrimaireOrigine)
		{
			_IndexClePrimaireOrigine = indexClePrimaireOrigine;
		}

		public int Compare(Enregistrement x, Enregistrement y)
		{
			foreach (var index in _IndexClePrimaireOrigine)
			{
				// A null sorts first; two null values compare as equal and move on to the next key
				// field.
				if (x[index.Index] == null)
				{
					if (y[index.Index] == null)
					{
						continue;
					}

					return -1;
				}

				if (y[index.Index] == null)
				{
					return 1;
				}

				var valeurComparee = 0;

				// A type with no case here leaves valeurComparee at 0, so that field counts as
				// equal.
				switch (index.Element)
				{
					case EnumChamp.Texte:
						var instance = new NullSafeStringComparer();
						// The cast expects a string; the other cases unbox and throw
						// InvalidCastException if the stored value is not exactly that type, e.g.
						// a long in an Entier field.
						valeurComparee = instance.Compare((string)x[index.Index], (string)y[index.Index]);
						break;
					case EnumChamp.Entier:
						valeurComparee = ((int)x[index.Index]).CompareTo((int)y[index.Index]);
						break;
					case EnumChamp.Decimal:
						valeurComparee = ((decimal)x[index.Index]).CompareTo((decimal)y[index.Index]);
						break;
					// DateHeure, Date and Heure all compare the full DateTime value.
					case EnumChamp.DateHeure:
						valeurComparee = ((System.DateTime)x[index.Index]).CompareTo((System.DateTime)y[index.Index]);
						break;
					case EnumChamp.Date:
						valeurComparee = ((System.DateTime)x[index.Index]).CompareTo((System.DateTime)y[index.Index]);
						break;
					case EnumChamp.Heure:
						valeurComparee = ((System.DateTime)x[index.Index]).CompareTo((System.DateTime)y[index.Index]);
						break;
					case EnumChamp.Booleen:
						valeurComparee = ((bool)x[index.Index]).CompareTo((bool)y[index.Index]);
						break;
				}

				// Example: keys (Entier, Texte) with (5,"a") against (5,"b"): the first field
				// gives 0, so the text field decides.
				if (valeurComparee != 0)
				{
					return valeurComparee;
				}
			}
			
			// Also reached when the key collection is empty, making every pair equal.
			return 0;
		}
	}
}
