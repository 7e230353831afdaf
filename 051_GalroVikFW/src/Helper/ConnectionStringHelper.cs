#region Using

using System.Collections.Generic;
using System.Data;
using System.Linq;
using MyCore.FW.Helper;

#endregion

namespace GalroVik.FW.Helper
{
    /// <summary>
    /// Permet de gérer les chaines de connexion
    /// </summary>
    public static class ConnectionStringHelper
    {
        /// <summary>
        /// Cette méthode vérifie qu'il n'y a pas de séparateur non échappé dans cette valeur de connectionString;
        /// Si il y en a on ajoute des guillemments autour de la valeur;
        /// car SqlClient par défaut considère le séparateur ";" car il est possible d'inscrire une connectionString complète
        /// </summary>
        /// <param name="valeur"></param>
        /// <returns></returns>
        public static string EscapeConnexionStringValueIfRequired(this string valeur)
        {
            // Null, empty and whitespace values are returned unchanged.
            if (string.IsNullOrWhiteSpace(valeur))
            {
                return valeur;
            }

            if (!RegexHelper.HasSeparateurEtIsNotEscaped(valeur, ParametresEtConstantes.SEPARATEUR_PARAMETRE, '\''))
            {
                return valeur;
            }

            // For example, a;b becomes 'a;b', so the ';' is not read as the start of a new
            // parameter.
            return $"'{valeur}'";
        }

        #region Méthode convertir en string

        /// <summary>
        /// Convertir un tuple en string
        /// </summary>
        public static string ToConnexionString(this (string cle, string valeur) parametreTuple)
        {
            // The value is quoted here if needed. The KeyValuePair overload below writes its value
            // unchanged.
            return $"{parametreTuple.cle}{ParametresEtConstantes.SEPARATEUR_CLE_VALEUR}{parametreTuple.valeur.EscapeConnexionStringValueIfRequired()}";
        }

        /// <summary>
        /// Convertir une paire clé valeur en string
        /// </summary>
        public static string ToConnexionString(this KeyValuePair<string, string> parametreTuple)
        {
            return $"{parametreTuple.Key}{ParametresEtConstantes.SEPARATEUR_CLE_VALEUR}{parametreTuple.Value}";
        }

        /// <summary>
        /// Convertir un string en tuple
        /// </summary>
        public static (string cle, string valeur) ToTupleCleValeur(this string parametreEnChaine)
        {
            (string cle, string valeur) retour = default;

            // Only the first '=' splits the string, so the value may contain '='. For example,
            // Pwd=a=b gives ("Pwd", "a=b"). Without any '=', the whole text is the key and the
            // value is null.
            int positionSeparateur = parametreEnChaine.IndexOf(ParametresEtConstantes.SEPARATEUR_CLE_VALEUR, 0);
            if (positionSeparateur != -1)
            {
                retour.cle = parametreEnChaine.Substring(0, positionSeparateur);
                retour.valeur = parametreEnChaine.Substring(positionSeparateur + 1, parametreEnChaine.Length - (positionSeparateur + 1));
            }
            else
            {
                retour.cle = parametreEnChaine;
            }

            return retour;
        }

        /// <summary>
        /// Permet de concatener la liste en connexion string
        /// </summary>
        public static string ToConnexionString(this IReadOnlyDictionary<string, string> dico)
        {
            if (dico.Count == 0)
            {
                return string.Empty;
            }

            return string.Join(ParametresEtConstantes.SEPARATEUR_PARAMETRE.ToString(), dico.Select(o => o.ToConnexionString()));
        }

        /// <summary>
        /// Permet de concatener la liste en connexion string
        /// </summary>
        public static string ToConnexionString(this List<(string cle, string valeur)> liste)
        {
            return ToString(liste, ParametresEtConstantes.SEPARATEUR_PARAMETRE);
        }

        /// <summary>
        /// Permet de concatener la liste en connexion string
        /// </summary>
        public static string ToString(this List<(string cle, string valeur)> liste, char separateur)
        {
            if (liste.Count == 0)
            {
                return string.Empty;
            }

            return string.Join(separateur.ToString(), liste.Select(p => p.ToConnexionString()));
        }
        #endregion

        #region Méthode ajouter ou remplacer un paramètre

        /// <summary>
        /// Permet d'ajouter ou de remplacer un paramètre à une liste existante de tuple
        /// </summary>
        public static void AddOrReplaceParametre(this List<(string cle, string valeur)> liste, (string cle, string valeur) tupleCleValeur)
        {
            AddOrReplaceParametre(liste, tupleCleValeur.cle, tupleCleValeur.valeur);
        }

        /// <summary>
        /// Permet d'ajouter ou de remplacer un paramètre à une liste existante de tuple
        /// </summary>
        public static void AddOrReplaceParametre(this List<(string cle, string valeur)> liste, string cle, string valeur)
        {
            // The additional-parameter and SqlDependency keys hold a comma-separated list. They
            // are merged entry by entry instead of being replaced as a whole, and the key test
            // ignores case.
            if (!cle.IsStringNullOrEmpty() && cle.IsInIgnoreCase(DbTypeExpressConstantes.ADDITIONAL_PARAM, UseSqlDependencyGlobalConstantes.PROPERTY_NAME))
            {
                AddOrReplaceSousParametre(liste, cle, valeur);
                return;
            }

            AddParametreEnleverDoublon(liste, cle, valeur);
        }

