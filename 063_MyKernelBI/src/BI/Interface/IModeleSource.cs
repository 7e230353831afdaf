using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.MyEnum;
using GalroVik.FW.Interface;
using System.Collections.Generic;

namespace MyKernel.BI.BI.Interface
{
    /// <summary>
    /// A source model manages its fields, generates field identifiers, and can be copied.
    /// </summary>
    public interface IModeleSource : IGestionnaireChamp, IGenerateurIdentifiant<IChampBase>, IChampOwner, ICopyable
    {
        EnumTypeModele GetTypeModele();
        IEnumerable<ChampBase> ChampsDestinations();
        /// <summary>
        /// Je suis un modèle MySystem ou je suis dérivé d'un modèle MySystem
        /// </summary>
        bool IsModeleMySystem { get;  }
        /// <summary>
        /// Je suis un modèle fichier sans chargement
        /// </summary>
        bool IsModeleFichierSansChargement { get; }

        /// <summary>
        /// The query engine type decides how the source model is read, through SQL, Excel, text or
        /// a web service.
        /// </summary>
        EnumTypeRequeteur TypeRequeteur { get; }
        /// <summary>
        /// Both checks depend on the execution type, so the same model can give different answers
        /// in different execution contexts.
        /// </summary>
        bool IsRequeteSurDW(EnumTypeExecution execution);
        bool IsTraductionSQLPossible(EnumTypeExecution execution);
    }
}
