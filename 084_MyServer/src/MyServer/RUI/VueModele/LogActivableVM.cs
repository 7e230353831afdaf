/*
 * View model that exposes a LogActivable journal setting for binding. Each setter writes the new
 * value into the bound object, saves it through the service console client and, if the save fails,
 * shows the error and puts the previous value back. The change notice is raised in both cases. The
 * constructor gives an inactive journal the default end date for its journal type.
 */
using System;
using MyCore.FW.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using MyKernel.RUI.VueModele;
using MyServer.RPC.ServiceConsole;

namespace MyServer.RUI.VueModele;

/// <inheritdoc />
public sealed class LogActivableVM : VueModeleBase<LogActivable>
{
	#region Champs

	#region Statiques

	/// <summary><inheritdoc cref="LogActivable.IsActived"/></summary>
	private static readonly string NomProprieteIsActived = ReflexionHelper<LogActivableVM>.GetNomMembreAvecAjout(c => c.IsActived);
	/// <summary><inheritdoc cref="LogActivable.DateDeFin"/></summary>
	private static readonly string NomProprieteDateDeFin = ReflexionHelper<LogActivableVM>.GetNomMembreAvecAjout(c => c.DateDeFin);
	/// <summary><inheritdoc cref="LogActivable.TailleJournal"/></summary>
	private static readonly string NomProprieteTailleJournalEnMo = ReflexionHelper<LogActivableVM>.GetNomMembreAvecAjout(c => c.TailleJournalEnMo);

	#endregion
	#region Privés

	private readonly ServiceConsoleClient _serviceConsole;

	#endregion

	#endregion

	#region Constructeurs
	internal LogActivableVM(ServiceConsoleClient serviceConsole, LogActivable logActivable)
		: base(logActivable)
	{
		_serviceConsole = serviceConsole;

		// An active journal keeps its stored end date; only an inactive one gets the default.
		if (!logActivable.IsActived)
		{
			logActivable.DateDeFin = EnumLogHelper.GetDateDeFinParDefaut(logActivable.TypeJournal);
		}
	}
	#endregion

	#region Propriétés métiers
	/// <inheritdoc cref="LogActivable.IsActived"/>
	public bool IsActived
	{
		get => ObjetBinded.IsActived;
		set
		{
			if (ObjetBinded.IsActived == value)
				return;

			ObjetBinded.IsActived = value;
			var result = _serviceConsole.EnregistrerLogActivable(ObjetBinded);
			if (!result.IsOperationReussie)
			{
				Prompt.ShowRetourAvecErreur(result, string.Empty);
				// The value differed before the assignment, so negating it restores the previous
				// state.
				ObjetBinded.IsActived = !ObjetBinded.IsActived;
			}

			// This is raised even after a rollback, so the bound control reads the restored value
			// back.
			OnPropertyChanged(NomProprieteIsActived);
		}
	}

	public string Libelle
	{
		get => EnumLogHelper.GetLibelle(ObjetBinded.TypeJournal);
	}

	/// <inheritdoc cref="LogActivable.DateDeFin"/>
	public DateTime DateDeFin
	{
		get => ObjetBinded.DateDeFin;
		set
		{
			var ancienneValeur = ObjetBinded.DateDeFin;
			if (ancienneValeur == value)
				return;

			ObjetBinded.DateDeFin = value;
			var result = _serviceConsole.EnregistrerLogActivable(ObjetBinded);
			if (!result.IsOperationReussie)
			{
				Prompt.ShowRetourAvecErreur(result, string.Empty);
				ObjetBinded.DateDeFin = ancienneValeur;
			}

			OnPropertyChanged(NomProprieteDateDeFin);
		}
	}

	/// <inheritdoc cref="LogActivable.TailleJournal"/>
	public int TailleJournalEnMo
	{
		// Integer division truncates to whole mebibytes: 5,500,000 bytes gives 5.
		get => ObjetBinded.TailleJournal / 1024 / 1024;
		set
		{
			var ancienneValeur = ObjetBinded.TailleJournal;
			// For example, 5 gives 5,242,880. Because the getter truncates, a stored 5,500,000
			// differs from this value and is saved rounded. Values from 2048 up exceed the int
			// range.
			var newValue = value * 1024 * 1024;
			if (ancienneValeur == newValue)
				return;

			ObjetBinded.TailleJournal = newValue;
			var result = _serviceConsole.EnregistrerLogActivable(ObjetBinded);
			if (!result.IsOperationReussie)
			{
				Prompt.ShowRetourAvecErreur(result, string.Empty);
				ObjetBinded.TailleJournal = ancienneValeur;
			}

			OnPropertyChanged(NomProprieteTailleJournalEnMo);
		}
	}

	#endregion
}
