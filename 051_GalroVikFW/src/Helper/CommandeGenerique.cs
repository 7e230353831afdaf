#region Standard framework


using System.Collections.Generic;

using CommandLine;

using GalroVik.FW;
#endregion


namespace GalroVik.FW.Helper
{
    /// <summary>
    /// Classe représentant la commande que supporte un programme.
    /// </summary>
    public class CommandeGenerique
    {
        #region Constantes

        // Ces constantes n'ont pas de lien avec le type, car ça doit fonctionner avec des classes différentes

        /// <summary>
        /// La constante de la commande Execute
        /// </summary>
        protected const string _EXECUTE_COMMANDE_LINE = "Execute";

        /// <summary>
        /// La constante de la commande Version
        /// </summary>
        protected const string _VERSION_COMMANDE_LINE = "Version";

        /// <summary>
        /// La constante de la commande Help
        /// </summary>
        public const string HELP_COMMANDE_LINE = "Help";
        #endregion

        #region Propriétés

        /// <summary>
        /// La liste des arguments
        /// </summary>
        [Value(1)]
        public IList<string>? AutresArguments { get; set; }

        #endregion
    }
}
