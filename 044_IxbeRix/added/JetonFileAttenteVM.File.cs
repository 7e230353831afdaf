using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Service;

namespace IxbeRix.RUI.VueModele
{
    public sealed partial class JetonFileAttenteVM
    {
        /// <summary>
        /// Entry of the queue that the ETL service answers when a run must wait.
        /// </summary>
        internal JetonFileAttenteVM(JetonEtatTraitement jetonEtatTraitement) : this(jetonEtatTraitement.Jeton, jetonEtatTraitement.EnumEtatTraitement) { }

        /// <summary>
        /// The queued run is being executed by the service.
        /// </summary>
        internal bool IsJetonExecutable => EtatTraitement == EnumEtatTraitement.EnCours;

        /// <summary>
        /// The entry stands for the run of the given token.
        /// </summary>
        internal bool IsMemeExecution(JetonComparer comparer) => comparer.Equals(ObjetBinded);

        /// <summary>
        /// State reported by the service for this queued run, written to the log with its message.
        /// </summary>
        internal void MettreAJourEtat(EnumEtatTraitement etat, string message)
        {
            DefinirEtatTraitement(etat);
            GalroVik.FW.Helper.Journal.EcrireJournal(message);
        }
    }
}
