using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading;
using MyDatabase.Interface.Classe;
using MyDatabase.Interface.Helper;
using MyDatabase.Interface.Struct;
using MyException.FW.Classe;
using MyException.FW.Helper;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyTranslation.FW;

namespace MyKernel.BI.BI.Classe
{
	/// <summary>
	/// Lecture d'une requête SQL par le connecteur de la base (appelée dans
	/// Service/Requeteur/RequeteurSQL.cs) : ouverture, en-têtes, enregistrements, nombre de lignes.
	/// </summary>
	public sealed partial class RequeteurSQL
	{
		private readonly ParametresConnexion _parametresConnexion;
		private readonly BaseDeDonnee _baseDeDonnee;
		private readonly string _requete;
		private readonly List<int> _listeColonneMasque;
		private readonly bool _isArretDemande;
		private IConnecteurBase? _fournisseur;
		private DbConnection? _connexion;
		private DbCommand? _commande;
		private IDataReader? _reader;
		private volatile EnumEtatExecution _executionEtat = EnumEtatExecution.Aucun;
		private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

		/// <param name="champsNull">colonnes du résultat que la requête ne lit pas (laissées nulles)</param>
		public RequeteurSQL(ParametresConnexion parametresConnexion, BaseDeDonnee baseDeDonnee, string requete, List<int>? champsNull, bool isArreterSiErreur)
		{
			_parametresConnexion = parametresConnexion;
			_baseDeDonnee = baseDeDonnee;
			_requete = requete;
			_listeColonneMasque = champsNull ?? new List<int>();
			_isArretDemande = isArreterSiErreur;
		}

		public void SetEtatExecution(EnumEtatExecution etat)
		{
			_executionEtat = etat;
			if (etat == EnumEtatExecution.Annule || etat == EnumEtatExecution.Annuler)
				Fermer();
		}

		/// <summary>
		/// Ouvre la connexion, la commande et le reader ; en cas d'échec, tout ce qui a été ouvert est refermé.
		/// </summary>
		public RetourAvecErreur OuvrirRequete()
		{
			_fournisseur = FabriqueConnecteur.GetConnecteur(_parametresConnexion, _baseDeDonnee.ReadOnlyParametre, _baseDeDonnee.Nom);
			RetourAvecErreurDisposable<DbConnection> retourConnexion = _fournisseur.OuvrirConnexion();
			if (!retourConnexion.IsOperationReussie)
				return new RetourAvecErreur(retourConnexion);
			_connexion = retourConnexion.Retour;

			RetourAvecErreurDisposable<DbCommand> retourCommande = _fournisseur.CreerDbCommand(_connexion, _requete);
			if (!retourCommande.IsOperationReussie)
			{
				Fermer();
				return new RetourAvecErreur(retourCommande);
			}
			_commande = retourCommande.Retour;

			RetourAvecErreurDisposable<IDataReader?> retourReader = ConnecteurHelper.OuvrirReader(_commande, _parametresConnexion.TimeOut);
			if (!retourReader.IsOperationReussie)
			{
				Fermer();
				return new RetourAvecErreur(retourReader);
			}
			_reader = retourReader.Retour;
			return RetourAvecErreur.OperationReussie;
		}

		public List<string> GetEnTetes()
		{
			var enTetes = new List<string>(_reader!.FieldCount);
			for (int i = 0; i < _reader.FieldCount; i++)
				enTetes.Add(_reader.GetName(i));
			return enTetes;
		}

		/// <summary>
		/// Nombre de lignes de la requête (la requête donnée, comptée dans une sous-requête).
		/// </summary>
		public RetourAvecErreur<int> CountValeur()
		{
			RetourAvecErreur<object> retour = _fournisseur!.ExecuterScalaire("SELECT COUNT(*) FROM (" + _requete + ") T");
			if (!retour.IsOperationReussie)
				return new RetourAvecErreur<int>(retour);
			return RetourAvecErreurHelper.Create(Convert.ToInt32(retour.Retour));
		}

		/// <summary>
		/// Une ligne par enregistrement, lue par LireAvecRetourLigne ; sans reader ouvert, aucune.
		/// </summary>
		public IEnumerable<RetourAvecListErreur<Enregistrement>> GetEnregistrements()
		{
			return _reader == null ? Array.Empty<RetourAvecListErreur<Enregistrement>>() : LireAvecRetourLigne(null!, null, false, _cancellationTokenSource, null!);
		}

		// L'état de traitement de la lecture est celui du requêteur : fin de lecture, puis fermeture synchrone.
		private RequeteurSQL _parametresTraitement => this;

		private void FinaliserLecture()
		{
			_reader?.Dispose();
			_reader = null;
		}

		private void PasserEnModeFermeSynchrone() => Fermer();

		private void Fermer()
		{
			_reader?.Dispose();
			_reader = null;
			_commande?.Dispose();
			_commande = null;
			_connexion?.Dispose();
			_connexion = null;
		}
	}
}
