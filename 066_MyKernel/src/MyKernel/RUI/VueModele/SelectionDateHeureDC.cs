/*
 * Holds the state of a date and time picker: which parts to show, the selected date, hour, minute
 * and second, and an "all" choice. Each settable property notifies only its own name.
 * SelectedDateHeure and TitreFenetre are computed on read, and none of these setters notifies
 * them. The constructor uses now when no date is given. It copies the date's time into hour,
 * minute and second only when time is shown and a date was supplied.
 */
using MyCore.FW.Helper;
using GalroVik.FW.Helper;
using MyTranslation.FW;
using System;

namespace MyKernel.RUI.VueModele;

/// <summary>
/// <para>
/// * SelectionDateHeureDC
/// </para>
/// 
/// Objectif : Classe de données permettant de définir les données d'un composant de sélection de date
/// </summary>
public sealed class SelectionDateHeureDC : ProprieteVueModeleDCBaseBase
{
    #region Attributs
    private bool _isAfficherDate;
    private static readonly string _isAfficherDateName = ReflexionHelper<SelectionDateHeureDC>.GetNomMembreAvecAjout(_ => _.IsAfficherDate);

    private bool _isAfficherHeure;
    private static readonly string _isAfficherHeureName = ReflexionHelper<SelectionDateHeureDC>.GetNomMembreAvecAjout(_ => _.IsAfficherHeure);

    /// <summary>
    /// Fixed at construction, unlike the date and time display flags, which have setters.
    /// </summary>
    private readonly bool _isAfficherTout;

    private DateTime _selectedDate;
    private static readonly string _selectedDateName = ReflexionHelper<SelectionDateHeureDC>.GetNomMembreAvecAjout(_ => _.SelectedDate);

    private int _selectedHeure;
    private static readonly string _selectedHeureName = ReflexionHelper<SelectionDateHeureDC>.GetNomMembreAvecAjout(_ => _.SelectedHeure);

    private int _selectedMinute;
    private static readonly string _selectedMinuteName = ReflexionHelper<SelectionDateHeureDC>.GetNomMembreAvecAjout(_ => _.SelectedMinute);

    private int _selectedSeconde;
    private static readonly string _selectedSecondeName = ReflexionHelper<SelectionDateHeureDC>.GetNomMembreAvecAjout(_ => _.SelectedSeconde);

    private bool _isTout;
    private static readonly string _isToutName = ReflexionHelper<SelectionDateHeureDC>.GetNomMembreAvecAjout(_ => _.IsTout);
    #endregion

    #region Constructeurs
    public SelectionDateHeureDC(bool isAfficherDate, bool isAfficherHeure, bool isAfficherTout, DateTime? selectedDate, bool isTout)
    {
        _isAfficherDate = isAfficherDate;
        _isAfficherHeure = isAfficherHeure;
        _isAfficherTout = isAfficherTout;
        // With no date given, hour, minute and second stay at 0 even though SelectedDate holds the
        // current time.
        SelectedDate = selectedDate ?? DateTime.Now;

        // Example: a supplied date at 14:30:05 with isAfficherHeure true gives SelectedHeure 14,
        // SelectedMinute 30, SelectedSeconde 5.
        if (_isAfficherHeure && selectedDate is not null)
        {
            SelectedHeure = SelectedDate.Hour;
            SelectedMinute = SelectedDate.Minute;
            SelectedSeconde = SelectedDate.Second;
        }

        IsTout = isTout;
    }
    #endregion

    #region Propriétés
    public bool IsAfficherDate
    {
        get => _isAfficherDate;
        set
        {
            _isAfficherDate = value;
            OnPropertyChanged(_isAfficherDateName);
        }
    }

    public bool IsAfficherHeure
    {
        get => _isAfficherHeure;
        set
        {
            _isAfficherHeure = value;
            OnPropertyChanged(_isAfficherHeureName);
        }
    }

    public bool IsAfficherTout => _isAfficherTout;

    public DateTime SelectedDate
    {
        get => _selectedDate;
        set
        {
            _selectedDate = value;
            OnPropertyChanged(_selectedDateName);
        }
    }

    /// <summary>
    /// The setters accept any int; the range is only checked when SelectedDateHeure builds a
    /// DateTime or TimeOnly.
    /// </summary>
    public int SelectedHeure
    {
        get => _selectedHeure;
        set
        {
            _selectedHeure = value;
            OnPropertyChanged(_selectedHeureName);
        }
    }

    public int SelectedMinute
    {
        get => _selectedMinute;
        set
        {
            _selectedMinute = value;
            OnPropertyChanged(_selectedMinuteName);
        }
    }

    public int SelectedSeconde
    {
        get => _selectedSeconde;
        set
        {
            _selectedSeconde = value;
            OnPropertyChanged(_selectedSecondeName);
        }
    }

    public bool IsTout
    {
        get => _isTout;
        set
        {
            _isTout = value;
            OnPropertyChanged(_isToutName);
        }
    }

    /// <summary>
    /// Checked in order: the "all" text when IsTout; date plus time when both are shown, taking the
    /// day from SelectedDate and the time from the separate fields; the short date when only the
    /// date is shown; otherwise the long time. An hour outside 0–23 or a minute or second outside
    /// 0–59 makes the DateTime or TimeOnly constructor throw.
    /// </summary>
    public string SelectedDateHeure => IsTout 
        ? Traduction.rs_Tout 
        : IsAfficherDate && IsAfficherHeure ? new DateTime(SelectedDate.Year, SelectedDate.Month, SelectedDate.Day, SelectedHeure, SelectedMinute, SelectedSeconde).ToShortDateAndLongTimeString() 
            : IsAfficherDate ? SelectedDate.ToShortDateString() 
                : new TimeOnly(SelectedHeure, SelectedMinute, SelectedSeconde).ToLongTimeString();

    /// <summary>
    /// Picks the date-and-time, time, or date title; the date title is also used when neither part
    /// is shown.
    /// </summary>
    public string TitreFenetre => IsAfficherDate && IsAfficherHeure ? string.Format(Traduction.rs_DateHeure) 
        : IsAfficherHeure ? string.Format(Traduction.rs_Heure) : string.Format(Traduction.rs_Date);
    #endregion

    #region Méthodes
    protected override void Appliquer()
    {
    }
    #endregion
}
