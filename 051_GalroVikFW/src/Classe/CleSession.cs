/*
 * Wraps a session key string as an immutable value with value equality. Two instances are equal
 * when both are CleSession and hold the same key string, and the hash is built to agree with that.
 * Creer issues a fresh key from a random GUID, and Duplicate copies the key into a new instance.
 * ToString builds brace-wrapped text from looked-up strings plus the key.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

namespace GalroVik.FW.Classe
{
    public sealed class CleSession : IEquatable<CleSession>
    {
        public CleSession(string cle)
        {
            _cle = cle;
        }

        private CleSession(CleSession original)
        {
            _cle = original._cle;
        }

        private Type EqualityContract()
        {
            return typeof(CleSession);
        }

        public string Cle => _cle;

        private readonly string _cle;
        public const string SESSION_KEY = "clesession";

        public static CleSession Creer()
        {
            // Guid.ToString() with no format gives the 36-character hyphenated form, so every
            // created key has that shape.
            return new CleSession(Guid.NewGuid().ToString());
        }

        public override string ToString()
        {
            var builder = new StringBuilder(StringLookup.anc(383538282));
            builder.Append(StringLookup.anc(383538181));
            // PrintMembers always returns true, so a space is always appended before the closing
            // brace.
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }

            builder.Append('}');
            return builder.ToString();
        }

        private bool PrintMembers(StringBuilder builder)
        {
            RuntimeHelpers.EnsureSufficientExecutionStack();
            builder.Append(StringLookup.anc(383538191));
            builder.Append(Cle);
            return true;
        }

        public static bool operator !=(CleSession left, CleSession right)
        {
            return !(left == right);
        }

        public static bool operator ==(CleSession left, CleSession right)
        {
            // Two nulls are equal through ReferenceEquals, while a null left with a non-null right
            // gives false without calling Equals.
            return ReferenceEquals(left, right) || (left is not null && left.Equals(right));
        }

        public override int GetHashCode()
        {
            // The type term is the same for every instance, so the hash varies only with the key,
            // and a null key hashes to 0 under the default comparer.
            return EqualityComparer<Type>.Default.GetHashCode(EqualityContract()) * -1521134295 +
                   EqualityComparer<string>.Default.GetHashCode(_cle);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CleSession);
        }

        public bool Equals(CleSession other)
        {
            // The default string comparer is ordinal, so keys differing only in case are unequal,
            // and two null keys count as equal.
            return ReferenceEquals(this, other) ||
                   (((other is not null) && (EqualityContract() == other.EqualityContract())) &&
                    EqualityComparer<string>.Default.Equals(_cle, other._cle));
        }

        public CleSession Duplicate()
        {
            return new CleSession(this);
        }
    }
}
