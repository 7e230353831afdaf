/*
 * Describes one column of a CSV layout as an immutable value: its position, header label, sample
 * value, field type and default text. FormatValue turns cell values into text according to the
 * column's EnumChamp type. Format reports the matching .NET type, which is bool for Booleen and
 * string for every other type.
 */
using MyCore.FW.Helper;
using MyKernel.BI.BI.MyEnum;
using MyResource.BI;
using System;

namespace MyAdministrator.BI.Classe;

public readonly struct ColonneCsv
{
    /// <summary>
    /// Position of the column, exposed only inside the assembly through GetIndex.
    /// </summary>
    private readonly int _Ordre;
    private readonly string _Libelle;
    private readonly string _Exemple;
    private readonly EnumChamp _Type;
    private readonly string _Defaut;

    /// <summary>
    /// When defaut is omitted, Defaut is an empty string.
    /// </summary>
    internal ColonneCsv(int ordre, string libelle, string exemple, EnumChamp type, string defaut = "")
    {
        _Ordre = ordre;
        _Libelle = libelle;
        _Exemple = exemple;
        _Type = type;
        _Defaut = defaut;
    }

    internal int GetIndex() => _Ordre;

    /// <summary>Libelle de la colonne</summary>
    public string Libelle => _Libelle;

    /// <summary>Exemple de la valeur une ligne exemple pour l'utilisateur</summary>
    public string Exemple => _Exemple;

    /// <summary>Type de la colonne</summary>
    public EnumChamp Type => _Type;

    /// <summary>valeur par default de la colonne</summary>
    public string Defaut => _Defaut;

    public Type Format
    {
        get 
            {
                switch (Type)
                {
                    case EnumChamp.Texte:
                        return typeof(string);
                    case EnumChamp.Booleen:
                        return typeof(bool);
                    default:
                        return typeof(string);
                }
            }
    }

    /// <summary>
    /// Converts a raw cell value to text by column type. Texte values are cast, so a non-string
    /// value throws InvalidCastException. Booleen values are unboxed and mapped to the ValeurTrue
    /// or ValeurFalse resource strings. Any other type uses ToString, so a null valeur throws
    /// there.
    /// </summary>
    internal string FormatValue(object valeur)
    {
        string result;
        switch (Type)
        {
            case EnumChamp.Texte:
                result = (string)valeur; // ExportCsv, which writes it, wraps it for the CSV (wrapping it here too, its quotes became dots)
                break;
            case EnumChamp.Booleen:
                // The cast to bool selects the private bool overload, so the call does not recurse
                // into this object overload.
                result = FormatValue((bool)valeur);
                break;
            default:
                result = valeur.ToString();
                break;
        }
        return result;
    }

    private string FormatValue(bool valeur)
    {
        if (valeur) return Ressource.ValeurTrue;
        return Ressource.ValeurFalse;
    }

    private string FormatValue(string valeur, bool isMemo)
    {
        if (string.IsNullOrEmpty(valeur)) return string.Empty;

        bool AContientUnChampSurPlusieursLignes = false;
        
        if (valeur.Contains(C.PointVirgule, StringComparison.OrdinalIgnoreCase))
        {
            valeur = StringHelper.Remplacer(valeur, C.PointVirgule, ".", StringComparison.OrdinalIgnoreCase);
            AContientUnChampSurPlusieursLignes = true;
        }

        if (valeur.Contains(C.Saut, StringComparison.OrdinalIgnoreCase))
        {
            AContientUnChampSurPlusieursLignes = true;
        }

        if (AContientUnChampSurPlusieursLignes && !isMemo)
        {
            valeur = C.PointVirgule + valeur + C.PointVirgule;
        }

        return valeur;
    }
}