        // Le sous-paramètre est converti d'une liste à une chaine avec le séparateur de sous-paramètre
        /// <summary>
        /// Permet d'ajouter ou remplacer un sous-paramètre
        /// </summary>
        public static void AddOrReplaceSousParametre(this List<(string cle, string valeur)> liste, string cle, string sousCle, string valeur)
        {
            List<(string cle, string valeur)> sousListe = GetSousParametres(liste, cle);
            AddOrReplaceParametre(sousListe, sousCle, valeur);

            // The merged sub-list is written back as one comma-joined value that replaces the old
            // one.
            AddParametreEnleverDoublon(liste, cle, ToString(sousListe, ParametresEtConstantes.SEPARATEUR_SOUSPARAMETRE));
        }

        private static void AddParametreEnleverDoublon(this List<(string cle, string valeur)> liste, string cle, string valeur)
        {
            // An identical key and value pair is a no-op, so the entry keeps its position in the
            // list.
            if (liste.Exists(tp => tp.cle == cle && tp.valeur == valeur))
            {
                return;
            }

            // Enlever le doublon quelque soit la valeur!
            liste.RemoveAll(o => o.cle == cle);

            // A null value removes the key. Passing null is how a parameter gets deleted.
            if (valeur == default)
            {
                return;
            }

            liste.Add((cle, valeur));
        }

        /// <summary>
        /// Permet de retourner les sous-paramètres dans la liste
        /// </summary>
        public static List<(string cle, string valeur)> GetSousParametres(this List<(string cle, string valeur)> liste, string cle)
        {
            List<(string cle, string valeur)> sousListe = new();
            var parametre = GetParametre(liste, cle);
            // A missing key or an empty value gives an empty sub-list.
            if (!parametre.valeur.IsStringNullOrEmpty())
            {
                AddOrReplaceSousParametre(sousListe, parametre.valeur);
            }

            return sousListe;
        }

        /// <summary>
        /// Permet d'ajouter ou remplacer une liste de sous-paramètre
        /// </summary>
        public static void AddOrReplaceSousParametre(this List<(string cle, string valeur)> liste, string cle, string listeSousParametresEnChaine)
        {
            // Ajouter les sous-paramètres à la liste
            List<(string cle, string valeur)> sousListe = new();
            // The incoming string is parsed first. Its entries then override the existing
            // sub-parameters one key at a time, and the other existing sub-parameters are kept.
            AddOrReplaceSousParametre(sousListe, listeSousParametresEnChaine);

            // Récupérer la sous-liste des sous-paramètres
            var parametres = GetSousParametres(liste, cle);
            foreach (var param in sousListe)
            {
                AddOrReplaceParametre(parametres, param.cle, param.valeur);
            }

            AddParametreEnleverDoublon(liste, cle, ToString(parametres, ParametresEtConstantes.SEPARATEUR_SOUSPARAMETRE));
        }
        #endregion

        #region Méthode ajouter ou remplacer un paramètre si pas vide

        /// <summary>
        /// Ajouter un paramètre si la valeur n'est pas vide
        /// </summary>
        public static void AddOrReplaceParametreIfNotEmpty(this List<(string cle, string valeur)> liste, string cle, string valeur)
        {
            if (liste.Exists(tp => tp.cle == cle && tp.valeur == valeur))
            {
                return;
            }

            /// On supprime la clé du paramètre s'il y a un doublon
            liste.RemoveAll(p => p.cle == cle);

            // Unlike AddParametreEnleverDoublon, an empty string also removes the key here, not
            // only null.
            if (valeur.IsStringNullOrEmpty())
            {
                return;
            }

            liste.Add((cle, valeur));
        }

        /// <summary>
        /// Permet de remplacer tous les éléments de la liste actuelle avec les nouveaux elements
        /// </summary>
        public static void AddOrReplaceParametre(this List<(string cle, string valeur)> liste, List<(string cle, string valeur)> listeToAdd)
        {
            if (listeToAdd == null || listeToAdd.Count == 0)
            {
                return;
            }

            foreach (var nouveauParam in listeToAdd)
            {
                AddOrReplaceParametre(liste, nouveauParam);
            }
        }
        #endregion

        #region Méthode ajouter ou remplacer à partire d'une connexion string

