/*
 * Runs a rotating text banner whose messages are kept in a list without duplicates, and each add
 * or remove rebuilds the display. With no message nothing is shown; with one, it stays shown and,
 * if it has a duration, is removed when that duration runs out. With two or more, a
 * DispatcherTimer moves to the next message every seven seconds, setting ElementTransition and
 * DemarrerAnimation, then swapping ElementAffiche after one second and ending the animation after
 * two.
 */
using GalroVik.RUI.Commun;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace GalroVik.RUI.VueModele;

public sealed class BandeauTexteOscillantVM : VueModeleBase, IBandeauOscillant<string>
{
	private static readonly TimeSpan DureeAffichageElement;
	private DispatcherTimer? _timer;
	private int _indexElement;
	private bool _estVisible;
	private string? _elementAffiche;
	private string? _elementTransition;
	private bool _demarrerAnimation;
	private readonly IList<ElementBandeau> _elements = new List<ElementBandeau>();

	public BandeauTexteOscillantVM(bool isVisible = false)
	{
		EstVisible = isVisible;
	}

	/// <summary>
	/// Visible when set so or when a non-blank message is displayed; otherwise it follows
	/// DemarrerAnimation, so a running transition keeps the banner visible.
	/// </summary>
	public bool EstVisible
	{
		get
		{
			if (!_estVisible && string.IsNullOrWhiteSpace(ElementAffiche))
			{
				return _demarrerAnimation;
			}

			return true;
		}
		set
		{
			_estVisible = value;
			OnPropertyChanged(j.fl(-1849410759));
		}
	}

	public string? ElementAffiche
	{
		get => _elementAffiche;
		private set
		{
			_elementAffiche = value;
			this.OnPropertyChanged(j.fl(-1849410770));
			// Raises the same notification as the EstVisible setter, since EstVisible is computed
			// from the displayed text.
			this.OnPropertyChanged(j.fl(-1849410759));
		}
	}

	public string? ElementTransition
	{
		get => _elementTransition;
		private set
		{
			_elementTransition = value;
			OnPropertyChanged(j.fl(-1849410797));
		}
	}

	public bool DemarrerAnimation
	{
		get => _demarrerAnimation;
		private set
		{
			_demarrerAnimation = value;
			OnPropertyChanged(j.fl(-1849410693));
		}
	}

	public void AjouterElement(string texte, int dureeSeconde)
	{
		this.AjouterElement(texte, new TimeSpan(0, 0, 0, dureeSeconde));
	}

	/// <summary>
	/// Blank texts and texts already in the list are ignored; a null duration keeps the message
	/// until it is removed.
	/// </summary>
	public void AjouterElement(string texte, TimeSpan? duree = null)
	{
		if (!string.IsNullOrWhiteSpace(texte) && !_elements.Any(r => r.Texte == texte))
		{
			_elements.Add(new ElementBandeau(texte, duree, null));
			this.MettreAJourAffichage();
		}
	}

	public void RetirerElement(string texte)
	{
		this.RetirerElement(texte, alsoNeedUpdateScreen: true);
	}

	private void RetirerElement(string? itemToFind, bool alsoNeedUpdateScreen)
	{
		ElementBandeau? item;
		// Removes every entry with this text; the loop ends when none is found.
		do
		{
			item = _elements.FirstOrDefault(r => r.Texte == itemToFind);
		}
		while (item != null && _elements.Remove(item));

		// With one or no message left the display is refreshed anyway, because rotation only
		// applies to two or more.
		if (alsoNeedUpdateScreen || _elements.Count <= 1)
		{
			this.MettreAJourAffichage();
		}
	}

	private void MettreAJourAffichage()
	{
		// Any rotation is stopped before the display is rebuilt; one-shot timers already started
		// by SetTimeOut are separate and still fire.
		ArreterTimer();
		switch (_elements.Count)
		{
			case 0:
				ElementAffiche = null;
				break;
			case 1:
				ElementAffiche = _elements[0].Texte;
				if (_elements[0].Duree.HasValue)
				{
					// The text is captured so the delayed removal targets this message.
					string texteTemporise = _elements[0].Texte;
					SetTimeOut(_elements[0].Duree!.Value, () => this.RetirerElement(texteTemporise));
				}
				break;
			default:
				this.DemarrerRotation();
				break;
		}
	}

