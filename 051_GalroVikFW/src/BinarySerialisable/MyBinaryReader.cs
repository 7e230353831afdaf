using System.Collections.Generic;
using System.IO;
using GalroVik.FW.BinarySerialisable.Interface;
using System;

namespace GalroVik.FW.BinarySerialisable
{
    public sealed class MyBinaryReader : BinaryReader
    {
        internal MyBinaryReader(Stream input) : base(input)
        {
        }

        /// <summary>
        /// Méthode de conversion ou le type est implicite.
        /// </summary>
        public object ReadObject()
        {
            // The type tag is one char, matching the tags written by MyBinaryWriter.WriteObject.
            char type = ReadChar();
            switch (type)
            {
                case 'n':
                    return null;
                case 's':
                    return ReadString();
                case 'b':
                    return ReadBoolean();
                case 'i':
                    return ReadInt32();
                case 'e':
                    // Enums come back as plain int, because the tag does not record the enum type.
                    return ReadInt32();
                case 'd':
                    return ReadDecimal();
                case 't':
                    // Ticks only: DateTime.Kind is not stored, so every value comes back with an
                    // unspecified kind.
                    return new DateTime(ReadInt64());
                case 'm':
                    return new TimeSpan(ReadInt64());
                default:
                    throw new ArgumentOutOfRangeException($"Erreur, il est impossible de lire le type {type}.");
            }
        }

        /// <summary>
        /// Lit une valeur nullable depuis une enumeré.
        /// </summary>
        public T? ReadNullable<T>() where T : struct
        {
            // Any tag other than 'n' counts as present; the writer uses 'u'. The value is read as
            // an int and cast, so T must be an enum backed by int.
            return ReadChar() == 'n' ? (T?)null : ReadEnum<T>();
        }

        public T? ReadNullableIndex<T>(Func<int, T> elementFunc) where T : struct
        {
            // The int read is the index written by WriteNullableByIndex; elementFunc turns it back
            // into the value.
            return ReadChar() == 'n' ? (T?)null : elementFunc(ReadInt32());
        }

        /// <summary>
        /// Lit une enumeré depuis un int.
        /// </summary>
        public T ReadEnum<T>() where T : struct
        {
            int value = ReadInt32();
            // Boxing and unboxing only succeed when T is an int-backed enum or int; other types
            // throw InvalidCastException.
            return (T)(object)value;
        }

        /// <summary>
        /// Lit un IBinarySerialisable depuis le flux<para>Le flux doit commencer par un char '  pour dire que l'on commence un objet</para>
        /// </summary>
        /// <param name="constructeur">Constructeur de object.</param>
        public T? ReadBinaryEnregistreableNullable<T>(Func<MyBinaryReader, T> constructeur) where T : struct, IBinarySerialisable
        {
            if (ReadChar() == 'n')
            {
                return null;
            }
            return constructeur(this);
        }

        public List<object> ReadList()
        {
            // A negative count read from a corrupt stream makes the list constructor throw.
            int count = ReadInt32();
            List<object> liste = new List<object>(count);
            for (int i = 0; i < count; i++)
            {
                liste.Add(ReadObject());
            }
            return liste;
        }

        /// <summary>
        /// Lit un tableau de string depuis le flux.
        /// </summary>
        /// <returns>Retourne le tableau depuis le flux.</returns>
        public string[] ReadStringArray()
        {
            int count = ReadInt32();
            string[] liste = new string[count];
            for (int i = 0; i < count; i++)
            {
                liste[i] = ReadString();
            }
            return liste;
        }
    }
}
