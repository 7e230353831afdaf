namespace MyBuilder.BI.BI.Classe;

/// <summary>
/// Names of the predefined report formats: one per colour, plus TELBEZA, STANDARD and PREFERENCE.
/// </summary>
public static class ConstanteNomFormat
{
	public const string TELBEZA = "fTelbeZaViolet";
	public const string STANDARD = "fTelbeZa";
	public const string BLEU = "fBleu";
	public const string BLEU_CIEL = "fBleuCiel";
	public const string BLEU_TURQUOISE = "fBleuTurquoise";
	public const string GRIS = "fGris";
	public const string MARRON = "fMarron";
	public const string NOIR = "fNoir";
	public const string ORANGE = "fOrange";
	public const string ROUGE = "fRouge";
	public const string VERT = "fVert";
	public const string VIOLET = "fViolet";
	public const string PREFERENCE = "fPreference";
}
