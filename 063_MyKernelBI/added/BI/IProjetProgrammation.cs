using System.Collections.Generic;
using MyKernel.BI.BI.Classe;

namespace MyKernel.BI.BI.Interface
{
    /// <summary>
    /// Un projet qui porte des programmes (ETL, données) que ses programmations lancent.
    /// </summary>
    public interface IProjetProgrammation : IGenerateurIdentifiant<ProgrammeEtl>, IGenerateurIdentifiant<IProgrammable>
    {
        bool IsProgrammationsETLsCharged { get; set; }

        List<ProgrammeEtl> ProgrammesETLs { get; }

        IEnumerable<string> RecuperNomsIndexProjet();

        IEnumerable<ProgrammeEtl> GetProgrammesETLsExtension(string cleProduit);
    }
}
