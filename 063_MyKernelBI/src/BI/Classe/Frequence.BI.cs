/*
 * Produces a series of times that starts at a reference time and advances by a fixed number of
 * minutes.
 */
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe;

public sealed partial class Frequence : ICopyable, IEnregistrable
{
	public IEnumerable<DateTime> GetHeures(DateTime heureValeurDeReference, int nbDeValeur, int pas)
	{
		yield return heureValeurDeReference;

		if (nbDeValeur == 0 || pas == 0)
			yield break;

		DateTime value = heureValeurDeReference;
		for (int i = 0; i < nbDeValeur; i++)
		{
			value = value.AddMinutes(pas);
			// Only the day of the month is compared: with 23:00, step 30 and count 3, the method
			// yields 23:00 and 23:30 and skips 00:00 and 00:30.
			if (value.Day != heureValeurDeReference.Day)
				continue;

			yield return value;
		}
	}
}
