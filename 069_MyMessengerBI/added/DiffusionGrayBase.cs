using System.Collections.Generic;
using MyKernel.BI.BI.Classe;

namespace MyMessenger.BI.BI.Classe.MigrationGray
{
    /// <summary>
    /// Une diffusion ou un dossier de diffusions de l'ancien format (Gray), que la migration convertit en diffusions
    /// actuelles. Écrit depuis ses appelants (DiffusionGroupeGray, DiffusionGray, DiffusionGrayExtensions) : son nom, son
    /// dossier et la conversion que chaque sorte fait.
    /// </summary>
    public abstract class DiffusionGrayBase
    {
        protected DiffusionGrayBase(string nom, DiffusionGroupeGray parent)
        {
            Nom = nom;
            Parent = parent;
        }

        public string Nom { get; }

        public DiffusionGroupeGray Parent { get; }

        /// <summary>Les diffusions actuelles qui remplacent celle-ci, rangées sous parent.</summary>
        internal abstract IEnumerable<DiffusionBase> CreateDiffusionEnumerator(DiffusionGroupe parent, GestionUtilisateurs gestionUtilisateurs, Dictionary<string, string> correspondances);
    }

    /// <summary>Le contenu d'un dossier de l'ancien format (l'autre partie de la classe n'est pas dans l'instantané).</summary>
    public sealed partial class DiffusionGroupeGray
    {
        public DiffusionGroupeGray(string nom, DiffusionGroupeGray parent)
            : base(nom, parent)
        {
        }

        public List<DiffusionGrayBase> ListeDiffusion { get; } = new List<DiffusionGrayBase>();
    }
}
