/*
 * Keeps one static map from CleSession keys to RequeteurWebService instances, shared by all
 * callers, next to a static lock object.
 */
using System.Collections.Generic;
using GalroVik.FW.Classe;

internal static partial class SessionServiceCache
{
    #region
    private static readonly object objLock = new object();
    private static readonly Dictionary<CleSession, MyKernel.BI.Service.Requeteur.RequeteurWebService> m_oServicelesRequests = new Dictionary<CleSession, MyKernel.BI.Service.Requeteur.RequeteurWebService>();
    #endregion
}
