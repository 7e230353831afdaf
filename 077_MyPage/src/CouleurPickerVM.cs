/*
 * View model for a colour picker built on CouleurCenterVM. It holds the chosen palette, a label
 * computed on demand by a function the caller supplies, and whether the drop-down is open. Setting
 * the palette raises a property change and then runs an optional callback. Property names for
 * notifications are resolved once into static fields through ReflexionHelper.
 */
using System;
using System.Collections.Generic;
using VelmeRex.BI.Classe;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele.Interface;
using MyPage.RUI.VueModele;

internal sealed class CouleurPickerVM : CouleurCenterVM
{
    /// <summary>
    /// The label function and the change callback are kept here, not passed to the base
    /// constructor.
    /// </summary>
    internal CouleurPickerVM(CouleurCenter couleurCenter, Func<IEnumerable<System.Drawing.Color>> getContexteCouleur,
        IEnumerable<int> contexteTaille, Func<CouleurPickerVM, string?>? getLibelle, ISelecteur<CouleurPickerVM>? selecteur,
        Action? couleurChanged = null, bool bUpdateTheme = false) : base(couleurCenter, getContexteCouleur, contexteTaille, null, null, selecteur, null, bUpdateTheme)
    {
        m_getLibelle = getLibelle;
        m_couleurChanged = couleurChanged;
    }

    public CouleurPaletteVM CouleurPalette
    {
        get => _CouleurPalette;
        set
        {
            _CouleurPalette = value;
            OnPropertyChanged(s_proprieteCouleurPalette);
            // Runs after the notification, on every assignment, even when the same palette is set
            // again.
            m_couleurChanged?.Invoke();
        }
    }

    /// <summary>
    /// Computed on each read; null when no label function was supplied.
    /// </summary>
    public string? LibelleCouleur => m_getLibelle?.Invoke(this);

    public bool IsDropDownOuvert
    {
        get => m_isDropDownOuvert;
        set
        {
            // There is no equality check, so each assignment raises the notification.
            m_isDropDownOuvert = value;
            OnPropertyChanged(s_proprieteIsDropDownOuvert);
        }
    }

    private readonly Func<CouleurPickerVM, string?>? m_getLibelle;
    private readonly Action? m_couleurChanged;
    private bool m_isDropDownOuvert;

    private static readonly string s_proprieteCouleurPalette =
        ReflexionHelper<CouleurPickerVM>.GetNomMembreAvecAjout(o => o.CouleurPalette);
    private static readonly string s_proprieteLibelleCouleur =
        ReflexionHelper<CouleurPickerVM>.GetNomMembreAvecAjout(o => o.LibelleCouleur);
    private static readonly string s_proprieteIsDropDownOuvert =
        ReflexionHelper<CouleurPickerVM>.GetNomMembreAvecAjout(o => o.IsDropDownOuvert);
}
