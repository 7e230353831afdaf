using System;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyTranslation.FW;

#nullable enable

namespace MyDatabase.Interface.Helper {

	public static class ConnecteurHelper {

		/// <summary>
		/// Ouvre le reader avec un délai de Timeout.
		/// </summary>
		/// <param name="timeOut">Si 0 ou hors limites, attente infinie</param>
		public static RetourAvecErreurDisposable<IDataReader?> OuvrirReader(DbCommand command, TimeSpan timeOut) {

			#region Problème
			//Pas de CommandTimeOut sur command avec des connections ODBC
			//Mais passage en erreur avec un timeOut différent de 0 ou -1 !!!
			#endregion

			#region Nettoyage must et gestion de lorchestrateur
			//Il est préférable de mettre une valeur négative en guise d'execution infini
			//Mieux vaut demander à command.Canceller sur le task n'est pas converti(Probleme de Refactoring pour le moment)
			#endregion

			//Attention pour Task.Run peut avec un delaiTimeoutSecond = -1 va brider l'exécution du programme
			
			Task<DbDataReader> readerTask = Task.Run(()=> command.ExecuteReader());

			// Milliseconds as long so huge spans are range-checked before Wait, which accepts only
			// -1 up to int.MaxValue.
			var s = (long)timeOut.TotalMilliseconds;
			// Zero, below -1, or above int.MaxValue ms all become -1 (infinite wait); -1 ms itself
			// passes through as infinite.
			if (timeOut == TimeSpan.Zero || s < -1L || s > 2147483647L) {
				timeOut = new TimeSpan(0, 0, 0, 0, -1);
			}

			// On success the reader from the background task is returned; an exception from
			// ExecuteReader surfaces here wrapped in AggregateException.
			if (readerTask.Wait(timeOut)) {
				return new RetourAvecErreurDisposable<IDataReader?>(readerTask.Result, true);
			}
			EnumLogHelper.Ecrire(EnumJournalDiagnostic.ConnexionSQL,
			                         () => "ConnecteurHelper-OuvrirReader : Erreur de temps d'exécution - Temps imparti dépassé");
			// Cancel asks the provider to stop; the background task may still complete later and
			// its reader is never disposed here.
			command.Cancel();
			return new RetourAvecErreurDisposable<IDataReader?>((Exception?)null, false, Traduction.rs_DelaiDAttenteDepasse);
		}
	}
}
