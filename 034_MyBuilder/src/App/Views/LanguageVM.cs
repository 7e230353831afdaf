/*
 * View model for one language row: a fixed id and name plus an editable translation that raises
 * change notification.
 */
using MyCore.FW.Helper;

using GalroVik.RUI.VueModele;

namespace App.Views;

sealed class LanguageVM : VueModeleBase
{
    private string? _traduction;

    public LanguageVM(string idLangue, string nomLangue, string? traduction)
    {
        IdLangue = idLangue;
        NomLangue = nomLangue;
        Traduction = traduction;
    }

    public string IdLangue { get; }

    public string NomLangue { get; }

    public string? Traduction
    {
        get => _traduction;
        set
        {
            _traduction = value;
            // Notification fires on every set, even when the value is unchanged.
            OnPropertyChanged(TraductionProperty);
        }
    }

    /// <summary>
    /// Static fields are initialized before any constructor runs, so the constructor's Traduction
    /// assignment can already use TraductionProperty.
    /// </summary>
    public static readonly string NomLangueProperty = ReflexionHelper<LanguageVM>.GetNomMembreAvecAjout(c => c.NomLangue);
    private static readonly string TraductionProperty = ReflexionHelper<LanguageVM>.GetNomMembreAvecAjout(c => c.Traduction);
}
