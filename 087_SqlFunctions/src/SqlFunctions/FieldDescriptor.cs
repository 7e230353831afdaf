/*
 * Describes one column in a record mapping: its name, its zero-based position in a row, and a
 * default and maximum size.
 */
namespace SqlFunctions
{
    using System;
    using System.Xml.Serialization;
    
    using EvdeFen.Sql;
    
    internal sealed class FieldDescriptor {
        public readonly string Name;
        public readonly int Index;
        public readonly int DefaultSize;
        public readonly int MaxSize;
        /// <summary>
        /// Without explicit sizes, a column gets a default size of 16 and a maximum of 2000.
        /// </summary>
        public FieldDescriptor(string a, int b) {
            this.Name = a;
            Index = b;
            DefaultSize = 16;
            MaxSize = 2000;
        }
        public FieldDescriptor(string a, int b, int c, int d) {
            this.Name = a;
            Index = b;
            DefaultSize = c;
            MaxSize = d;
        }
    }
}
