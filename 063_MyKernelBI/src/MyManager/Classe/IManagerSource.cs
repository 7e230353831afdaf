using MyKernel.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using System.Data.Common;

namespace MyKernel.BI.MyManager.Classe
{
    /// <summary>
    /// Resolves a data source by project and server name.
    /// </summary>
    public interface IManagerSource
    {
		/// <summary>
        /// Renvoie la source correspondant au nom demandée
        /// </summary>
        /// <param name="nomProjet"></param>
        /// <param name="nomServeur"></param>
        /// <param name="isUniquementMySystem"></param>
        /// <returns></returns>
        SourceBase GetSource(string nomProjet, string nomServeur, bool isUniquementMySystem);
    }
}
