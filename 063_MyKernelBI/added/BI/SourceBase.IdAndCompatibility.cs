using System;

namespace MyKernel.BI.BI.Classe
{
    public abstract partial class SourceBase
    {
        /// <summary>
        /// The source's identity among the configured sources (used by 034's configuration manager): its
        /// persistence file name, which each source holds alone.
        /// </summary>
        public string Id => NomFichierPersistance;

        /// <summary>
        /// A report saved on a source of that name opens on this source (used by 034's report loading):
        /// the names match, case aside.
        /// </summary>
        public bool IsCompatibleAvec(string nomSource) => string.Equals(Nom, nomSource, StringComparison.OrdinalIgnoreCase);
    }
}
