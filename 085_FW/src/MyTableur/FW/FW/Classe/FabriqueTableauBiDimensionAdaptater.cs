/*
 * Builds a ReadOnlyTableauBiDimensionAdaptater from an inner table and a select function. Because
 * this is a generic method, T and U are inferred from the arguments.
 */
using System;
using MyTableur.FW.FW.Interface;

namespace MyTableur.FW.FW.Classe
{
	public static class FabriqueTableauBiDimensionAdaptater
	{
		public static ReadOnlyTableauBiDimensionAdaptater<T, U> Construire<T, U>(IReadOnlyTableauBiDimension<T> innerTableau, Func<T, U> select)
		{
			return new ReadOnlyTableauBiDimensionAdaptater<T, U>(innerTableau, select);
		}
	}
}
