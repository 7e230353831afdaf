/*
 * Base for the filter rules: it gives them the filter view model they check and a helper that
 * marks the rule broken and appends a message.
 */
using MyKernel.RUI.VueModele.Services;

namespace MyKernel.RUI.VueModele.Regle
{
    public abstract class RegleFiltreBase : RegleBase
    {
        protected readonly ProprieteFiltreBaseVM _Parent;

        protected RegleFiltreBase(ProprieteFiltreBaseVM propriete)
        {
            _Parent = propriete;
        }

        /// <summary>
        /// Example: description "A" and message "B" give "A", a newline, then "B"; an empty or null
        /// description gives just "B".
        /// </summary>
        protected string GenererErreur(string message, string description)
        {
            IsRespected = false;

            if (!string.IsNullOrEmpty(description))
            {
                description += System.Environment.NewLine;
            }

            return description + message;
        }
    }
}
