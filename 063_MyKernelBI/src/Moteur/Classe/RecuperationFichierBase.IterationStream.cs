#region Using(s)
using MyException.FW.Classe;
using GalroVik.FW.Struct;
using System;
using System.Collections.Generic;
using System.IO;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
#endregion

namespace MyKernel.BI.Moteur.Classe
{
    /// <summary>
    ///     Classe permettant de récupérer les fichiers
    /// </summary>
    public abstract partial class RecuperationFichierBase : IDisposable
    {
        #region Méthode(s)
        #region Propriété(s)
        /// <summary>
        ///     Permet de récupérer les données du fichier
        /// </summary>
        /// <param name="isApercu">Paramètre transmis à la récupération des données</param>
        /// <returns>
        ///     <para>L'Itérateur des résultats</para>
        /// </returns>
        public IEnumerable<RetourAvecErreurDisposable<MyDisposable<Stream>>> IterationStream(bool isApercu)
        {
            // The underlying sequence is passed through lazily; nothing is fetched until the
            // caller enumerates.
            foreach (RetourAvecErreurDisposable<MyDisposable<Stream>> item in InterneGetStream(isApercu))
            {
                yield return item;
            }
        }
        #endregion
        #endregion
    }
}
