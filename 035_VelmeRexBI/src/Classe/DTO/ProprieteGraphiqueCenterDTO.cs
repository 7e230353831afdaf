/*
 * Holds the display settings of one chart (chart type, combined mode, target line, labels,
 * tooltips, legend, axis scales, axis label display and two themes), saves them to and loads them
 * from a GroupePersistantDico under string keys, and copies them from another instance. Init sets
 * every default and gives both themes a fresh instance, and the constructor and Charger both start
 * with it. On load, PreCharger creates an axis scale only when its key is present, and Charger
 * then fills only the scales that exist. On copy, the plain values and themes are copied first and
 * PostCopy deep-copies the nullable scales last.
 */
using System.Linq;
using System.Runtime.Serialization;
using MyBuilder.Engine.MyEnum;
using VelmeRex.BI.Classe.DTO.Enum;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Classe.DTO;

[ClasseAutomatized(Cle = "ProprieteGraphiqueCenter", HasPreCharger = true, HasPostCopy = true)]
[DataContract]
public sealed partial class ProprieteGraphiqueCenterDTO : ICopyable, IEnregistrable
{
    [DataMember(Name = "type")]
    [ProprieteAutomatized(Cle = "type", ValeurParDefaut = default(EnumTypeGraphiqueCenter))]
    public EnumTypeGraphiqueCenter TypeGraphique { get; set; }
    
    [DataMember(Name = "isCombined")]
    [ProprieteAutomatized(Cle = "isCombined", ValeurParDefaut = false)]
    public bool IsGraphiqueCombined { get; set; }
    
    [DataMember(Name = "isCombinedUsesSecondaryAxis")]
    [ProprieteAutomatized(Cle = "isCombinedUsesSecondaryAxis", ValeurParDefaut = false)]
    public bool IsGraphiqueCombinedCourbeAxeSecondaire { get; set; }
    
    [DataMember(Name = "withTarget")]
    [ProprieteAutomatized(Cle = "withTarget", ValeurParDefaut = false)]
    public bool IsAfficherCible { get; set; }
    
    [DataMember(Name = "targetValue")]
    [ProprieteAutomatized(Cle = "targetValue", ValeurParDefaut = 0d)]
    public double ValeurCible { get; set; }
    
    [DataMember(Name = "targetValueColor")]
    [ProprieteAutomatized(Cle = "targetValueColor", ValeurParDefaut = "")]
    public string ValeurCibleCouleur { get; set; }
    
    [DataMember(Name = "isLabelFixed")]
    [ProprieteAutomatized(Cle = "isLabelFixed", ValeurParDefaut = false)]
    public bool IsEtiquetteFixe { get; set; }
    
    [DataMember(Name = "showPercentage")]
    [ProprieteAutomatized(Cle = "showPercentage", ValeurParDefaut = false)]
    public bool IsEtiquetteAfficherPourcentage { get; set; }
    
    [DataMember(Name = "showToolTipLabelValue")]
    [ProprieteAutomatized(Cle = "showToolTipLabelValue", ValeurParDefaut = false)]
    public bool IsInfoBulleAfficherLibelleValeur { get; set; }
    
    [DataMember(Name = "showToolTipValue")]
    [ProprieteAutomatized(Cle = "showToolTipValue", ValeurParDefaut = false)]
    public bool IsInfoBulleAfficherValeur { get; set; }
    
    [DataMember(Name = "showToolTipPercentage")]
    [ProprieteAutomatized(Cle = "showToolTipPercentage", ValeurParDefaut = false)]
    public bool IsInfoBulleAfficherPourcentage { get; set; }
    
    [DataMember(Name = "legendLocation")]
    [ProprieteAutomatized(Cle = "legendLocation", ValeurParDefaut = EnumPositionLegendeGraphiqueDTO.Aucun)]
    public EnumPositionLegendeGraphiqueDTO PositionLegende { get; set; }
    
    [DataMember(Name = "showYAxisLabel")]
    [ProprieteAutomatized(Cle = "showYAxisLabel", ValeurParDefaut = false)]
    public bool IsAfficherLibelleOrdonnees { get; set; }
    
    [DataMember(Name = "showPoints")]
    [ProprieteAutomatized(Cle = "showPoints", ValeurParDefaut = false)]
    public bool IsAfficherPoints { get; set; }
    
