using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;

namespace MyData.BI.Classe
{
    /// <summary>
    /// Les modèles du projet vus par la persistance cliente (pour PersistanceMySystemClient.LectureEcriture).
    /// </summary>
    public partial class ProjetData : IProjet<Modele>
    {
        /// <summary>
        /// Les modèles du projet qui lisent le modèle donné (une de leurs tables DW a ce modèle pour source).
        /// </summary>
        public IEnumerable<Modele> GetModelesUtlisant(IModeleETL modele)
        {
            return this.EnumererArbreModele().Where(m => m.ModelesUtilised.Contains(modele));
        }
    }
}
