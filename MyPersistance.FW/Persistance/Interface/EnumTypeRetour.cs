using MyPersistance.FW.Helper;
using MyPersistance.FW.Persistance.Classe;

namespace MyPersistance.FW.Persistance.Interface
{
    /// <summary> Sorte d'une valeur écrite par GroupePersistantDico.AjouterValeurInconnue </summary>
    public enum EnumTypeRetour
    {
        /// <summary> Sorte absente : la valeur est relue en texte </summary>
        CHARGER_VALEUR_INCONNU = 0,
        NULL,
        STRING,
        BOOL,
        CHAR,
        BYTE,
        SHORT,
        INT,
        LONG,
        FLOAT,
        DOUBLE,
        DECIMAL,
        DATETIME,
        TIMESPAN,
        GUID,
    }

    public static partial class EnumTypeRetourHelper
    {
        private static readonly Dictionary<Type, EnumTypeRetour> TypesRetour = new Dictionary<Type, EnumTypeRetour>
        {
            [typeof(string)] = EnumTypeRetour.STRING,
            [typeof(bool)] = EnumTypeRetour.BOOL,
            [typeof(char)] = EnumTypeRetour.CHAR,
            [typeof(byte)] = EnumTypeRetour.BYTE,
            [typeof(short)] = EnumTypeRetour.SHORT,
            [typeof(int)] = EnumTypeRetour.INT,
            [typeof(long)] = EnumTypeRetour.LONG,
            [typeof(float)] = EnumTypeRetour.FLOAT,
            [typeof(double)] = EnumTypeRetour.DOUBLE,
            [typeof(decimal)] = EnumTypeRetour.DECIMAL,
            [typeof(DateTime)] = EnumTypeRetour.DATETIME,
            [typeof(TimeSpan)] = EnumTypeRetour.TIMESPAN,
            [typeof(Guid)] = EnumTypeRetour.GUID,
        };

        /// <summary> Sorte de la valeur ; un type non prévu est écrit et relu en texte </summary>
        public static EnumTypeRetour GetTypeRetour(object valeur)
        {
            if (valeur == null)
            {
                return EnumTypeRetour.NULL;
            }
            return TypesRetour.TryGetValue(valeur.GetType(), out EnumTypeRetour type) ? type : EnumTypeRetour.STRING;
        }

        /// <summary> Relit la valeur restée dans le groupe (la première propriété) selon sa sorte, et la retire </summary>
        public static void ChargerValeurInconnueSelonTypeRetour(this EnumTypeRetour type, GroupePersistantDico groupe, out object valeur)
        {
            var propriete = groupe.OfType<ProprietePersistanteBase>().FirstOrDefault();
            string texte = propriete?.GetValeurString();
            if (propriete != null)
            {
                groupe.GetDonneeAndRemove(propriete.Cle);
            }
            valeur = type.ConvertirTexte(texte);
        }

        /// <summary> La valeur écrite en texte, relue selon sa sorte </summary>
        public static object ConvertirTexte(this EnumTypeRetour type, string texte)
        {
            Type cible = TypesRetour.FirstOrDefault(p => p.Value == type).Key;
            return type == EnumTypeRetour.NULL ? null : cible == null ? texte : PersistanceHelper.GetObjectFromString(texte, cible);
        }
    }
}
