using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Interface.Theme;

namespace VelmeRex.Engine.Helper
{
    public static partial class EngineToDTOHelper
    {
        /// <summary>
        /// The Center fields of a result as the alert engine reads them: each one's column in the records and its
        /// alerts.
        /// </summary>
        private static IReadOnlyList<IChampAlerte> ChampsAlertes(IEnumerable<ChampReport> champs) =>
            champs.Select((champ, index) => (champ, index))
                .Where(x => x.champ is ChampReportCenter)
                .Select(x => (IChampAlerte)new ChampAlerte(x.index, x.champ.Alertes.OfType<IAlerteCenter>().ToList()))
                .ToList();

        /// <summary>A result's field as the Center reads it: its identifier and its type.</summary>
        private static BI.Classe.DTO.ResultEngineChampDTO ToDTO(this ChampReport champ) => new(champ.Identifiant, champ.Type);

        private sealed record ChampAlerte(int ID, IReadOnlyCollection<IAlerteCenter> Alertes) : IChampAlerte;
    }
}
