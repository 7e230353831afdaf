/*
 * Keeps a static, process-wide registry of ElementFabriqueTableur objects keyed by EnumTableur.
 * Initialiser must register a backend before any other method is called for it. Each other method
 * looks up the entry and passes the call on unchanged. Looking up an unregistered backend throws
 * KeyNotFoundException from the dictionary indexer. The dictionary has no locking, so registration
 * and use share one unsynchronized state.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using MyException.FW.Classe;
using MyTableur.FW.FW.MyEnum;

namespace MyTableur.FW.FW.Classe
{
	public static class FabriqueTableur
	{
		#region Attributs

		/// <summary>
		/// Holds at most one element per backend. A later Initialiser call for the same key
		/// replaces the earlier one.
		/// </summary>
		private static readonly Dictionary<EnumTableur, ElementFabriqueTableur> _elements = new Dictionary<EnumTableur, ElementFabriqueTableur>();
		#endregion Attributs

		#region MyRegion
		/// <summary>
		/// Registering a backend twice replaces its element, so the last call wins. The element is
		/// not checked for null.
		/// </summary>
		public static void Initialiser(EnumTableur enumtableur, ElementFabriqueTableur element)
		{
			if (_elements.ContainsKey(enumtableur))
			{
				_elements[enumtableur] = element;
			}
			else
			{
				_elements.Add(enumtableur, element);
			}
		}

		public static RetourAvecErreurDisposable<TableurBase> SeConnecter(EnumTableur enumtableur, EnumFiger figer, bool isVisible, bool isCalculerFormules)
		{

			// Throws KeyNotFoundException if Initialiser was never called for enumtableur.
			var elem = _elements[enumtableur];

			return elem.SeConnecter(figer, isVisible, isCalculerFormules);
		}


		public static RetourAvecErreurDisposable<TableurBase> OuvrirClasseur(EnumTableur enumtableur, string classeur, bool isvisible, bool isReadOnly, EnumFiger figer, bool isCalculerFormules)
		{

			var elem = _elements[enumtableur];
			return elem.OuvrirClasseur(classeur, isvisible, isReadOnly, figer, isCalculerFormules);
		}

		public static RetourAvecErreurDisposable<TableurBase> OuvrirClasseur(EnumTableur enumtableur, Stream classeur, bool isvisible, bool isReadOnly, EnumFiger figer, bool isCalculerFormules)
		{
			var elem = _elements[enumtableur];
			return elem.OuvrirClasseur(classeur, isvisible, isReadOnly, figer, isCalculerFormules);
		}

		/// <summary>
		/// A call with only the six leading arguments resolves to the overload without a token,
		/// because C# prefers the candidate with no omitted optional parameters. This overload is
		/// reached only when a token or null is passed explicitly.
		/// </summary>
		public static RetourAvecErreurDisposable<TableurBase> OuvrirClasseur(EnumTableur enumtableur, string classeur, bool isvisible, bool isReadOnly, EnumFiger figer, bool isCalculerFormules, CancellationToken? cancellationToken = null)
		{

			var elem = _elements[enumtableur];
			return elem.OuvrirClasseur(classeur, isvisible, isReadOnly, figer, isCalculerFormules, cancellationToken);
		}

		/// <summary>
		/// Retourne vrai si le tableur est ouvert
		/// </summary>
		public static bool IsTableurOuvert(EnumTableur enumtableur)
		{
			// Only the registered backend's delegate is asked. Other backends are not consulted.
			var elem = _elements[enumtableur];
			return elem.IsTableurOuvert();
		}

		/// <summary>
		/// Ouvre le tableur 
		/// </summary>
		public static void OuvrirTableur(EnumTableur enumtableur)
		{
			var elem = _elements[enumtableur];
			elem.OuvrirTableur();
		}

		/// <summary>
		/// Creates a workbook rather than opening one. It still needs the backend to have been
		/// registered with Initialiser.
		/// </summary>
		public static TableurBase CreerClasseur(EnumTableur enumtableur, string nomOnglet, bool isCalculerFormules)
		{
			var elem = _elements[enumtableur];

			return elem.CreerClasseur(nomOnglet, isCalculerFormules);
		}
		#endregion MyRegion
	}
}
