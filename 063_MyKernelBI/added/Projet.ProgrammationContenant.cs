using System.Linq;
using MyKernel.BI.BI.Interface;

namespace MyKernel.BI.BI.Classe
{
    public partial class Projet
    {
        /// <summary>
        /// La programmation du projet qui porte le programme ; null quand le programme n'est pas encore programmé.
        /// </summary>
        public Programmation GetProgrammationContenant(IProgrammable programme) => Programmations.FirstOrDefault(p => p.Programmes.Contains(programme));
    }
}
