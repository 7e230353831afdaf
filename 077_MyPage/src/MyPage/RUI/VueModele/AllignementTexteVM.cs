/*
 * Holds a horizontal text alignment and shows it both as an enum and as four booleans for
 * radio-style binding. Every change goes through the PositionHorizontal setter, which runs the
 * callback given at construction and raises notifications for every derived property. When
 * Standard is selected, it is resolved to the standard alignment given at construction, and
 * PositionHorizontaleReelle falls back to Centre if none was given.
 */
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using MyTableur.FW.FW.MyEnum;
using System;


namespace MyPage.RUI.VueModele;

public sealed class AllignementTexteVM: VueModeleBase
{
    public AllignementTexteVM(EnumAlignementHorizontal formatTitreAlignementHorizontal, Action<EnumAlignementHorizontal> ajouterEtDoPositionTitreModified, EnumAlignementHorizontal? allignementStandard = null)
    {
        // The callback must be stored before PositionHorizontal is assigned, because the setter
        // invokes it.
        _ajouterEtDoPositionTitreModified = ajouterEtDoPositionTitreModified;
        _allignementStandard = allignementStandard;
		// Assigning through the setter runs the callback during construction, unless the value
		// equals the default of EnumAlignementHorizontal, which the equality guard skips.
		PositionHorizontal = formatTitreAlignementHorizontal;
    }
    public EnumAlignementHorizontal PositionHorizontal
    {
        get => _positionHorizontal;
        internal set
        {
            // Re-setting the same value skips both the callback and the notifications.
            if (_positionHorizontal == value)
            {
                return;
            }
            _positionHorizontal = value;
			_ajouterEtDoPositionTitreModified(value);
            OnPropertyChanged(PositionHorizontaleReellePropertyName);
            OnPropertyChanged(PositionHorizontalReportPropertyName);
            OnPropertyChanged(IsAlignementGauchePropertyName);
            OnPropertyChanged(IsAlignementCentrePropertyName);
            OnPropertyChanged(IsAlignementDroitePropertyName);
            OnPropertyChanged(IsAlignementStandardPropertyName);
            
        }
    }
    /// <summary>
    /// Example: Standard with standard alignment Droite gives Droite; Standard with no standard
    /// alignment gives Centre; Gauche gives Gauche.
    /// </summary>
    public EnumAlignementHorizontal PositionHorizontaleReelle => PositionHorizontal is EnumAlignementHorizontal.Standard ? _allignementStandard ?? EnumAlignementHorizontal.Centre : PositionHorizontal;
    public bool IsAlignementGauche
    {
        // Also true when Standard is selected and the standard alignment is Gauche, so this flag
        // and IsAlignementStandard can both be true. The comparison is against the field itself,
        // not PositionHorizontaleReelle, so with no standard alignment none of the three position
        // flags is true under Standard.
        get => PositionHorizontal is EnumAlignementHorizontal.Gauche || (PositionHorizontal is EnumAlignementHorizontal.Standard && _allignementStandard ==  EnumAlignementHorizontal.Gauche);
        set
        {
            // False is ignored, so unchecking a radio button changes nothing. The check is against
            // PositionHorizontal, so when Standard resolves to Gauche, setting this to true still
            // switches to an explicit Gauche.
            if (!value || PositionHorizontal == EnumAlignementHorizontal.Gauche)
            {
                return;
            }
            PositionHorizontal = EnumAlignementHorizontal.Gauche;
        }
    }
    public bool IsAlignementCentre
    {
        get => PositionHorizontal is EnumAlignementHorizontal.Centre || (PositionHorizontal is EnumAlignementHorizontal.Standard && _allignementStandard == EnumAlignementHorizontal.Centre);
        set
        {
            if (!value || PositionHorizontal == EnumAlignementHorizontal.Centre)
            {
                return;
            }
            PositionHorizontal = EnumAlignementHorizontal.Centre;
        }
    }
    public bool IsAlignementDroite
    {
        get => PositionHorizontal is EnumAlignementHorizontal.Droite || (PositionHorizontal is EnumAlignementHorizontal.Standard && _allignementStandard == EnumAlignementHorizontal.Droite);
        set
        {
            if (!value || PositionHorizontal == EnumAlignementHorizontal.Droite)
            {
                return;
            }
            PositionHorizontal = EnumAlignementHorizontal.Droite;
        }
    }
    public bool IsAlignementStandard
    {
        // True only for an explicit Standard, whatever the standard alignment resolves to.
        get => PositionHorizontal is EnumAlignementHorizontal.Standard;
        set
        {
            if (!value || PositionHorizontal == EnumAlignementHorizontal.Standard)
            {
                return;
            }
            PositionHorizontal = EnumAlignementHorizontal.Standard;
        }
    }

	private readonly Action<EnumAlignementHorizontal> _ajouterEtDoPositionTitreModified;
    private readonly EnumAlignementHorizontal? _allignementStandard;
    private EnumAlignementHorizontal _positionHorizontal;
    /// <summary>
    /// Names are computed once per type and reused for every notification raised by the setter.
    /// </summary>
    private static readonly string PositionHorizontalReportPropertyName = ReflexionHelper<AllignementTexteVM>.GetNomMembreAvecAjout(x => x.PositionHorizontal);
    private static readonly string PositionHorizontaleReellePropertyName = ReflexionHelper<AllignementTexteVM>.GetNomMembreAvecAjout(x => x.PositionHorizontaleReelle);
    private static readonly string IsAlignementGauchePropertyName = ReflexionHelper<AllignementTexteVM>.GetNomMembreAvecAjout(x => x.IsAlignementGauche);
    private static readonly string IsAlignementCentrePropertyName = ReflexionHelper<AllignementTexteVM>.GetNomMembreAvecAjout(x => x.IsAlignementCentre);
    private static readonly string IsAlignementDroitePropertyName = ReflexionHelper<AllignementTexteVM>.GetNomMembreAvecAjout(x => x.IsAlignementDroite);
    private static readonly string IsAlignementStandardPropertyName = ReflexionHelper<AllignementTexteVM>.GetNomMembreAvecAjout(x => x.IsAlignementStandard);
}
