/*
 * Generates identifiers from a normalized prefix plus a suffix, retrying until the candidate is
 * free. The public extensions build the prefix from a default id and an optional generator prefix,
 * then test collisions against the generator and an optional extra list. GenerateUniqueIdentifiant
 * checks against a collection instead. Suffixes are either random alphanumeric strings or the
 * first free counter from 1.
 */
using MyCore.FW.Classe;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MyKernel.BI.BI.Helper
{
    public static class GenerateurIdentifiant
    {
        //Constante
        private static readonly Random _random = new Random();

        //Méthodes publiques
        public static void ModifierId<T>(this IGenerateurIdentifiant<T> generateur, T identifiable, string identifiant, bool isValiderUnicite = false)
            where T : class, IIdentifiableModifiable
        {
            // The check runs only when requested; any match found by the generator throws before
            // the identifier is changed.
            if (isValiderUnicite && generateur.GetByIdentifiant(identifiant, identifiable) != null) throw new InterneException($"Identifiant : '{identifiant}' déjà utilisé !");
            identifiable.SetIdentifiant(identifiant);
        }

        public static void GenererEtModifierId<T>(this IGenerateurIdentifiant<T> generateur, T identifiable, bool withGuid, string idParDefaut, bool isAjouterPrefixe = true, IEnumerable<T> listeAnnexe = null)
            where T : class, IIdentifiableModifiable
        {
            // Suffix length is fixed at 6 here, unlike GenererIdentifiant, which lets the caller
            // choose.
            var id = generateur.genererIdentifiant(identifiable, withGuid, idParDefaut, isAjouterPrefixe, listeAnnexe, 6);
            identifiable.SetIdentifiant(id);
        }

        public static string GenererIdentifiant<T>(this IGenerateurIdentifiant<T> generateur, bool withGuid, string idParDefaut, bool isAjouterPrefixe = true, IEnumerable<T> listeAnnexe = null, int length = 6)
            where T : class, IIdentifiable
        {
            // No entity exists yet, so the prefix lookup receives null.
            return generateur.genererIdentifiant(null, withGuid, idParDefaut, isAjouterPrefixe, listeAnnexe, length);
        }

        //Méthodes internes
        private static string genererIdentifiant<T>(this IGenerateurIdentifiant<T> generateur, T identifiable, bool withGuid, string idParDefaut, bool isAjouterPrefixe, IEnumerable<T> listeAnnexe, int length)
            where T : class, IIdentifiable
        {
            var ret = idParDefaut;
            // The prefix is added before normalization, so both parts are uppercased and cleaned
            // together.
            if (isAjouterPrefixe) ret = generateur.GetPrefixeIdentifiant(identifiable) + ret;
            // A candidate is taken if the generator finds it or the extra list contains it; a null
            // extra list is skipped by the null-conditional.
            return genererIdentifiant(withGuid, ret, x => (generateur.GetByIdentifiant(x, null) != null || listeAnnexe?.GetByIdentifiant(x) != null), length);
        }

        internal static string GenerateUniqueIdentifiant<T>(this IReadOnlyCollection<T> liste, string prefix, string nomEtape, bool withGuid, int length) where T : IIdentifiable
        {
            // Compares the normalized candidate to stored identifiers with exact, case-sensitive
            // string equality.
            return genererIdentifiant(withGuid, prefix + nomEtape, x => liste.Any(y => y.Identifiant == x), length);
        }

        private static string genererIdentifiant(bool withGuid, string prefixEtape, Func<string, bool> predicat, int length)
        {
            // Collision tests use the normalized prefix, so "mon étape" and "MON ETAPE" share
            // candidates.
            prefixEtape = normalize(prefixEtape);
            if (withGuid)
            {
                // Redraws until the predicate reports no collision; the loop has no attempt limit.
                var guid = genererGuid(length);
                while (predicat.Invoke(prefixEtape + guid)) guid = genererGuid(length);
                return prefixEtape + guid;
            }
            else
            {
                // Counting starts at 1: with "ETAPE1" and "ETAPE2" taken, "ETAPE3" is returned.
                var numero = 1;
                while (predicat.Invoke(prefixEtape + numero.ToString())) numero++;
                return prefixEtape + numero.ToString();
            }
        }

        //Méthodes privées
        private static string normalize(string chaine)
        {
            // Null becomes empty, giving suffix-only identifiers such as "1".
            if (chaine == null) chaine = string.Empty;
            // Uppercasing first means only uppercase accented letters need mapping below; letters
            // not listed, such as Ç, stay since they count as letters.
            var ret = chaine.ToUpper();

            //Enlèvement des accents
            ret = ret.Replace('À', 'A');
            ret = ret.Replace('É', 'E');
            ret = ret.Replace('È', 'E');
            ret = ret.Replace('Ê', 'E');
            ret = ret.Replace('Ë', 'E');
            ret = ret.Replace('Î', 'I');
            ret = ret.Replace('Ï', 'I');
            ret = ret.Replace('Ô', 'O');
            ret = ret.Replace('Ö', 'O');
            ret = ret.Replace('Û', 'U');
            ret = ret.Replace('Ü', 'U');

            //Enlèvement des espaces
            ret = ret.Replace(' ', '_');

            //Enlèvement de tous les caractères spéciaux
            var caracteresSpeciaux = ret.Where(_ => !char.IsLetterOrDigit(_));
            // Any remaining non-alphanumeric character becomes an underscore: "MON ETAPE-1" ends
            // as "MON_ETAPE_1".
            foreach (var caractere in caracteresSpeciaux)
                ret = ret.Replace(caractere, '_');

            //En préfixe d'identifiant, au début
            if (ret.Length > 0 && ret[0] == '_')
                ret = "X" + ret.Substring(1);


            return ret;
        }
        private static string genererGuid(int length)
        {
            var ret = new StringBuilder(length, length);

            // Each of the length characters is drawn from the 36 digits and uppercase letters,
            // matching the normalized prefix alphabet.
            for (int i = 0; i < length; i++)
                ret.Append("0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ"[_random.Next(36)]);

            return ret.ToString();
        }
    }
}
