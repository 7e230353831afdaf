using System.Reflection;
using System.Runtime.Serialization;

namespace MyCore.FW.Helper
{
    /// <summary>
    ///     Valeurs texte des énumérations (attribut <see cref="EnumMemberAttribute"/>), telles qu'écrites dans les fichiers CSV.
    /// </summary>
    public static partial class EnumMemberHelper
    {
        /// <summary>
        ///     Valeur de l'attribut EnumMember du membre, ou son nom s'il n'en a pas.
        /// </summary>
        public static string GetEnumMemberValueCSV(this Enum valeur)
        {
            string nom = valeur.ToString();
            FieldInfo champ = valeur.GetType().GetField(nom);
            return champ?.GetCustomAttribute<EnumMemberAttribute>()?.Value ?? nom;
        }

        /// <summary>
        ///     Membre dont la valeur EnumMember (ou le nom) est le texte, casse ignorée ; la valeur par défaut sinon.
        /// </summary>
        public static T GetEnum<T>(this string texte) where T : struct, Enum
        {
            if (string.IsNullOrEmpty(texte))
                return default;
            foreach (T valeur in Enum.GetValues<T>())
                if (string.Equals(GetEnumMemberValueCSV(valeur), texte, StringComparison.OrdinalIgnoreCase))
                    return valeur;
            return Enum.TryParse(texte, true, out T resultat) ? resultat : default;
        }
    }
}
