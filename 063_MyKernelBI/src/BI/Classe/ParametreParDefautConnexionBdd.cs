/*
 * Supplies default connection parameters and default SQL syntax snippets for each connection type,
 * read from XML resources embedded in this assembly. Each public getter takes one shared lock and
 * calls a function wrapped by MemoiseurHelper.Memoiser. That function reads the resource whose
 * name is built from the connection type. Both readers map related connection types onto a single
 * resource, with the MySQL variants using MySql5. They return an empty dictionary when the
 * resource or its list is absent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MyCore.FW.Classe;
using MyDatabase.Interface.MyEnum;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyPersistance.FW.Persistance.Classe;
using System.Linq;
using System.Reflection;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.BI.Classe
{
    public static class ParametreParDefautConnexionBdd
    {
        /// <summary>
        /// Resources are looked up in the assembly that contains this class.
        /// </summary>
        private static readonly Assembly        _executingAssembly  = Assembly.GetExecutingAssembly();
        /// <summary>
        /// A single lock serves both getters, so a parameter read and a syntax read never run at
        /// the same time.
        /// </summary>
        private static readonly object          _verrou             = new object();

        private static readonly Func<EnumConnexion, Dictionary<string, string>> _parametreConnexionDeCalcul = MemoiseurHelper.Memoiser<EnumConnexion, Dictionary<string, string>>(LireParametreParDefaut);
        /// <summary>
        /// The connection type and the flag are bundled into ConnexionSyntaxeKey because the
        /// wrapped function takes a single argument.
        /// </summary>
        private static readonly Func<ConnexionSyntaxeKey, Dictionary<EnumSyntaxeSQL, string>> _syntaxeSQLDeCalculMemoise = MemoiseurHelper.Memoiser<ConnexionSyntaxeKey, Dictionary<EnumSyntaxeSQL, string>>(cle => LireSyntaxeParDefaut(cle.TypeConnexion, cle.IsDialect3));

        private static Dictionary<string, string> LireParametreParDefaut(EnumConnexion typeConnexion)
        {
            // Every type from MySql3 through MySql9 reads the MySql5 file. For example, MySql8
            // gives the resource name prefix + "MySql5" + suffix.
            if (typeConnexion >= EnumConnexion.MySql3 && typeConnexion <= EnumConnexion.MySql9)
            {
                typeConnexion = EnumConnexion.MySql5;
            }

            // The enum's name is placed between a prefix and a suffix taken from the string
            // resources.
            var nomRessource = StringResources.GetString(-2049161031) + typeConnexion + StringResources.GetString(-2049161146);

            var grpMaitre = new GroupePersistantDico();
            var retour = new Dictionary<string, string>();

            using (Stream irteractifRessource = _executingAssembly.GetManifestResourceStream(nomRessource))
            {
                // A connection type with no embedded resource produces an empty dictionary.
                if (irteractifRessource != null)
                {
                    ConvertisseurFromXML.RemplirFromXML(grpMaitre, irteractifRessource);

                    var listParametre = grpMaitre.GetGroupeListAndRemove(StringResources.GetString(-2049173797));
                    if (listParametre != null)
                    {
                        foreach (var grp in listParametre.OfType<GroupePersistantDico>())
                        {
                            string cle = null;
                            string valeur = null;
                            // An empty key string is treated the same as a missing key.
                            if (grp.GetDonneeAndRemove(StringResources.GetString(-2049173731)) is ProprieteString p)
                            {
                                if (p.Valeur != string.Empty) cle = p.Valeur;
                            }

                            if (grp.GetDonneeAndRemove(StringResources.GetString(-2049173749)) is ProprieteString c)
                            {
                                valeur = c.Valeur;
                            }

                            // Entries without a key are dropped. The value may be null when its
                            // entry is missing or is not a ProprieteString. A repeated key makes
                            // Dictionary.Add throw ArgumentException.
                            if (!string.IsNullOrEmpty(cle))
                            {
                                retour.Add(cle, valeur);
                            }
                        }
                    }
                }
            }
            return retour;
        }

        private static Dictionary<EnumSyntaxeSQL, string> LireSyntaxeParDefaut(EnumConnexion typeConnexion, bool isDialect3)
        {
            // This mapping is wider than the one for parameters: Defaut reads the Ado file, and
            // every type from MySql3 through MariaDb reads MySql5.
            var typeConnexionTransformer = typeConnexion switch
            {
                EnumConnexion.Defaut => EnumConnexion.Ado,
                >= EnumConnexion.MySql3 and <= EnumConnexion.MariaDb => EnumConnexion.MySql5,
                _ => typeConnexion
            };

            // With isDialect3, a resource suffix is appended to the type name, so MySql8 with the
            // flag reads a different file than MySql8 without it.
            var nomRessource = typeConnexionTransformer + (isDialect3 ? StringResources.GetString(-2049171282) : string.Empty);
            
            nomRessource = StringResources.GetString(-2049161031) + nomRessource + StringResources.GetString(-2049161146);

            var grpMaitre = new GroupePersistantDico();
            var retour = new Dictionary<EnumSyntaxeSQL, string>();

            using (Stream irteractifRessource = _executingAssembly.GetManifestResourceStream(nomRessource))
            {
                if (irteractifRessource != null)
                {
                    ConvertisseurFromXML.RemplirFromXML(grpMaitre, irteractifRessource);

                    var listParametre = grpMaitre.GetGroupeListAndRemove(StringResources.GetString(-2049170722));
                    if (listParametre != null)
                    {
                        foreach (var grp in listParametre.OfType<GroupePersistantDico>())
                        {
                            EnumSyntaxeSQL? cle = null;
                            string valeur = null;
                            // Contains is checked first, so a group without a key leaves cle null
                            // and that entry is skipped.
                            if (grp.Contains(StringResources.GetString(-2049173731)))
                            {
                                cle = grp.GetProprieteAndRemove<EnumSyntaxeSQL>(StringResources.GetString(-2049173731));
                            }
                            if (grp.GetDonneeAndRemove(StringResources.GetString(-2049173749)) is ProprieteString c)
                            {
                                valeur = c.Valeur;
                            }
                            // A repeated syntax key makes Dictionary.Add throw ArgumentException.
                            if (cle != null) retour.Add(cle.Value, valeur);
                        }
                    }
                }
            }
            return retour;
        }

        public static Dictionary<string, string> GetParametreParDefaut(EnumConnexion typeConnexion)
        {
            // The call to the wrapped reader runs under the shared lock, so concurrent callers go
            // through it one at a time.
            lock (_verrou)
            {
                return _parametreConnexionDeCalcul(typeConnexion);
            }
        }

        public static Dictionary<EnumSyntaxeSQL, string> GetSyntaxeParDefaut(EnumConnexion typeConnexion, bool isDialect3 = false)
        {
            lock (_verrou)
            {
                return _syntaxeSQLDeCalculMemoise(new ConnexionSyntaxeKey(typeConnexion, isDialect3));
            }
        }

        /// <summary>
        /// A record struct has value equality over both fields, so equal pairs of type and flag
        /// make equal keys.
        /// </summary>
        private readonly record struct ConnexionSyntaxeKey(EnumConnexion TypeConnexion, bool IsDialect3);
    }
}
