using MyDatabase.Interface.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace MyServer.Service
{
    public static partial class ControleurTokenOAuth
	{
        private static readonly Dictionary<string, List<ITokenWebService>> TokensByProject = new();

        private static Dictionary<string, List<ITokenWebService>> GetTokensByProject()
        {
            return ControleurTokenOAuth.TokensByProject;
        }

        public static void AjouterTokens(string nomProjet, IEnumerable<ITokenWebService> tokens)
        {
            if (ControleurTokenOAuth.GetTokensByProject().ContainsKey(nomProjet))
            {
                ControleurTokenOAuth.GetTokensByProject()[nomProjet].Clear();
                ControleurTokenOAuth.GetTokensByProject()[nomProjet].AddRange(tokens);
            }
            else
            {
                ControleurTokenOAuth.GetTokensByProject().Add(nomProjet, new List<ITokenWebService>(tokens));
            }
        }

        public static void AjouterToken(string nomProjet, ITokenWebService token)
        {
            if (ControleurTokenOAuth.GetTokensByProject().TryGetValue(nomProjet, out List<ITokenWebService> existingTokens))
            {
                ITokenWebService existingToken = existingTokens.FirstOrDefault(t => t.Identifiant == token.Identifiant);

                if (existingToken == null)
                {
                    existingTokens.Add(token);
                }
                else if (!string.Equals(existingToken.Token, token.Token, StringComparison.Ordinal))
                {
                    existingToken.Token = token.Token;
                }
            }
            else
            {
                ControleurTokenOAuth.GetTokensByProject().Add(nomProjet, new List<ITokenWebService> { token });
            }
        }

        public static ITokenWebService GetToken(string id)
        {
            ITokenWebService token = null;

            foreach (KeyValuePair<string, List<ITokenWebService>> tokensParProjet in ControleurTokenOAuth.GetTokensByProject())
            {
                token = IdentifiableHelper.GetByIdentifiant(tokensParProjet.Value, id);

                if (token != null)
                {
                    break;
                }
            }

            return token;
        }

#if DOUBLON // TokenInnovEval and TechniqueHelper are in no part; the form that ProjetServeur calls is ControleurTokenOAuth.ProjectTokens.cs's
        internal static IEnumerable<TokenBase> EnumerateProjectTokens( string nomProjet)
        {
            yield return new TokenInnovEval(TechniqueHelper.GetUniqueId());

            foreach ( ITokenWebService token in ControleurTokenOAuth.GetTokensByProject()[nomProjet] )
            {
                yield return token;
            }
        }
#endif
    }
}
