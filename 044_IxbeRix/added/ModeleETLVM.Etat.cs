using MyKernel.BI.Moteur.MyEnum;

namespace IxbeRix.RUI.VueModele
{
    public sealed partial class ModeleETLVM
    {
        /// <summary>
        /// The run's error message when one was reported, else the state's label.
        /// </summary>
        public string LibelleEtatProgression => MessageErreurRUI ?? EtatETLHelper.GetLibelle(EtatProgression);

        public bool IsErreur => EtatProgression is EnumEtatProgression.Erreur or EnumEtatProgression.TermineAvecErreur;
    }
}