        /// <summary>
        /// Permet d'ajouter les elements d'une connexion string à une liste existante
        /// </summary>
        public static void AddOrReplaceParametre(this List<(string cle, string valeur)> liste, string connexionString, char separateur = ParametresEtConstantes.SEPARATEUR_PARAMETRE)
        {
            if (string.IsNullOrWhiteSpace(connexionString))
            {
                return;
            }

            // Supprimer le dernier separateur s'il est en trop
            connexionString = connexionString.TrimEnd(separateur);

            List<string> parametresListe = new List<string>();
            int indexDebutParam = 0;
            int indexSeparateur = 0;

            // Première étape Parse grossièrement pour prendre les paramètres dans la chaine
            for (int i = 0; i < connexionString.Length; i++)
            {
                // A separator ends a parameter only once a later '=' is seen. Separators inside a
                // value therefore stay in that value. For example, A=1;2;B=3 gives "A=1;2" and
                // "B=3".
                if (connexionString[i] == separateur)
                {
                    indexSeparateur = i;
                }

                // On est pas à la fin...
                if (connexionString[i] == ParametresEtConstantes.SEPARATEUR_CLE_VALEUR && indexSeparateur > indexDebutParam)
                {
                    parametresListe.Add(connexionString.Substring(indexDebutParam, indexSeparateur - indexDebutParam).Trim());

                    indexDebutParam = indexSeparateur + 1;
                }

                // On est à la fin
                if (i + 1 == connexionString.Length)
                {
                    // The text after the last cut becomes the last parameter, even without an '='.
                    parametresListe.Add(connexionString.Substring(indexDebutParam, connexionString.Length - indexDebutParam).Trim());
                }
            }

            foreach (string param in parametresListe)
            {
                AddOrReplaceParametre(liste, param.Trim().ToTupleCleValeur());
            }
        }

        /// <summary>
        /// Permet d'ajouter ou remplacer une liste de sous-paramètre via une chaine
        /// </summary>
        public static void AddOrReplaceSousParametre(this List<(string cle, string valeur)> liste, string connexionString)
        {
            AddOrReplaceParametre(liste, connexionString, ParametresEtConstantes.SEPARATEUR_SOUSPARAMETRE);
        }

        /// <summary>
        /// Ajouter tous les paramètres de la liste en parametre
        /// </summary>
        public static void SetParametres(this List<(string cle, string valeur)> liste, string connexionString)
        {
            List<(string cle, string valeur)> nouvelleListe = new List<(string cle, string valeur)>();
            AddOrReplaceParametre(nouvelleListe, connexionString, ParametresEtConstantes.SEPARATEUR_PARAMETRE);
            SetParametres(liste, nouvelleListe);
        }

        /// <summary>
        /// Ajouter tous les paramètres de la liste en parametre
        /// </summary>
        public static void SetParametres(this List<(string cle, string valeur)> liste, List<(string cle, string valeur)> parametres)
        {
            // Keys missing from the new parameters are removed first. The remaining keys keep
            // their order while their values are updated.
            liste.RemoveAll(o => !parametres.Exists(p => p.cle == o.cle));
            foreach (var p in parametres)
            {
                AddOrReplaceParametre(liste, p);
            }
        }
        #endregion

        #region Méthode conversion de list en Dictionary

        /// <summary>
        /// Permet de transformer la liste de paramètres en dictionnaire en se basant sur les mots clés
        /// </summary>
        public static List<(string cle, string valeur)> ToParametresConnectionString(this Dictionary<string, string>? dico)
        {
            List<(string cle, string valeur)> liste = new List<(string cle, string valeur)>();

            if (dico == null)
            {
                return liste;
            }

            // Prendre d'abord le AdditionalParam qui sert de bloc pour tous ce qu'on ne gère pas dans le propertygrid
            if (dico.ContainsKey(DbTypeExpressConstantes.ADDITIONAL_PARAM))
            {
                AddOrReplaceParametre(liste, dico[DbTypeExpressConstantes.ADDITIONAL_PARAM]);
            }

            // Ajouter tous les autres paramètres
            liste.AddRange(dico.Where(p => p.Key != DbTypeExpressConstantes.ADDITIONAL_PARAM).Select(q => (q.Key, q.Value)));

            return liste;
        }

        /// <summary>
        /// Permet de transformer la liste en Dictionary, 
        /// à noter que tous les paramètres sont transformés en AdditionalParams.
        /// </summary>
        public static Dictionary<string, string> ToDicoParametreConnexion(this List<(string cle, string valeur)>? parametres)
        {
            Dictionary<string, string> dico = new Dictionary<string, string>();
            if (parametres == null)
            {
                return dico;
            }

            // The whole list is stored as one additional-parameters entry, and no other key is
            // filled.
            dico[DbTypeExpressConstantes.ADDITIONAL_PARAM] = parametres.ToConnexionString();
            return dico;
        }
        #endregion

        public static (string cle, string valeur) GetParametre(this List<(string cle, string valeur)> liste, string cle)
        {
            // A missing key gives the default tuple, with a null key and a null value.
            return liste.FirstOrDefault(p => p.cle == cle);
        }

        public readonly struct ParametresEtConstantes
        {
            public const char SEPARATEUR_CLE_VALEUR = '=';

            public const char SEPARATEUR_PARAMETRE = ';';

            public const char SEPARATEUR_SOUSPARAMETRE = ',';
        }
    }
}
