/*
 * Holds strings that are serialised to and parsed from a single delimited text, with each entry
 * optionally read as a name/value pair. The constructor picks a separator, a quote character and a
 * name/value separator from the enum. DelimitedText uses the first two to join or split the whole
 * list, while GetName and GetValueFromIndex use the third to split individual entries. Changing
 * the characters through a public Initialiser method affects only later reads and parses, not
 * entries already stored.
 */
namespace GalroVik.FW.Classe
{
    using MyCore.FW.Helper;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Liste de string héritant de la liste générique
    /// Ajoute la gestion des séparateurs, balises et séparateurs nom/valeur selon le type de persistance
    /// </summary>
    public sealed class StringList : List<string>
    {
        public enum EnumStringList
        {
            PersistanceReport = 0,
            PersistanceListeDeReport = 1,
            PersistanceElementDeListeDeReport = 2,
            PersistanceSousReport = 3,
            PersistanceListeAttribut = 4,
            PersistanceValeursTriFixer = 5,
            NonPersisted = 6
        }

        /// <summary>
        /// Defaults match PersistanceElementDeListeDeReport, so the parameterless constructor, or
        /// an enum value that no case handles, behaves like that type.
        /// </summary>
        private char _separateur = ',';

        private char _balise = '"';

        private char _separateurNomValeur = '=';

        public StringList()
        {
        }

        public StringList(EnumStringList stringListType)
        {
            // The switch has no default branch, so an unlisted value keeps the field initialisers.
            switch (stringListType)
            {
                case EnumStringList.PersistanceReport:
                    InitialiserPersistanceReport();
                    break;

                case EnumStringList.PersistanceListeDeReport:
                    InitialiserPersistanceListeDeReport();
                    break;

                case EnumStringList.PersistanceElementDeListeDeReport:
                    InitialiserPersistanceElementDeListeDeReport();
                    break;

                case EnumStringList.PersistanceSousReport:
                    InitialiserPersistanceSousReport();
                    break;

                case EnumStringList.PersistanceListeAttribut:
                    InitialiserPersistanceListeAttribut();
                    break;

                case EnumStringList.PersistanceValeursTriFixer:
                    InitialiserPersistanceValeursTriFixer();
                    break;

                case EnumStringList.NonPersisted:
                    InitialiserNonPersisted();
                    break;
            }
        }

        private void InitialiserNonPersisted()
        {
            _separateur = '$';
            _balise = '£';
            _separateurNomValeur = '¤';
        }

        public void InitialiserPersistanceReport()
        {
            _separateur = '\n';
            _balise = '~';
            _separateurNomValeur = ':';
        }

        private void InitialiserPersistanceListeDeReport()
        {
            _separateur = '\n';
            _balise = '*';
            _separateurNomValeur = ':';
        }

        public void InitialiserPersistanceElementDeListeDeReport()
        {
            _separateur = ',';
            _balise = '"';
            _separateurNomValeur = '=';
        }

        public void InitialiserPersistanceSousReport()
        {
            _separateur = '\n';
            _balise = '~';
            _separateurNomValeur = ':';
        }

        private void InitialiserPersistanceListeAttribut()
        {
            _separateur = ';';
            _balise = '"';
            _separateurNomValeur = '=';
        }

        /// <summary>
        /// No enum value reaches this; it can only be called explicitly after construction.
        /// </summary>
        public void InitialiserPersistanceListeFormat()
        {
            _separateur = '\n';
            _balise = '"';
            _separateurNomValeur = '=';
        }

        private void InitialiserPersistanceValeursTriFixer()
        {
            _separateur = '\n';
            _balise = ' ';
            _separateurNomValeur = '=';
        }

        /// <summary>
        /// Tests the value part of the entry against a literal '=' and '"' rather than the
        /// configured characters. For example, with '=' as name/value separator, "k=a=b" gives
        /// value "a=b", which contains '=' and does not start with '"', so the result is true. An
        /// empty value fails the first test before valeur[0] is read.
        /// </summary>
        public bool IsListeDeReport(int index)
        {
            string valeur = GetValueFromIndex(index);
            return valeur.Contains('=')
                && !(valeur[0] == '"');
        }

        /// <summary>
        /// True for a value part such as "a,b", but false for "a,b=c".
        /// </summary>
        public bool IsListeDeString(int index)
        {
            string valeur = GetValueFromIndex(index);
            return valeur.Contains(',')
                && !valeur.Contains('=');
        }

        /// <summary>
        /// A value is quoted only when it contains a space, the separator or the quote, and any quote inside
        /// it is doubled. For example, a b"c is written as "a b""c".
        /// </summary>
        private string GetDelimitedText(char chr_séparateur, char chr_balise)
        {
            string ech = string.Concat(chr_balise, chr_balise);
            string str = chr_balise.ToString();
            StringBuilder stb = new StringBuilder();

            for (int position = 0; position < Count; position++)
            {
                if (position != 0)
                {
                    stb.Append(chr_séparateur);
                }

                if (this[position].Contains(' ') || this[position].Contains(chr_séparateur) || this[position].Contains(chr_balise))
                {
                    stb.Append(chr_balise).Append(this[position].Remplacer(str, ech, StringComparison.OrdinalIgnoreCase)).Append(chr_balise);
                }
                else
                {
                    stb.Append(this[position]);
                }
            }

            return stb.ToString();
        }

