/*
 * Binary writer whose format mirrors MyBinaryReader. WriteObject puts a one-character type tag
 * before each value, and the nullable helpers write 'n' for no value or 'u' before a value. Lists
 * and string arrays write an Int32 count before their items. Each write must be matched by the
 * corresponding read, in the same order.
 */
using MyCore.FW.Helper;
using System.Collections.Generic;
using System.IO;
using GalroVik.FW.BinarySerialisable.Interface;
using System;

namespace GalroVik.FW.BinarySerialisable
{
    public sealed class MyBinaryWriter : BinaryWriter
    {
        internal MyBinaryWriter(Stream output) : base(output)
        {

        }

        /// <summary>
        /// Ecrit un object dans le flux binaire.
        /// </summary>
        /// <param name="objet">String, boolean, int, decimal, enumeré.</param>
        public void WriteObject(object objet)
        {
            // The tags are 'n' null, 's' string, 'b' bool, 'i' int, 'e' enum, 'd' decimal, 't'
            // DateTime ticks and 'm' TimeSpan ticks, and ReadObject switches on the same
            // characters.
            if (objet is null)
            {
                Write('n');
                return;
            }
            if (objet is string ecriture)
            {
                Write('s');
                Write(ecriture);
                return;
            }
            if (objet is bool booleen)
            {
                Write('b');
                Write(booleen);
                return;
            }
            if (objet is int element)
            {
                Write('i');
                Write(element);
                return;
            }
            // Enums are stored as their Int32 value, and for an 'e' tag ReadObject returns a boxed
            // int, not the enum type.
            if (objet is Enum)
            {
                Write('e');
                Write((int)objet);
                return;
            }
            if (objet is decimal valeur)
            {
                Write('d');
                Write(valeur);
                return;
            }
            // DateTime and TimeSpan are stored as Int64 ticks, which ReadObject passes back to
            // their constructors.
            if (objet is DateTime instant)
            {
                Write('t');
                Write(instant.Ticks);
                return;
            }
            if (objet is TimeSpan duree)
            {
                Write('m');
                Write(duree.Ticks);
                return;
            }
            throw new ArgumentOutOfRangeException($"Le type {objet.GetType()} est impossible a binariser.");
        }

        /// <summary>
        /// Méthode pour écrire un nullable.
        /// </summary>
        /// <typeparam name="T">Type nullable de l'object.</typeparam>
        /// <param name="valeur">Valeur de l'object a ecrire</param>
        public void WriteNullable<T>(T? valeur) where T : struct
        {
            if (!valeur.HasValue)
            {
                Write('n');
                return;
            }
            Write('u');
            WriteEnum(valeur.Value);
        }

        /// <summary>
        /// Stores a nullable as an index chosen by the caller. ReadNullableIndex maps the Int32
        /// back through its own function, so the two functions must agree.
        /// </summary>
        public void WriteNullableByIndex<T>(T? valeur, Func<T, int> index) where T : struct
        {
            if (!valeur.HasValue)
            {
                Write('n');
                return;
            }
            Write('u');
            Write(index(valeur.Value));
        }

        /// <summary>
        /// Ecrit un enuméré.
        /// </summary>
        /// <typeparam name="T">Type de l'enuméré.</typeparam>
        /// <param name="valeur">Valeur de l'enuméré.</param>
        public void WriteEnum<T>(T valeur) where T : struct
        {
            Write((int)(object)valeur);
        }

        /// <summary>
        /// Every string written by this class, including those from WriteObject and
        /// WriteStringArray, goes through ToSecureString with string.Empty as its argument before
        /// the base length-prefixed write.
        /// </summary>
        public override void Write(string value)
        {
            base.Write(value.ToSecureString(string.Empty));
        }

        /// <summary>
        /// Ecrit un object enregistrable binary.
        /// </summary>
        /// <typeparam name="T">Type de l'enregistrable."</typeparam>
        /// <param name="enregistrable">Object enregistrable a binariser."</param>
        public void WriteBinaryEnregistrableNullable<T>(T? enregistrable) where T : struct, IBinarySerialisable
        {
            if (!enregistrable.HasValue)
            {
                Write('n');
                return;
            }
            Write('u');
            // The struct writes its own fields after the 'u' tag. ReadBinaryEnregistreableNullable
            // reads that tag and then hands the reader to the constructor.
            enregistrable.Value.ToBinaire(this);
        }

        public void WriteList(List<object> liste)
        {
            // The count comes first so that ReadList can size its list and read exactly that many
            // tagged objects.
            Write(liste.Count);
            foreach (object item in liste)
            {
                WriteObject(item);
            }
        }

        /// <summary>
        /// Ecrit un tableau de string dans le flux.
        /// </summary>
        /// <param name="liste">Tableau a ecrire.</param>
        public void WriteStringArray(string[] liste)
        {
            Write(liste.Length);
            foreach (string ecriture in liste)
            {
                Write(ecriture);
            }
        }
    }
}
