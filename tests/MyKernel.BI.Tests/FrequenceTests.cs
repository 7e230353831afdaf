using System;
using GalroVik.FW.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using Xunit;

namespace MyKernel.BI.Tests
{
    /// <summary>
    /// Une tâche planifiée est lancée quand Frequence.ValiderFrequence accepte l'instant d'exécution.
    /// </summary>
    public class FrequenceTests
    {
        [Fact]
        public void UneTacheQuotidienneSeRelanceLeLendemainALHeureDeDebut()
        {
            var frequence = new Frequence { IsRecurrenceActive = true, FrequenceType = EnumFrequenceMAJ.Quotidienne, DateDebut = new DateTime(2026, 3, 2, 8, 0, 0) };

            Assert.True(Frequence.ValiderFrequence(frequence, new DateTime(2026, 3, 3, 8, 0, 0)));
            Assert.False(Frequence.ValiderFrequence(frequence, new DateTime(2026, 3, 3, 9, 0, 0)));
        }

        [Fact]
        public void LeQuatriemeLundiQuiEstAussiLeDernierLanceUneTacheDuQuatriemeLundi()
        {
            var frequence = new Frequence
            {
                IsRecurrenceActive = true,
                FrequenceType = EnumFrequenceMAJ.Mensuelle,
                RecurrenceMois = EnumRecurrenceMensuelle.JoursDeLaSemaine,
                PositionOrdinale = EnumPositionOrdinale.Fourth,
                JourDelaSemaine = DayOfWeek.Monday,
                DateDebut = new DateTime(2026, 1, 1, 8, 0, 0),
            };

            // Février 2026 a quatre lundis : 2, 9, 16 et 23.
            Assert.True(Frequence.ValiderFrequence(frequence, new DateTime(2026, 2, 23, 8, 0, 0)));

            // Le 2 est le premier lundi, et le mardi 3 le premier mardi.
            frequence.PositionOrdinale = EnumPositionOrdinale.First;
            Assert.True(Frequence.ValiderFrequence(frequence, new DateTime(2026, 2, 2, 8, 0, 0)));
            frequence.JourDelaSemaine = DayOfWeek.Tuesday;
            Assert.True(Frequence.ValiderFrequence(frequence, new DateTime(2026, 2, 3, 8, 0, 0)));
        }
    }
}
