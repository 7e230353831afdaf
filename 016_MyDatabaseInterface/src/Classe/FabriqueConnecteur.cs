/*
 * Keeps a static registry that maps each connection type to a delegate that builds a connector.
 * Add must be called for a type before GetConnecteur can use it. GetConnecteur looks up the
 * delegate by the type in ParametresConnexion, then calls it with the connection-string
 * dictionary, the database name and that structure's TimeOut.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

#nullable enable

namespace MyDatabase.Interface.Classe {
	public static class FabriqueConnecteur {
		private static readonly Dictionary<Interface.MyEnum.EnumConnexion, Func<IReadOnlyDictionary<string, string>, string, TimeSpan, IConnecteurBase>> _dicConstructeur = new Dictionary<Interface.MyEnum.EnumConnexion, Func<IReadOnlyDictionary<string, string>, string, TimeSpan, IConnecteurBase>>();

		public static void Add(Interface.MyEnum.EnumConnexion typeconnexion, Func<IReadOnlyDictionary<string, string>, string, TimeSpan, IConnecteurBase> constructeur) {
			// The first delegate registered for a type wins, and later Add calls for the same type
			// are silently ignored rather than replacing it.
			if (_dicConstructeur.ContainsKey(typeconnexion) == false) {
				_dicConstructeur.Add(typeconnexion, constructeur);
			}
		}

		public static IConnecteurBase GetConnecteur(Interface.Struct.ParametresConnexion paramConnexion, IReadOnlyDictionary<string, string> connectionstring, string nomBDD) {
			// A type that was never registered makes the dictionary indexer throw
			// KeyNotFoundException.
			return _dicConstructeur[paramConnexion.ConnexionType](connectionstring, nomBDD, paramConnexion.TimeOut);
		}
	}

}
