/*
 * Returns the tokens stored for one project, looked up by project name in the map from
 * GetTokensByProject. Only TokenOAuth, TokenCData and TokenGraph entries are passed on, in the
 * collection's own order.
 */
using MyKernel.BI.BI.Classe;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace MyServer.Service
{
    /// <summary>
    /// Classe permettant de gérer les token OAuth
    /// </summary>
    public static partial class ControleurTokenOAuth
    {
        #region Méthodes

        /// <summary>
        /// Enumérer les tokens d'un projet
        /// </summary>
        /// <param name="projet">Projet</param>
        internal static IEnumerable<TokenBase> EnumerateProjectTokens(string projet)
        {
            // When the project has no entry, nothing is yielded and the caller gets an empty
            // sequence.
            if (GetTokensByProject().TryGetValue(projet, out var tokens))
            {
                using var enumerator = tokens.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    switch (enumerator.Current)
                    {
                        case TokenOAuth tokenOAuth:
                            yield return tokenOAuth;
                            break;
                        case TokenCData tokenCData:
                            yield return tokenCData;
                            break;
                        case TokenGraph tokenGraph:
                            yield return tokenGraph;
                            break;
                        default:
                            // Any token of another type ends the whole enumeration here, so tokens
                            // that come after it are not returned.
                            yield break;
                    }
                }
            }
        }

        #endregion
    }
}
