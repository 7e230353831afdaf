/*
 * Writes ETL records to a datawarehouse table one row at a time through single-row INSERT, UPDATE
 * and DELETE commands. Each public write method opens the connection and builds its own command on
 * first use, binds the record's values through TraiterValeurPourDW, enlists the command in a
 * transaction opened on demand, and runs it. One counter is shared by all three operations, so
 * every 1000 writes of any kind Finaliser commits and detaches the commands, and the next write
 * opens a fresh transaction. InterneRollBack discards the open transaction the same way, and
 * Dispose releases the commands and then the connection after the base class.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using MyDatabase.Interface.Classe;
using MyDatabase.Interface.Helper;
using MyException.FW.Classe;
using MyException.FW.Helper;
using MyException.FW.Interface;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Classe;

namespace MyETL.Engine.Moteur
{
	public sealed class SortieETLParLigne : SortieETLDatawarehouseBase
	{
		#region Fields

		/// <summary>
		/// Writes made in the current transaction; Finaliser and InterneRollBack reset it to 0, so
		/// commits fall at 1000, 2000 and so on.
		/// </summary>
		private int _NbLigneEcrite;

		/// <summary>
		/// Opened on the first write of any kind and reused for every later command.
		/// </summary>
		private DbConnection _Connection;
		/// <summary>
		/// Null between batches; set again by _InitialiserTransactionSiNecessaire on the next
		/// write.
		/// </summary>
		private DbTransaction _Transaction;
		/// <summary>
		/// Each command is built once per instance, from the nomTable of its first call; later
		/// calls reuse it even if they pass another table name.
		/// </summary>
		private DbCommand _InsertCommand;
		private DbCommand _UpdateCommand;
		private DbCommand _DeleteCommand;

		#endregion

		#region Constructor
		public SortieETLParLigne(ConnexionBaseDeDonnee connexion, IReadOnlyList<Champ> champs, IFiltreGroupeExecution filtreETL, bool isConserverIndex, bool isToleredErreurs)
			: base(connexion, champs, filtreETL, isConserverIndex, isToleredErreurs)
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Cette fonction permet d’exporter au fur et a mesure les données 
		/// </summary>
		public override IRetourAvecErreur AjouterEnregistrement(string nomTable, Enregistrement enregistrement)
		{
			if (_Connection == null)
			{
				RetourAvecErreur retour = _InitialiserConnection();
				if (!retour.IsOperationReussie)
				{
					return retour;
				}
			}

			if (_InsertCommand == null)
			{
				RetourAvecErreur retour = _InitialiserInsertCommand(nomTable);
				if (!retour.IsOperationReussie)
				{
					return retour;
				}
			}

			// Parameter i takes field i, which relies on AjouterParametreCommande having added one
			// parameter per entry of _Champs in the same order.
			for (int i = 0; i < enregistrement.Taille; i++)
			{
				_InsertCommand.Parameters[i].Value = TraiterValeurPourDW(enregistrement[i], i).Retour;
			}

			_InitialiserTransactionSiNecessaire();

			_InsertCommand.ExecuteNonQuery();

			_NbLigneEcrite++;
			// Example: with 2500 inserts, commits happen at writes 1000 and 2000; the last 500
			// stay uncommitted until the caller calls Finaliser.
			if (_NbLigneEcrite == 1000)
			{
				RetourAvecErreur retour = Finaliser();
				if (!retour.IsOperationReussie)
				{
					return retour;
				}
			}

			return RetourAvecErreur.OperationReussie;
		}

		public override RetourAvecErreur SupprimerEnregistrement(string nomTable, Enregistrement enregistrement)
		{
			if (_Connection == null)
			{
				RetourAvecErreur retour = _InitialiserConnection();
				if (!retour.IsOperationReussie)
				{
					return retour;
				}
			}

			if (_DeleteCommand == null)
			{
				RetourAvecErreur retour = _InitalialiserDeleteCommande(nomTable);
				if (!retour.IsOperationReussie)
				{
					return retour;
				}
			}

			// Only the primary key fields are bound: parameter i gets the record value at
			// _IndexClePrimaire[i].Index, converted with that same field index.
			for (int i = 0; i < _IndexClePrimaire.Count; i++)
			{
				_DeleteCommand.Parameters[i].Value = TraiterValeurPourDW(enregistrement[_IndexClePrimaire[i].Index], _IndexClePrimaire[i].Index).Retour;
			}

			_InitialiserTransactionSiNecessaire();

			_DeleteCommand.ExecuteNonQuery();

			_NbLigneEcrite++;
			if (_NbLigneEcrite == 1000)
			{
				RetourAvecErreur retour = Finaliser();
				if (!retour.IsOperationReussie)
				{
					return retour;
				}
			}

			return RetourAvecErreur.OperationReussie;
		}

		public override RetourAvecErreur ModifierEnregistrement(string nomTable, Enregistrement enregistrement)
		{
			if (_Connection == null)
			{
				RetourAvecErreur retour = _InitialiserConnection();
				if (!retour.IsOperationReussie)
				{
					return retour;
				}
			}

			if (_UpdateCommand == null)
			{
				RetourAvecErreur retour = _InitialiserUpdateCommand(nomTable);
				if (!retour.IsOperationReussie)
				{
					return retour;
				}
			}

			for (int i = 0; i < enregistrement.Count; i++)
			{
				_UpdateCommand.Parameters[i].Value = TraiterValeurPourDW(enregistrement[i], i).Retour;
			}

			_InitialiserTransactionSiNecessaire();

			_UpdateCommand.ExecuteNonQuery();

			_NbLigneEcrite++;
			if (_NbLigneEcrite == 1000)
			{
				RetourAvecErreur retour = Finaliser();
				if (!retour.IsOperationReussie)
				{
					return retour;
				}
			}

			return RetourAvecErreur.OperationReussie;
		}

		private RetourAvecErreur _InitialiserConnection()
		{
			RetourAvecErreurDisposable<DbConnection> retour = _Connecteur.OuvrirConnexion();
			if (!retour.IsOperationReussie)
			{
				return retour.ToRetourAvecErreur();
			}

			_Connection = retour.Retour;

			return RetourAvecErreur.OperationReussie;
		}

		private void _InitialiserTransactionSiNecessaire()
		{
			if (_Transaction == null)
			{
				// The isolation level comes from the connector for every batch.
				_Transaction = _Connection.BeginTransaction(_Connecteur.GetIsolationLevel());
			}
			// Commands built after the transaction began have no Transaction yet; these checks
			// attach them, so all three commands share one batch.
			if ((_InsertCommand != null) && (_InsertCommand.Transaction == null))
			{
				_InsertCommand.Transaction = _Transaction;
			}
			if ((_UpdateCommand != null) && (_UpdateCommand.Transaction == null))
			{
				_UpdateCommand.Transaction = _Transaction;
			}
			if ((_DeleteCommand != null) && (_DeleteCommand.Transaction == null))
			{
				_DeleteCommand.Transaction = _Transaction;
			}
		}

		private RetourAvecErreur _InitialiserInsertCommand(string nomTable)
		{
			var sqlInsert = _MoteurSQL.Generer_INSERT_MonoLigne(nomTable);

			RetourAvecErreurDisposable<DbCommand> retourInsert = _Connecteur.CreerDbCommand(_Connection, sqlInsert);
			if (!retourInsert.IsOperationReussie)
			{
				return retourInsert.ToRetourAvecErreur();
			}
			this._InsertCommand = retourInsert.Retour;

			// One parameter per field, typed from TypeAvecAgregation, in the order _Champs lists
			// them.
			AjouterParametreCommande(this._InsertCommand, _Champs.Select(champ => champ.TypeAvecAgregation));

			return RetourAvecErreur.OperationReussie;
		}

		private RetourAvecErreur _InitialiserUpdateCommand(string nomTable)
		{
			string sqlUpdate = _MoteurSQL.Generer_UPDATE_MonoLigne(nomTable);

			var retourUpdate = _Connecteur.CreerDbCommand(_Connection, sqlUpdate);
			if (!retourUpdate.IsOperationReussie)
			{
				return retourUpdate.ToRetourAvecErreur();
			}
			this._UpdateCommand = retourUpdate.Retour;

			AjouterParametreCommande(this._UpdateCommand, _Champs.Select(champ => champ.TypeAvecAgregation));

			return RetourAvecErreur.OperationReussie;
		}

		private RetourAvecErreur _InitalialiserDeleteCommande(string nomTable)
		{
			string sqlDelete = _MoteurSQL.Generer_DELETE_MonoLigne(nomTable);

			var retourUpdate = _Connecteur.CreerDbCommand(_Connection, sqlDelete);
			if (!retourUpdate.IsOperationReussie)
			{
				return retourUpdate.ToRetourAvecErreur();
			}
			_DeleteCommand = retourUpdate.Retour;

			// The DELETE takes parameters only for the primary key fields, in _IndexClePrimaire
			// order.
			AjouterParametreCommande(_DeleteCommand, _IndexClePrimaire.Select(index => index.Element.TypeAvecAgregation));

			return RetourAvecErreur.OperationReussie;
		}

		public override RetourAvecErreur Finaliser()
		{
			// Commit does nothing when no write has happened since the last batch, because
			// _Transaction is then null.
			_Transaction?.Commit();
			_Transaction = null;
			// Detaching the commands from the ended transaction lets
			// _InitialiserTransactionSiNecessaire attach them to the next one.
			if (_InsertCommand != null)
			{
				_InsertCommand.Transaction = null;
			}
			if (_UpdateCommand != null)
			{
				_UpdateCommand.Transaction = null;
			}
			if (_DeleteCommand != null)
			{
				_DeleteCommand.Transaction = null;
			}
			_NbLigneEcrite = 0;

			return RetourAvecErreur.OperationReussie;
		}

		protected override void InterneRollBack()
		{
			_Transaction?.Rollback();
			_Transaction = null;
			if (_InsertCommand != null)
			{
				_InsertCommand.Transaction = null;
			}
			if (_UpdateCommand != null)
			{
				_UpdateCommand.Transaction = null;
			}
			if (_DeleteCommand != null)
			{
				_DeleteCommand.Transaction = null;
			}
			_NbLigneEcrite = 0;
		}

		public override void Dispose()
		{
			EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => $"Module ETL : Dispose {nameof(SortieETLParLigne)} debut!");

			// The commands are disposed before the connection that created them; no commit is made
			// here.
			base.Dispose();

			_InsertCommand?.Dispose();
			_UpdateCommand?.Dispose();
			_DeleteCommand?.Dispose();
			_Connection?.Dispose();
		}

		protected override bool IsTraiterNullDW()
		{
			return true;
		}
		#endregion
	}
}
