/*
 * Lists a start time followed by up to nbFrequence later times, each step minutes after the
 * previous one, keeping only those whose day of the month matches the start.
 */
using System;
using System.Collections.Generic;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe;

#region Fréquence
public sealed partial class Frequence : ICopyable, IEnregistrable
{
    public IEnumerable<DateTime> GetDates(DateTime dateDebut, int nbFrequence, int step)
    {
        yield return dateDebut;

        if (nbFrequence != 0 && step != 0)
        {
            DateTime dt = dateDebut;

            for (int i = 0; i < nbFrequence; i++)
            {
                dt = dt.AddMinutes(step); // dt prend dt + step minutes

                // For example, a start at 23:00 with step 30 and nbFrequence 3 yields 23:00 and
                // 23:30; 00:00 and 00:30 fall on another day and are skipped.
                if (dt.Day == dateDebut.Day) // Si dt est tjs dans le même jour
                {
                    yield return dt;
                }
            }
        }
    }
}

#endregion
