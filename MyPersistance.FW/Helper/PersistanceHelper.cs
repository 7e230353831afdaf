using System.ComponentModel;
using System.Drawing;
using System.Globalization;

namespace MyPersistance.FW.Helper
{
    /// <summary>
    /// Passage d'une valeur à son texte persistant et retour. Le texte est indépendant de la culture
    /// et se relit à l'identique (dates "o", nombres au plus court, octets en base 64).
    /// </summary>
    public static partial class PersistanceHelper
    {
        public static string GetStringForXmlByObject(object valeur)
        {
            switch (valeur)
            {
                case null:
                    return null;
                case string s:
                    return s;
                case bool b:
                    return b ? "True" : "False";
                case DateTime d:
                    return d.ToString("o", CultureInfo.InvariantCulture);
                case DateTimeOffset d:
                    return d.ToString("o", CultureInfo.InvariantCulture);
                case TimeSpan t:
                    return t.ToString("c", CultureInfo.InvariantCulture);
                case byte[] octets:
                    return Convert.ToBase64String(octets);
                case Color c:
                    return c.IsNamedColor ? c.Name : string.Join(";", c.A, c.R, c.G, c.B);
                case Enum e:
                    return e.ToString();
                case IFormattable f:
                    return f.ToString(null, CultureInfo.InvariantCulture);
            }
            TypeConverter convertisseur = TypeDescriptor.GetConverter(valeur.GetType());
            return convertisseur.CanConvertTo(typeof(string)) ? convertisseur.ConvertToInvariantString(valeur) : valeur.ToString();
        }

        /// <summary>
        /// Relit un texte persistant dans le type demandé ; FormatException si le texte n'est pas de ce type.
        /// </summary>
        public static object GetObjectFromString(string texte, Type type)
        {
            Type sousType = Nullable.GetUnderlyingType(type);
            if (texte == null || (sousType != null && texte.Length == 0))
            {
                if (type.IsValueType && sousType == null)
                {
                    throw new FormatException(string.Format(CultureInfo.InvariantCulture, "Valeur nulle pour le type {0}.", type.Name));
                }
                return null;
            }
            type = sousType ?? type;
            try
            {
                if (type == typeof(string) || type == typeof(object))
                {
                    return texte;
                }
                if (type.IsEnum)
                {
                    return Enum.Parse(type, texte, true);
                }
                if (type == typeof(bool))
                {
                    return texte == "1" || (texte != "0" && bool.Parse(texte));
                }
                if (type == typeof(DateTime))
                {
                    return DateTime.Parse(texte, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                }
                if (type == typeof(DateTimeOffset))
                {
                    return DateTimeOffset.Parse(texte, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                }
                if (type == typeof(TimeSpan))
                {
                    return TimeSpan.Parse(texte, CultureInfo.InvariantCulture);
                }
                if (type == typeof(Guid))
                {
                    return Guid.Parse(texte);
                }
                if (type == typeof(byte[]))
                {
                    return Convert.FromBase64String(texte);
                }
                if (type == typeof(Color))
                {
                    return ConvertirCouleur(texte);
                }
                if (typeof(IConvertible).IsAssignableFrom(type))
                {
                    return Convert.ChangeType(texte, type, CultureInfo.InvariantCulture);
                }
                return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(texte);
            }
            catch (Exception exc) when (exc is ArgumentException or InvalidCastException or OverflowException or NotSupportedException)
            {
                throw new FormatException(string.Format(CultureInfo.InvariantCulture, "'{0}' n'est pas une valeur de type {1}.", texte, type.Name), exc);
            }
        }

        public static T GetObjectFromString<T>(string texte)
        {
            return (T)GetObjectFromString(texte, typeof(T));
        }

        internal static Color ConvertirCouleur(string texte)
        {
            string[] parties = texte.Split(';');
            if (parties.Length == 4)
            {
                return Color.FromArgb(Octet(parties[0]), Octet(parties[1]), Octet(parties[2]), Octet(parties[3]));
            }
            if (parties.Length == 3)
            {
                return Color.FromArgb(Octet(parties[0]), Octet(parties[1]), Octet(parties[2]));
            }
            if (int.TryParse(texte, NumberStyles.Integer, CultureInfo.InvariantCulture, out int argb))
            {
                return Color.FromArgb(argb);
            }
            Color couleur = Color.FromName(texte);
            if (!couleur.IsKnownColor)
            {
                throw new FormatException(string.Format(CultureInfo.InvariantCulture, "'{0}' n'est pas une couleur.", texte));
            }
            return couleur;
        }

        private static int Octet(string texte)
        {
            return byte.Parse(texte.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }
    }
}
