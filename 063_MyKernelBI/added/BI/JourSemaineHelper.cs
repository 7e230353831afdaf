using System;
using System.Globalization;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Le libellé d'un jour de la semaine, dans la culture courante.
    /// </summary>
    public static class JourSemaineHelper
    {
        public static string GetLibelle(DayOfWeek jour) => CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(jour);
    }
}
