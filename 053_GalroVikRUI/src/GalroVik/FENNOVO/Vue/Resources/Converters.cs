using System;
using System.Windows.Media;


namespace GalroVik.RUI.Vue.Resources
{
  using j = GalroVik.RUI.Vue.Converters;
 /// <summary>Renvoie les converters utilisés par FENNOVO.</summary>
  /// <summary>
  /// Holds one shared instance of each converter, so every layout that refers to a field uses the
  /// same object. Some instances differ only by how they were set up (visibility mode, Or comparer,
  /// inversion, lighten or darken, the 25 given to the fixed-length converter). Any setting changed
  /// on a field after type initialisation would change the behaviour of every binding that uses
  /// that field. To get a different behaviour, add a new field rather than changing an existing
  /// one. The fields are set up in the order they are written, during type initialisation. A field
  /// initializer must not read a field declared below it, because that field would still be null at
  /// that point.
  /// </summary>
  public static class Converters
  {
    /// <summary>Aggregeur de convertisseurs.</summary>
    public static readonly j.ConverterAggregate ConverterAggregate = new j.ConverterAggregate();
    /// <summary>Converter Boolean to visibility.</summary>
    public static readonly j.ConverterBoolToVisibility ConverterBoolToVisibility = new j.ConverterBoolToVisibility();
    /// <summary>Converter Boolean to visibility : null de la source est traité comme <c>true</c>.</summary>
    public static readonly j.ConverterBoolToVisibility ConverterBoolToVisibilityNullTrue = new j.ConverterBoolToVisibility(true);
    /// <summary>Converter Boolean to visibility avec 'hidden'.</summary>
    public static readonly j.ConverterBoolToVisibility ConverterBoolToVisibilityHidden = AvecVisibilite(new j.ConverterBoolToVisibility(), j.EnumConverterVisibility.Hidden);
    /// <summary>Converter Boolean to visibility avec 'collapse'.</summary>
    public static readonly j.ConverterBoolToVisibility ConverterBoolToVisibilityCollapse = AvecVisibilite(new j.ConverterBoolToVisibility(), j.EnumConverterVisibility.Collapse);
    /// <summary>Converter Boolean to collapse invert with 'collapse'.</summary>
    public static readonly j.ConverterBoolToVisibility ConverterBoolToVisibilityCollapseInvert = AvecVisibilite(new j.ConverterBoolToVisibility(), j.EnumConverterVisibility.CollapseInvert);
    /// <summary>Converter Boolean to Hidden Invert with 'hidden'.</summary>
    public static readonly j.ConverterBoolToVisibility ConverterBoolToVisibilityHiddenInvert = AvecVisibilite(new j.ConverterBoolToVisibility(), j.EnumConverterVisibility.HiddenInvert);
    /// <summary>Converter Boolean to visibility avec le comparer Or.</summary>
    public static readonly j.ConverterBoolToVisibility ConverterBoolToVisibilityOr = new j.ConverterBoolToVisibility { BooleanComparer = j.EnumBooleanComparer.Or };
    /// <summary>Converter Boolean to visibility avec le comparer Or et 'hidden'.</summary>
    public static readonly j.ConverterBoolToVisibility ConverterBoolToVisibilityOrHidden = AvecVisibilite(new j.ConverterBoolToVisibility { BooleanComparer = j.EnumBooleanComparer.Or }, j.EnumConverterVisibility.Hidden);
    /// <summary>Converter de complément Boolean.</summary>
    public static readonly j.ConverterComplementerBool ConverterComplementerBool = new j.ConverterComplementerBool();
    /// <summary>Converter de String en Filigrane.</summary>
    public static readonly j.ConverterFiligrane ConverterFiligrane = new j.ConverterFiligrane();
    /// <summary>Converter de double en Division.</summary>
    public static readonly j.ConverterDivision ConverterDivision = new j.ConverterDivision();
    /// <summary>Converter de objet != null to bold.</summary>
    public static readonly j.ConverterNotNullObjectToBold ConverterNotNullObjectToBold = new j.ConverterNotNullObjectToBold();
    /// <summary>Converter Boolean.</summary>
    public static readonly j.ConverterMutliBool ConverterMultiBoolAnd = new j.ConverterMutliBool { BooleanComparer = j.EnumBooleanComparer.And };
    /// <summary>Converter Boolean : utilise le boolean comparer Or de fennovo.</summary>
    public static readonly j.ConverterMutliBool ConverterMultiBoolOr = new j.ConverterMutliBool { BooleanComparer = j.EnumBooleanComparer.Or };
    /// <summary>Converter Boolean ? to Boolean.</summary>
    public static readonly j.ConverterNullableBoolToBool ConverterNullableBoolToBool = new j.ConverterNullableBoolToBool();
    /// <summary>Converter remplacement des retours à la ligne String.</summary>
    public static readonly j.ConverterSuppressionRetoursChariot ConverterSuppressionRetoursChariot = new j.ConverterSuppressionRetoursChariot();
    /// <summary>Converter Boolean to String.</summary>
    public static readonly j.ConverterBoolToChoixString ConverterBoolToChoixString = new j.ConverterBoolToChoixString();
    /// <summary>Converter boolean to int.</summary>
    public static readonly j.ConverterBoolToInt ConverterBoolToInt = new j.ConverterBoolToInt();
    /// <summary>ConverterNuancerCouleur.</summary>
    public static readonly j.ConverterNuancerCouleur ConverterEclaircirCouleur = AvecEclaircir(new j.ConverterNuancerCouleur(), true);
    /// <summary>ConverterNuancerCouleur.</summary>
    public static readonly j.ConverterNuancerCouleur ConverterAssombrirCouleur = AvecEclaircir(new j.ConverterNuancerCouleur(), false);
    /// <summary>ConverterBoolToSolidColorBrush.</summary>
    public static readonly j.ConverterBoolToSolidColorBrush ConverterBoolToSolidColorBrush = new j.ConverterBoolToSolidColorBrush();
    /// <summary>Converter de MediaColor en Brush.</summary>
    public static readonly j.ConverterMediaColorToBrush ConverterMediaColorToBrush = new j.ConverterMediaColorToBrush();
    /// <summary>Converter de DataGridColumnIndex en Thickness.</summary>
    public static readonly j.ConverterDataGridColumnIndexToThickness ConverterDataGridColumnIndexToThickness = new j.ConverterDataGridColumnIndexToThickness();
    /// <summary>Converter String To Boolean.</summary>
    public static readonly j.ConverterStringToBool ConverterStringToBool = new j.ConverterStringToBool();
    /// <summary>Converter String To Boolean si égal à une valeur.</summary>
    public static readonly j.ConverterStringValueToBool ConverterStringValueToBool = new j.ConverterStringValueToBool();
    /// <summary>Converter String To Boolean si égal à une valeur, inversé.</summary>
    public static readonly j.ConverterStringValueToBool ConverterStringValueToBoolInverted = new j.ConverterStringValueToBool { IsInverted = true };
    /// <summary>Converter String To Visibility.</summary>
    public static readonly j.ConverterStringToVisibility ConverterStringToVisibility = new j.ConverterStringToVisibility(false);
    /// <summary>Converter String To Visibility, invertie.</summary>
    public static readonly j.ConverterStringToVisibility ConverterStringToVisibilityInverted = new j.ConverterStringToVisibility(true);
    /// <summary>Converter de longueur fixe en convertissant de String en String.</summary>
    public static readonly j.ConverterStringToFixedLengthString ConverterStringToFixedLength = new j.ConverterStringToFixedLengthString(25);
    /// <summary>Converter Double vers Thickness Right.</summary>
    public static readonly j.ConverterAddDoubleToThickness ConverterAddDoubleToThicknessRight = new j.ConverterAddDoubleToThickness { IsAjouterRight = true };
    /// <summary>Converter Double vers Thickness Left.</summary>
    public static readonly j.ConverterAddDoubleToThickness ConverterAddDoubleToThicknessLeft = new j.ConverterAddDoubleToThickness { IsAjouterLeft = true };
    /// <summary>Converter Double vers Thickness Right.</summary>
    public static readonly j.ConverterDoubleToThickness ConverterDoubleToThicknessRight = new j.ConverterDoubleToThickness { IsAjouterRight = true };
    /// <summary>Converter Double vers Thickness Left.</summary>
    public static readonly j.ConverterDoubleToThickness ConverterDoubleToThicknessLeft = new j.ConverterDoubleToThickness { IsAjouterLeft = true };
    /// <summary>Converter visibility quand null - visible quand object.</summary>
    public static readonly j.ConverterInvisibleSiNull ConverterInvisibleSiNull = new j.ConverterInvisibleSiNull();
    /// <summary>Converter visibility inversé Visible quand null - Invisible si object.</summary>
    public static readonly j.ConverterInvisibleSiNull ConverterVisibleSiNull = new j.ConverterInvisibleSiNull { IsInversed = true };
    /// <summary>Converter Booléen vers objet.</summary>
    public static readonly j.ConverterBoolToObject ConverterBoolToObject = new j.ConverterBoolToObject();
    /// <summary>Converter Booléen vers objet, inversé.</summary>
    public static readonly j.ConverterBoolToObject ConverterBoolToObjectInversed = new j.ConverterBoolToObject { IsInversed = true };
    /// <summary>Converter de soustraction.</summary>
    public static readonly j.ConverterSoustraction ConverterSoustraction = new j.ConverterSoustraction();
    /// <summary>Converter le rang de la colonne du GridView en visibility.</summary>
    public static readonly j.ConverterRangGridViewColumnToVisibility ConverterRangGridViewColumnToVisibility = new j.ConverterRangGridViewColumnToVisibility();
    /// <summary>Converter Boolean en String (Oui, Non).</summary>
    public static readonly j.ConverterBoolToOuiNon ConverterBoolToOuiNon = new j.ConverterBoolToOuiNon();
    /// <summary>Converter index valide en boolean.</summary>
    public static readonly j.ConverterTabControlSelection ConverterTabControlSelection = new j.ConverterTabControlSelection();
    /// <summary>Converter Type vers objet.</summary>
    public static readonly j.ConverterTypeToObject ConverterTypeToObject = new j.ConverterTypeToObject();
    /// <summary>Converter String to String, sinon prend la valeur par défaut.</summary>
    public static readonly j.ConverterStringOrParameter ConverterStringOrParameter = new j.ConverterStringOrParameter();
    /// <summary>Converter transparence.</summary>
    public static readonly j.ConverterAlphaTransparenceSolidColorBrush ConverterAlphaTransparenceSolidColorBrush = new j.ConverterAlphaTransparenceSolidColorBrush();
    /// <summary>Converter Description dans une bulle.</summary>
    public static readonly j.ConverterBulleDescription ConverterBulleDescription = new j.ConverterBulleDescription();
    /// <summary>Converter de marge.</summary>
    public static readonly j.ConverterMargin ConverterMargin = new j.ConverterMargin();
    /// <summary>Converter en texte tout en minuscule.</summary>
    public static readonly j.ConverterStringCase ConverterStringToLowerCase = new j.ConverterStringCase(j.ConverterStringCase.EnumStringCasse.LowerCase);
    /// <summary>Converter en texte tout en majuscule.</summary>
    public static readonly j.ConverterStringCase ConverterStringToUpperCase = new j.ConverterStringCase(j.ConverterStringCase.EnumStringCasse.UpperCase);
    /// <summary>ComparisonConverter.</summary>
    public static readonly j.ComparisonConverter ComparisonConverter = new j.ComparisonConverter();
    /// <summary>ConverterColorToString.</summary>
    public static readonly j.ConverterColorToString ConverterColorToString = new j.ConverterColorToString();
    /// <summary>ConverterBrushComparison.</summary>
    public static readonly j.ConverterBrushComparison ConverterBrushComparison = new j.ConverterBrushComparison();
    /// <summary>ConverterBoolToInverse.</summary>
    public static readonly j.ConverterBoolToInverse ConverterBoolInverse = new j.ConverterBoolToInverse();

    /// <summary>Applique le mode de visibilité au converter et le renvoie.</summary>
    private static j.ConverterBoolToVisibility AvecVisibilite(j.ConverterBoolToVisibility converter, j.EnumConverterVisibility visibilite)
    {
      // Setting the mode through a method call cannot be done inside an object initializer, so
      // this helper lets a field initializer set the mode in one expression. It is meant to run
      // only while a field is being initialised, before any binding can use the instance.
      converter.SetDefaultVisibilityValue(visibilite);
      // Returns the same instance it was given, not a copy, so the field holds the converter that
      // was just configured.
      return converter;
    }

    /// <summary>Indique au converter s'il éclaircit ou assombrit et le renvoie.</summary>
    private static j.ConverterNuancerCouleur AvecEclaircir(j.ConverterNuancerCouleur converter, bool isEclaircir)
    {
      // Called once per field while it is being initialised. ConverterEclaircirCouleur passes true
      // and ConverterAssombrirCouleur passes false; otherwise the two fields are built the same
      // way.
      converter.IsModeSombreActif = isEclaircir;
      // Returns the same instance so the configured converter can be assigned straight to the
      // readonly field.
      return converter;
    }
  }
}
