using GalroVik.FW.Interface;
using System.Collections.Generic;

namespace MyKernel.BI.BI.Interface
{
    /// <summary>
    /// T is covariant, and the comparer that is passed in decides which elements count as matching
    /// during synchronisation.
    /// </summary>
    public interface ISynchronisable<out T> : ICopyable
    {        
        /// <summary>
        /// Synchronise les positions des champs du modèles source d'après le modèle passé en paramètre
        /// </summary>
        /// <param name="elementACopier"></param>
        /// <param name="action"></param>
        /// <param name="copyArgs"></param>
        /// <param name="isCopierIdentifiantAjout"></param>
        void Synchroniser(ICopyable elementACopier, IEqualityComparer<T> action, CopyArgs copyArgs, bool isCopierIdentifiantAjout);
    }
}
