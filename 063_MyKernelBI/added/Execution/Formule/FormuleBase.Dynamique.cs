using System.Collections.Generic;
using MyKernel.BI.Execution.Formule.Helper;

namespace MyKernel.BI.Execution.Formule
{
    public abstract partial class FormuleBase
    {
        /// <summary>
        /// Détermine si la valeur de la formule est donnée à l'exécution (zone de saisie, attribut ou variable).
        /// </summary>
        internal bool IsDynamique() => Formule.IsFormuleZone() || Formule.IsFormuleAttribut() || Formule.IsFormuleVariable();

        /// <summary>
        /// Détermine si la formule peut être calculée en interne (hors agrégat SQL).
        /// </summary>
        internal bool IsCompatibleInterne() => !Formule.IsFormuleSQLAgrege();

        /// <summary>
        /// Formules de correspondance de l'arbre de la formule.
        /// </summary>
        public IEnumerable<FormuleCorrespondance> GetCorrespondances() => EnumerateCorrespondances();
    }
}
