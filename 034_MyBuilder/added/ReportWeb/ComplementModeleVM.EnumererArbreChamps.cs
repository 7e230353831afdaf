using System.Collections.Generic;

namespace MyBuilder.RUI.VueModele
{
    public sealed partial class ComplementModeleVM
    {
        /// <summary>
        /// The fields under the given ones, through their groups; the groups themselves too when asked.
        /// </summary>
        private static IEnumerable<IChampBaseComplementVM> EnumererArbreChamps(IEnumerable<ChampBaseComplementBaseVM> champs, bool isAvecGroupes)
        {
            foreach (ChampBaseComplementBaseVM champ in champs)
            {
                if (champ is ChampGroupeComplementVM groupe)
                {
                    if (isAvecGroupes)
                        yield return groupe;
                    foreach (IChampBaseComplementVM enfant in EnumererArbreChamps(groupe, isAvecGroupes))
                        yield return enfant;
                }
                else
                {
                    yield return champ;
                }
            }
        }
    }
}