    /// <summary>
    /// Nullable: null means no main axis scale. IsCopyable is false, so Copy skips it and PostCopy
    /// copies it. It is created during loading only if its key is in the group.
    /// </summary>
    [DataMember(Name = "mainAxisRange")]
    [ProprieteAutomatized(Cle = "mainAxisRange", IsCopyable = false, TypeDeCopie = EnumCasDeCopie.TypeDObjet, ValeurParDefaut = null, ConditionCharger = "EchelleAxePrincipal is not null", IsToujoursEnregistrer = true)]
    public EchelleAxeGraphiqueDTO? EchelleAxePrincipal { get; set; }
    
    /// <summary>
    /// Same rules as the main axis scale: nullable, copied by PostCopy, and created on load only
    /// when its key is present.
    /// </summary>
    [DataMember(Name = "secondaryAxisRange")]
    [ProprieteAutomatized(Cle = "secondaryAxisRange", IsCopyable = false, TypeDeCopie = EnumCasDeCopie.TypeDObjet, ValeurParDefaut = null, ConditionCharger = "EchelleAxeSecondaire is not null", IsToujoursEnregistrer = true)]
    public EchelleAxeGraphiqueDTO? EchelleAxeSecondaire { get; set; }

    [DataMember(Name = "argumentAxisLabelsDisplay")]
    [ProprieteAutomatized(Cle = "argumentAxisLabelsDisplay", ValeurParDefaut = EnumAffichageLabelsAxeGraphiqueDTO.Auto)]
    public EnumAffichageLabelsAxeGraphiqueDTO AffichageLabelsAxeGraphique { get; set; }

    [DataMember(Name = "argumentAxisLabelsOrientation")]
    [ProprieteAutomatized(Cle = "argumentAxisLabelsOrientation", ValeurParDefaut = EnumOrientationLabelsAxeGraphiqueDTO.Horizontale)]
    public EnumOrientationLabelsAxeGraphiqueDTO OrientationLabelsAxeGraphique { get; set; }

    [DataMember(Name = "argumentAxisLongLabels")]
    [ProprieteAutomatized(Cle = "argumentAxisLongLabels", ValeurParDefaut = EnumTexteLongLabelsAxeGraphiqueDTO.Tronquer)]
    public EnumTexteLongLabelsAxeGraphiqueDTO TexteLongLabelsAxeGraphique { get; set; }
    
