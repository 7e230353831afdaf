/*
 * Wraps an object array as a value compared item by item, so instances built from different arrays
 * with equal items are equal and hash alike, which lets them act as dictionary or grouping keys.
 * Create() gives an empty set, and Create(object[]) keeps the caller's array itself rather than a
 * copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyPersistance.FW.Helper;

namespace MyTableur.FW.FW.Classe
{
    public readonly struct ValeurRupture : IEquatable<ValeurRupture>
    {
        /// <summary>
        /// default(ValeurRupture) leaves this null, and the members that count or index it then
        /// throw.
        /// </summary>
        private readonly object[] valeurRuptures;

        private ValeurRupture(object[] i)
        {
            valeurRuptures = i;
        }

        public static ValeurRupture Create()
        {
            return new ValeurRupture(Array.Empty<object>());
        }

         /// <summary>
         /// The array is shared with the caller, so changing it after the instance is used as a key
         /// changes that key's equality and hash.
         /// </summary>
         public static ValeurRupture Create(object[] valeurRuptures)
        {
            return new ValeurRupture(valeurRuptures);
        }

        public IEnumerable<object> GetValeurs()
        {
            return valeurRuptures;
        }

        public List<string> GetValeursSecureString()
        {
            return valeurRuptures.Select(PersistanceHelper.GetStringForXmlByObject).ToList();
        }

        public object GetByIndex(int i)
        {
            return valeurRuptures[i];
        }

        public int GetLenght()
        {
            return valeurRuptures.Length;
        }

        public bool Equals(ValeurRupture other)
        {
            if (this.GetLenght() != other.GetLenght())
            {
                return false;
            }

            for (var i = 0; i < this.GetLenght(); i++)
            {
                // object.Equals treats two nulls as equal and otherwise calls the first item's
                // Equals.
                if (!object.Equals(this.GetByIndex(i), other.GetByIndex(i)))
                {
                    return false;
                }
            }

            return true;
        }

        public override bool Equals(object obj)
        {
            return obj is ValeurRupture other && Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Starts at 17 and folds each item in with multiplier 31, counting null as 0, so
                // [a, b] and [b, a] usually hash differently.
                var hash = 17;
                for (var i = 0; i < this.GetLenght(); i++)
                {
                    var valeur = this.GetByIndex(i);
                    hash = (hash * 31) + (valeur == null ? 0 : valeur.GetHashCode());
                }

                return hash;
            }
        }
    }
}
