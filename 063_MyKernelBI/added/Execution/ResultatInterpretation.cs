using MyException.FW.Classe;

namespace MyKernel.BI.Execution
{
    /// <summary>
    /// Résultat de l'interprétation d'un texte de formule : la formule construite, ou l'erreur rencontrée.
    /// </summary>
    /// <typeparam name="T">Type de formule.</typeparam>
    public sealed class ResultatInterpretation<T> : RetourAvecErreur<T> where T : Formule.FormuleBase
    {
        /// <summary>
        /// Interprétation réussie.
        /// </summary>
        public ResultatInterpretation(T formule) : base(formule)
        {
        }

        /// <summary>
        /// Interprétation en échec (ou réussie sans formule) avec son message.
        /// </summary>
        public ResultatInterpretation(string messageErreur, string detailErreur, bool isOperationReussie, string pileAppel)
            : base(default(T), isOperationReussie, messageErreur, detailErreur, !string.IsNullOrEmpty(pileAppel), pileAppel)
        {
        }
    }
}