    /// <summary>
    /// Never null after construction, because Init creates an instance and Copy copies into that
    /// instance instead of replacing it.
    /// </summary>
    [DataMember(Name = "themeChart")]
    [ProprieteAutomatized(Cle = "ThemeChart", ValeurParDefaut = "$new ThemeGraphiqueDTO()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
    public ThemeGraphiqueDTO ThemeGraphique { get; set; }
    
    /// <summary>
    /// Like ThemeGraphique, this is always an instance that Init creates and Charger or Copy fill
    /// in place.
    /// </summary>
    [DataMember(Name = "themeWaterfall")]
    [ProprieteAutomatized(Cle = "ThemeWaterfall", ValeurParDefaut = "$new ThemeWaterfallDTO()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
    public ThemeWaterfallDTO ThemeWaterfall { get; set; }

    /// <summary>
    /// Init runs here so both themes are non-null from the start, since Copy and Charger call into
    /// them without checking.
    /// </summary>
    public ProprieteGraphiqueCenterDTO()
    {
        Init();
    }

    /// <summary>
    /// Decides which axis scales exist before Charger reads values: a scale object is created only
    /// if the group holds its key. For example, a group with the main axis key but no secondary
    /// axis key yields a loaded main scale and a secondary scale left null by Init. The three
    /// parameters are accepted to match the loading signature, but only the group is read. This
    /// version always reports success.
    /// </summary>
    private RetourAvecErreur PreCharger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        if (groupe.Contains(PROP_ECHELLE_AXE_PRINCIPAL))
        {
            EchelleAxePrincipal = new EchelleAxeGraphiqueDTO();
        }
        
        if (groupe.Contains(PROP_ECHELLE_AXE_SECONDAIRE))
        {
            EchelleAxeSecondaire = new EchelleAxeGraphiqueDTO();
        }
        
        return RetourAvecErreur.OperationReussie;
    }
    
    /// <summary>
    /// Called at the end of Copy. Each scale taken from the source gets a new object filled through
    /// its own Copy, so the two DTOs do not share scale instances. When a source scale is null, the
    /// scale on this instance is left unchanged rather than set to null.
    /// </summary>
    private void PostCopy(ProprieteGraphiqueCenterDTO source, CopyArgs copyArgs)
    {
        if (source.EchelleAxePrincipal != null)
        {
            EchelleAxePrincipal = new EchelleAxeGraphiqueDTO();
            EchelleAxePrincipal.Copy(source.EchelleAxePrincipal, copyArgs);
        }
        
        if (source.EchelleAxeSecondaire != null)
        {
            EchelleAxeSecondaire = new EchelleAxeGraphiqueDTO();
            EchelleAxeSecondaire.Copy(source.EchelleAxeSecondaire, copyArgs);
        }
    }
    
    /// <summary>
    /// Returns a new instance with all defaults from Init, as required by ICopyable.
    /// </summary>
    public ICopyable CreerInstance()
    {
        return new ProprieteGraphiqueCenterDTO();
    }

    /// <summary>
    /// Init must come before PreCharger: it clears earlier values and nulls both scales, and
    /// PreCharger then recreates only the scales found in the group. In the reverse order, Init
    /// would null the scales PreCharger had just created. A value missing from the group falls back
    /// to the default given in each call, and these match the defaults in Init.
    /// </summary>
    public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        Init();
        
        var retourAvecListErreur = new RetourAvecListErreur();
        
        var retourPreCharger = PreCharger(groupe, args, isChargerDepuisGray);
        
        // A failed PreCharger stops loading at once and returns its error alone, before any
        // property has been read.
        if (!retourPreCharger.IsOperationReussie)
        {
            retourAvecListErreur.Add(retourPreCharger);
            return retourAvecListErreur;
        }
        
        TypeGraphique = groupe.GetProprieteAndRemove(PROP_TYPE_GRAPH, default(EnumTypeGraphiqueCenter));
        IsGraphiqueCombined = groupe.GetProprieteAndRemove(PROP_COMBINED_GRAPH, false);
        IsGraphiqueCombinedCourbeAxeSecondaire = groupe.GetProprieteAndRemove(PROP_COMBINED_USES_SEC_AXIS, false);
        IsAfficherCible = groupe.GetProprieteAndRemove(PROP_WITH_TARGET, false);
        ValeurCible = groupe.GetProprieteAndRemove(PROP_TARGET_VALUE, 0.0);
        ValeurCibleCouleur = groupe.GetProprieteAndRemove(PROP_TARGET_VALUE_COLOR, string.Empty);
        IsEtiquetteFixe = groupe.GetProprieteAndRemove(PROP_IS_LABEL_FIXED, false);
        IsEtiquetteAfficherPourcentage = groupe.GetProprieteAndRemove(PROP_SHOW_PERCENTAGE, false);
        IsInfoBulleAfficherLibelleValeur = groupe.GetProprieteAndRemove(PROP_SHOW_TOOL_TIP_LABEL_VALUE, false);
        IsInfoBulleAfficherValeur = groupe.GetProprieteAndRemove(PROP_SHOW_TOOL_TIP_VALUE, false);
        IsInfoBulleAfficherPourcentage = groupe.GetProprieteAndRemove(PROP_SHOW_TOOL_TIP_PERCENTAGE, false);
        PositionLegende = groupe.GetProprieteAndRemove(PROP_LEGEND_LOCATION, EnumPositionLegendeGraphiqueDTO.Aucun);
        IsAfficherLibelleOrdonnees = groupe.GetProprieteAndRemove(PROP_SHOW_Y_AXIS_LABEL, false);
        IsAfficherPoints = groupe.GetProprieteAndRemove(PROP_SHOW_POINTS, false);

        // Non-null only when PreCharger found the key, so an absent scale is never loaded and
        // stays null.
        if (EchelleAxePrincipal != null)
        {
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, EchelleAxePrincipal, PROP_ECHELLE_AXE_PRINCIPAL);
        }
        
        if (EchelleAxeSecondaire != null)
        {
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, EchelleAxeSecondaire, PROP_ECHELLE_AXE_SECONDAIRE);
        }

        AffichageLabelsAxeGraphique = groupe.GetProprieteAndRemove(PROP_ARGUMENT_AXIS_LABELS_DISPLAY, EnumAffichageLabelsAxeGraphiqueDTO.Auto);
        OrientationLabelsAxeGraphique = groupe.GetProprieteAndRemove(PROP_ARGUMENT_AXIS_LABELS_ORIENTATION, EnumOrientationLabelsAxeGraphiqueDTO.Horizontale);
        TexteLongLabelsAxeGraphique = groupe.GetProprieteAndRemove(PROP_ARGUMENT_AXIS_LONG_LABELS, EnumTexteLongLabelsAxeGraphiqueDTO.Tronquer);
        
        // Themes load into the instances Init created, whether or not their keys are present.
        groupe.ChargerIEnregistrable(isChargerDepuisGray, args, ThemeGraphique, PROP_THEME_CHART);
        groupe.ChargerIEnregistrable(isChargerDepuisGray, args, ThemeWaterfall, PROP_THEME_WATERFALL);
        
        return retourAvecListErreur;
    }

