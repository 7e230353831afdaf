using MyKernel.RUI.VueModele.Interface;

namespace MyBuilder.RUI.VueModele
{
    public sealed partial class ComplementModeleVM
    {
        /// <summary>
        /// Back on the final report: none of its fields stays checked from the sub-report shown before.
        /// </summary>
        internal void SetTousLesChampsCommePasContole()
        {
            foreach (ChampBaseComplementBaseVM champ in ChampsDestinations.EnumererArbreChamp())
                champ.IsSelected = false;
        }
    }
}
