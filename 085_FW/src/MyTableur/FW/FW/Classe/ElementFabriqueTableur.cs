/*
 * Bundles the seven operations a spreadsheet backend supplies, each as a delegate given to the
 * constructor. Every internal method passes its arguments unchanged to the matching delegate and
 * returns its result, with no checks and no other state. FabriqueTableur keeps one instance per
 * EnumTableur and sends its public calls here. A delegate passed as null is stored as is and only
 * fails when its method is called.
 */
using System;
using System.IO;
using System.Threading;
using MyException.FW.Classe;
using MyTableur.FW.FW.MyEnum;

namespace MyTableur.FW.FW.Classe
{
	public sealed class ElementFabriqueTableur
	{
		#region Attributs

		private readonly Func<EnumFiger, bool, bool, RetourAvecErreurDisposable<TableurBase>> _seconnecter;

		private readonly Func<string, bool, bool, EnumFiger, bool, RetourAvecErreurDisposable<TableurBase>> _ouvrirclasseur;

		private readonly Func<Stream, bool, bool, EnumFiger, bool, RetourAvecErreurDisposable<TableurBase>> _ouvrirclasseurStream;

		/// <summary>
		/// Same parameters as _ouvrirclasseur, plus an optional CancellationToken that may be null.
		/// </summary>
		private readonly Func<string, bool, bool, EnumFiger, bool, CancellationToken?, RetourAvecErreurDisposable<TableurBase>> _ouvrirclasseurAvecCancellation;

		private readonly Func<bool> _isTableurOuvert;

		private readonly Action _ouvrirTableur;

		private readonly Func<string, bool, TableurBase> _creerClasseur;

		#endregion Attributs

		#region Constructeurs

		/// <summary>
		/// The cancellation delegate is the fourth argument but is assigned last. The order of
		/// assignments has no effect, since each only stores a reference.
		/// </summary>
		public ElementFabriqueTableur(Func<EnumFiger, bool, bool, RetourAvecErreurDisposable<TableurBase>> seconnecter,
			Func<string, bool, bool, EnumFiger, bool, RetourAvecErreurDisposable<TableurBase>> ouvrirclasseur,
			Func<Stream, bool, bool, EnumFiger, bool, RetourAvecErreurDisposable<TableurBase>> ouvrirclasseurStream,
			Func<string, bool, bool, EnumFiger, bool, CancellationToken?, RetourAvecErreurDisposable<TableurBase>> ouvrirclasseurAvecCancellation,
			Func<bool> isTableurOuvert,
			Action ouvrirTableur,
			Func<string, bool, TableurBase> creerClasseur)
		{
			_seconnecter = seconnecter;
			_ouvrirclasseur = ouvrirclasseur;
			_ouvrirclasseurStream = ouvrirclasseurStream;
			_isTableurOuvert = isTableurOuvert;
			_ouvrirTableur = ouvrirTableur;
			_creerClasseur = creerClasseur;
			_ouvrirclasseurAvecCancellation = ouvrirclasseurAvecCancellation;
		}

		#endregion Constructeurs

		#region Méthodes

		internal RetourAvecErreurDisposable<TableurBase> SeConnecter(EnumFiger figer, bool isVisible, bool isCalculerFormules)
		{
			return _seconnecter(figer, isVisible, isCalculerFormules);
		}

		/// <summary>
		/// Argument order is forwarded exactly: path, visible, read-only, freeze mode, calculate
		/// formulas.
		/// </summary>
		internal RetourAvecErreurDisposable<TableurBase> OuvrirClasseur(string classeur, bool isvisible, bool isReadOnly, EnumFiger figer, bool isCalculerFormules)
		{
			return _ouvrirclasseur(classeur, isvisible, isReadOnly, figer, isCalculerFormules);
		}

		/// <summary>
		/// Reached only when a token, or an explicit null, is supplied. The token goes to the
		/// backend delegate unchanged.
		/// </summary>
		internal RetourAvecErreurDisposable<TableurBase> OuvrirClasseur(string classeur, bool isvisible, bool isReadOnly, EnumFiger figer, bool isCalculerFormules, CancellationToken? cancellationToken)
		{
			return _ouvrirclasseurAvecCancellation(classeur, isvisible, isReadOnly, figer, isCalculerFormules, cancellationToken);
		}

		/// <summary>
		/// Opens from a stream instead of a path. Whether the stream is closed afterwards depends
		/// on the backend delegate.
		/// </summary>
		internal RetourAvecErreurDisposable<TableurBase> OuvrirClasseur(Stream classeur, bool isvisible, bool isReadOnly, EnumFiger figer, bool isCalculerFormules)
		{
			return _ouvrirclasseurStream(classeur, isvisible, isReadOnly, figer, isCalculerFormules);
		}

		/// <summary>
		/// Returns whatever the backend delegate reports. No value is cached here.
		/// </summary>
		internal bool IsTableurOuvert()
		{
			return _isTableurOuvert();
		}

		internal void OuvrirTableur()
		{
			_ouvrirTableur();
		}

		/// <summary>
		/// Creates a new workbook through the backend, using nomOnglet as the sheet name.
		/// </summary>
		internal TableurBase CreerClasseur(string nomOnglet, bool isCalculerFormules)
		{
			return _creerClasseur(nomOnglet, isCalculerFormules);
		}

		#endregion Méthodes
	}
}