    /// <summary>
    /// Writes each property under the same key and with the same default that Charger uses, so a
    /// saved group loads back to the same values.
    /// </summary>
    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        groupe.AjouterValeur(TypeGraphique, PROP_TYPE_GRAPH, default(EnumTypeGraphiqueCenter));
        groupe.AjouterValeur(IsGraphiqueCombined, PROP_COMBINED_GRAPH, false);
        groupe.AjouterValeur(IsGraphiqueCombinedCourbeAxeSecondaire, PROP_COMBINED_USES_SEC_AXIS, false);
        groupe.AjouterValeur(IsAfficherCible, PROP_WITH_TARGET, false);
        groupe.AjouterValeur(ValeurCible, PROP_TARGET_VALUE, 0.0);
        groupe.AjouterValeur(ValeurCibleCouleur, PROP_TARGET_VALUE_COLOR, string.Empty);
        groupe.AjouterValeur(IsEtiquetteFixe, PROP_IS_LABEL_FIXED, false);
        groupe.AjouterValeur(IsEtiquetteAfficherPourcentage, PROP_SHOW_PERCENTAGE, false);
        groupe.AjouterValeur(IsInfoBulleAfficherLibelleValeur, PROP_SHOW_TOOL_TIP_LABEL_VALUE, false);
        groupe.AjouterValeur(IsInfoBulleAfficherValeur, PROP_SHOW_TOOL_TIP_VALUE, false);
        groupe.AjouterValeur(IsInfoBulleAfficherPourcentage, PROP_SHOW_TOOL_TIP_PERCENTAGE, false);
        groupe.AjouterValeur(PositionLegende, PROP_LEGEND_LOCATION, EnumPositionLegendeGraphiqueDTO.Aucun);
        groupe.AjouterValeur(IsAfficherLibelleOrdonnees, PROP_SHOW_Y_AXIS_LABEL, false);
        groupe.AjouterValeur(IsAfficherPoints, PROP_SHOW_POINTS, false);
        // The flag argument is true for the two scales, whose attributes set
        // IsToujoursEnregistrer, and false for the two themes, whose attributes do not. The scales
        // may be null at this point.
        groupe.AjouterIEnregistrable(args, EchelleAxePrincipal, true, PROP_ECHELLE_AXE_PRINCIPAL);
        groupe.AjouterIEnregistrable(args, EchelleAxeSecondaire, true, PROP_ECHELLE_AXE_SECONDAIRE);
        groupe.AjouterValeur(AffichageLabelsAxeGraphique, PROP_ARGUMENT_AXIS_LABELS_DISPLAY, EnumAffichageLabelsAxeGraphiqueDTO.Auto);
        groupe.AjouterValeur(OrientationLabelsAxeGraphique, PROP_ARGUMENT_AXIS_LABELS_ORIENTATION, EnumOrientationLabelsAxeGraphiqueDTO.Horizontale);
        groupe.AjouterValeur(TexteLongLabelsAxeGraphique, PROP_ARGUMENT_AXIS_LONG_LABELS, EnumTexteLongLabelsAxeGraphiqueDTO.Tronquer);
        groupe.AjouterIEnregistrable(args, ThemeGraphique, false, PROP_THEME_CHART);
        groupe.AjouterIEnregistrable(args, ThemeWaterfall, false, PROP_THEME_WATERFALL);
    }

    /// <summary>
    /// Throws InterneException when the source is another type, giving both type names in the
    /// message. Enums, booleans, the double and the string are assigned directly. Themes and scales
    /// are copied into objects this instance owns.
    /// </summary>
    public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        if (elementACopier is not ProprieteGraphiqueCenterDTO copie)
        {
            throw new InterneException("La copie d'un élément de type " + elementACopier.GetType() + " va vers " + GetType() + " est interdite.");
        }
        
        TypeGraphique = copie.TypeGraphique;
        IsGraphiqueCombined = copie.IsGraphiqueCombined;
        IsGraphiqueCombinedCourbeAxeSecondaire = copie.IsGraphiqueCombinedCourbeAxeSecondaire;
        IsAfficherCible = copie.IsAfficherCible;
        ValeurCible = copie.ValeurCible;
        ValeurCibleCouleur = copie.ValeurCibleCouleur;
        IsEtiquetteFixe = copie.IsEtiquetteFixe;
        IsEtiquetteAfficherPourcentage = copie.IsEtiquetteAfficherPourcentage;
        IsInfoBulleAfficherLibelleValeur = copie.IsInfoBulleAfficherLibelleValeur;
        IsInfoBulleAfficherValeur = copie.IsInfoBulleAfficherValeur;
        IsInfoBulleAfficherPourcentage = copie.IsInfoBulleAfficherPourcentage;
        PositionLegende = copie.PositionLegende;
        IsAfficherLibelleOrdonnees = copie.IsAfficherLibelleOrdonnees;
        IsAfficherPoints = copie.IsAfficherPoints;
        AffichageLabelsAxeGraphique = copie.AffichageLabelsAxeGraphique;
        OrientationLabelsAxeGraphique = copie.OrientationLabelsAxeGraphique;
        TexteLongLabelsAxeGraphique = copie.TexteLongLabelsAxeGraphique;
        // The themes are copied into the existing instances by their own Copy, not by taking the
        // source's reference.
        ThemeGraphique.Copy(copie.ThemeGraphique, copyArgs);
        ThemeWaterfall.Copy(copie.ThemeWaterfall, copyArgs);
        // Must stay last, since the scales have IsCopyable false and are not copied by the
        // assignments above.
        PostCopy(copie, copyArgs);
    }
    
    /// <summary>
    /// Single place that sets every default. The values match the ValeurParDefaut of each attribute
    /// and the defaults passed in Charger and Enregistrer. Both theme objects are replaced with new
    /// ones, so after Charger any earlier theme instance is no longer used.
    /// </summary>
    private void Init()
    {
        TypeGraphique = default(EnumTypeGraphiqueCenter);
        IsGraphiqueCombined = false;
        IsGraphiqueCombinedCourbeAxeSecondaire = false;
        IsAfficherCible = false;
        ValeurCible = 0.0;
        ValeurCibleCouleur = string.Empty;
        IsEtiquetteFixe = false;
        IsEtiquetteAfficherPourcentage = false;
        IsInfoBulleAfficherLibelleValeur = false;
        IsInfoBulleAfficherValeur = false;
        IsInfoBulleAfficherPourcentage = false;
        PositionLegende = EnumPositionLegendeGraphiqueDTO.Aucun;
        IsAfficherLibelleOrdonnees = false;
        IsAfficherPoints = false;
        // Scales reset to null, so a scale exists only if it was loaded or copied from a source
        // that had one.
        EchelleAxePrincipal = null;
        EchelleAxeSecondaire = null;
        AffichageLabelsAxeGraphique = EnumAffichageLabelsAxeGraphiqueDTO.Auto;
        OrientationLabelsAxeGraphique = EnumOrientationLabelsAxeGraphiqueDTO.Horizontale;
        TexteLongLabelsAxeGraphique = EnumTexteLongLabelsAxeGraphiqueDTO.Tronquer;
        ThemeGraphique = new ThemeGraphiqueDTO();
        ThemeWaterfall = new ThemeWaterfallDTO();
    }
    
    /// <summary>
    /// Same key as the one given in the ClasseAutomatized attribute on the class.
    /// </summary>
    public string Cle => "ProprieteGraphiqueCenter";
}
