/*
 * Exposes a stopwatch's elapsed time for binding: a System.Timers.Timer ticks every 100 ms from
 * construction, and between Start and Stop each tick raises a change notification for Duree, whose
 * name is computed once in the static constructor from an expression over its getter.
 */
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using System;
using System.Linq.Expressions;
using System.Timers;
using Timer = System.Timers.Timer;

namespace GalroVik.RUI.VueModele;

public sealed class ChronometreRUI : VueModeleBase
{
	private readonly Timer _timer;
	private Chronometre _chronometre;
	private static readonly string NomProprieteDuree;

	public ChronometreRUI()
	{
		_chronometre = new Chronometre(false);
		_timer = new Timer(100) { Enabled = true };
	}

	static ChronometreRUI()
	{
		var param = Expression.Parameter(typeof(ChronometreRUI), j.fl(-1849423927));
		NomProprieteDuree = ReflexionHelper<ChronometreRUI>.GetNomMembreAvecAjout(Expression.Lambda<Func<ChronometreRUI, TimeSpan>>(Expression.Property(param, typeof(ChronometreRUI).GetMethod("get_Duree", Type.EmptyTypes)!), param));
	}

	public TimeSpan Duree
	{
		get
		{
			return _chronometre.Duree;
		}
	}

	private void OnTimerElapsed(object? o, ElapsedEventArgs x)
	{
		this.OnPropertyChanged(ChronometreRUI.NomProprieteDuree);
	}

	public void Start()
	{
		this._timer.Elapsed += OnTimerElapsed;
		this._chronometre.Start();
	}

	public void Stop()
	{
		this._chronometre.Stop();
		this._timer.Elapsed -= OnTimerElapsed;
	}

	/// <summary>
	/// Replaces the stopwatch with a new unstarted one; the tick handler stays attached, so
	/// notifications continue if Start was called.
	/// </summary>
	public void Reset()
	{
		this._chronometre = new Chronometre(false);
	}

	public void Pause()
	{
		this._chronometre.Pause();
	}

	public void UnPause()
	{
		this._chronometre.UnPause();
	}
}