        /// <summary>
        /// A quote toggles isInEchapement, so a separator between quotes stays inside the value; a
        /// doubled quote toggles twice and leaves the state unchanged. With ',' and '"', the input
        /// a,"b,c",d yields three entries: a, b,c and d.
        /// </summary>
        private void SetDelimitedText(string str_liste, char chr_séparateur, char chr_balise)
        {
            string str_valeur;
            int len = 0;
            int pointeurDeb = 0;
            bool isInEchapement = false;
            int pointeurFin;
            string ech = string.Concat(chr_balise, chr_balise);
            string str = chr_balise.ToString();

            // The list is cleared first, so setting the text replaces all existing entries rather
            // than appending to them.
            Clear();
            
            for (pointeurFin = 0; pointeurFin < str_liste.Length; pointeurFin++)
            {
                char chr = str_liste[pointeurFin];

                if (chr == chr_séparateur && !isInEchapement)
                {
                    str_valeur = str_liste.Substring(pointeurDeb, len);

                    // A value is unwrapped when it holds a space or a separator, or when it starts
                    // and ends with the quote. Doubled quotes inside it are then collapsed back to
                    // one.
                    if (str_valeur.Contains(' ') || str_valeur.Contains(chr_séparateur) || (str_valeur.Length > 0 && str_valeur[0] == chr_balise && str_valeur[str_valeur.Length - 1] == chr_balise))
                    {
                        str_valeur = str_valeur.Substring(1, str_valeur.Length - 2).Remplacer(ech, str, StringComparison.OrdinalIgnoreCase);
                    }

                    Add(str_valeur);

                    len = 0;
                }
                else
                {
                    if (len == 0)
                    {
                        pointeurDeb = pointeurFin;
                    }

                    len++;

                    if (chr == chr_balise)
                    {
                        isInEchapement = !isInEchapement;
                    }
                }
            }

            // The last value has no trailing separator, so it is flushed here. An empty input
            // therefore produces one empty entry, and a trailing separator produces a trailing
            // empty entry.
            str_valeur = str_liste.Substring(pointeurDeb, len);

            if (str_valeur.Contains(' ') || str_valeur.Contains(chr_séparateur) || (str_valeur.Length > 0 && str_valeur[0] == chr_balise && str_valeur[str_valeur.Length - 1] == chr_balise))
            {
                str_valeur = str_valeur.Substring(1, str_valeur.Length - 2).Remplacer(ech, str, StringComparison.OrdinalIgnoreCase);
            }

            Add(str_valeur);
        }

        public string DelimitedText
        {
            get
            {
                return GetDelimitedText(_separateur, _balise);
            }
            set
            {
                SetDelimitedText(value, _separateur, _balise);
            }
        }

        /// <summary>
        /// Always uses ',' and '"', whatever the configured characters. Entries are still split
        /// into names and values with the configured name/value separator.
        /// </summary>
        public string CommaText
        {
            get
            {
                return GetDelimitedText(',', '"');
            }
            set
            {
                SetDelimitedText(value, ',', '"');
            }
        }

        /// <summary>
        /// Compares names with == (ordinal, case-sensitive) and returns the first match or -1.
        /// Entries without a separator have the name "", so searching for "" matches them.
        /// </summary>
        private int IndexOfName(string str_name)
        {
            for (int i = 0; i < Count; i++)
            {
                if (GetName(i) == str_name)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns the text before the first separator. With ':', "key:val" gives "key", and "abc"
        /// gives "".
        /// </summary>
        public string GetName(int index)
        {
            return (this[index]).Contains(_separateurNomValeur.ToString(), StringComparison.OrdinalIgnoreCase) ? this[index].Split(_separateurNomValeur)[0] : string.Empty;
        }

        /// <summary>
        /// Returns false only when both parts are empty, for example for an entry "" or one made of
        /// the separator alone.
        /// </summary>
        public bool GetCouple(int index, out string name, out string value)
        {
            name = GetName(index);
            value = GetValueFromIndex(index);

            return !string.IsNullOrEmpty(name) || !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Treats the whole entry as the value and the name as always empty, so the result is false
        /// only for an empty entry.
        /// </summary>
        public bool GetCoupleForTriFixe(int index, out string name, out string value)
        {
            name = string.Empty;
            value = this[index];

            return !string.IsNullOrEmpty(name) || !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Returns the text after the first separator, so further separators stay in the value.
        /// With '=', "a=b=c" gives "b=c". An entry without a separator is returned unchanged.
        /// </summary>
        public string GetValueFromIndex(int index)
        {
            return this[index].Contains(_separateurNomValeur.ToString(), StringComparison.OrdinalIgnoreCase) ? this[index].Substring(this[index].IndexOf(_separateurNomValeur) + 1) : this[index];
        }
    }
}