	private void DemarrerRotation()
	{
		// Starts at 0, but each tick increments first, so with messages A, B, C the first switch
		// after seven seconds shows B.
		_indexElement = 0;
		ArreterTimer();
		_timer = new DispatcherTimer(DispatcherPriority.Normal, Application.Current.Dispatcher)
		{
			Interval = DureeAffichageElement // afficher 7 secondes chaque élément
		};
		this._timer.Tick += OnTimerTick;
		this._timer.Start();
	}

	private void ArreterTimer()
	{
		_timer?.Stop();
		_timer = null;
	}

	private void AfficherElementSuivant()
	{
		_indexElement++;
		ElementBandeau element = ObtenirElementCourant();
		// VerifierDuree returns the removed message when every message has expired; it is no
		// longer in the list, so nothing is shown.
		if (!_elements.Contains(element))
		{
			return;
		}

		ElementTransition = element.Texte;
		DemarrerAnimation = true;
		SetTimeOut(new TimeSpan(0, 0, 0, 1), delegate
		{
			ElementAffiche = element.Texte;
		});
		SetTimeOut(new TimeSpan(0, 0, 0, 2), delegate
		{
			DemarrerAnimation = false;
		});
	}

	private ElementBandeau ObtenirElementCourant()
	{
		if (_indexElement >= _elements.Count)
		{
			_indexElement = 0;
		}

		ElementBandeau item = _elements[_indexElement];
		if (!item.Duree.HasValue)
		{
			return item;
		}

		// A timed message's countdown starts the first time the rotation picks it, not when it was
		// added.
		if (!item.DateAffichage.HasValue)
		{
			item.DateAffichage = DateTime.Now;
		}

		return this.VerifierDuree(item);
	}

	private ElementBandeau VerifierDuree(ElementBandeau element)
	{
		// Example: with a 10 s duration stamped at first pick, picked again 7 s later it is kept,
		// and picked 14 s later it is removed.
		TimeSpan? timeSpan = DateTime.Now - element.DateAffichage;
		TimeSpan? duree = element.Duree;
		if (timeSpan.HasValue && duree.HasValue && timeSpan.GetValueOrDefault() <= duree.GetValueOrDefault())
		{
			return element;
		}

		// An expired message is removed and the next one is looked up again; refreshing here would
		// restart the rotation. When none is left, the removed message is returned and not shown.
		this.RetirerElement(element.Texte, alsoNeedUpdateScreen: false);
		if (_elements.Count == 0)
		{
			return element;
		}

		return ObtenirElementCourant();
	}

	/// <summary>
	/// One-shot timer: the tick handler stops it before running the action, so the action runs
	/// once; without an application it uses the current thread's dispatcher.
	/// </summary>
	private static void SetTimeOut(TimeSpan duree, Action action)
	{
		DispatcherTimer timer;

		if (Application.Current == null)
		{
			timer = new DispatcherTimer();
		}
		else
		{
			timer = new DispatcherTimer(DispatcherPriority.Normal, Application.Current.Dispatcher);
		}

		timer.Tick += (o, x) =>
		{
			((DispatcherTimer)o!).Stop();
			action();
		};

		timer.Interval = duree;
		timer.Start();
	}

	static BandeauTexteOscillantVM()
	{
		DureeAffichageElement = new TimeSpan(0, 0, 0, 7);
	}

	private void OnTimerTick(object? o, EventArgs x)
	{
		AfficherElementSuivant();
	}

	private sealed class ElementBandeau
	{
		public ElementBandeau(string texte, TimeSpan? duree, DateTime? dateAffichage)
		{
			Texte = texte;
			Duree = duree;
			DateAffichage = dateAffichage;
		}

		public string Texte { get; }
		public TimeSpan? Duree { get; }
		public DateTime? DateAffichage { get; set; }
	}
}
