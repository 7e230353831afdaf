namespace MyKernel.BI.Helper.ParamsCDATA;

/// <summary>
/// Une valeur possible d'un paramètre CDATA : sa clé et le texte passé à la connexion.
/// </summary>
public sealed record ValeurParamCDATA(EnumValeursParamsCDATA Cle, string ValeursParamCdata);
