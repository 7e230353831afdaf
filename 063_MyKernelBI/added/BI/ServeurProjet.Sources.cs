using System.Collections.Generic;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Les sources (projets) que sert le serveur.
    /// </summary>
    public partial class ServeurProjet
    {
        public List<SourceProjetClient> Sources { get; } = new List<SourceProjetClient>();

        public IEnumerable<SourceProjetClient> GetSources() => Sources;

        public List<SourceProjetClient> SourceProjets => Sources;
    }
}
