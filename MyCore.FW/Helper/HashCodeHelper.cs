namespace MyCore.FW.Helper
{
    public static partial class HashCodeHelper
    {
        /// <summary>
        ///     Code de hachage combiné des valeurs (les valeurs nulles comptent).
        /// </summary>
        public static int GetHashCode(params object[] valeurs)
        {
            HashCode hash = new HashCode();
            if (valeurs != null)
                foreach (object valeur in valeurs)
                    hash.Add(valeur);
            return hash.ToHashCode();
        }
    }
}
