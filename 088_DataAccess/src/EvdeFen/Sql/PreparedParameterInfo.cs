/*
 * Describes one parameter of a prepared statement as public read-only fields. A chain of
 * constructors fills them, with each shorter form supplying defaults for the next.
 */
namespace EvdeFen.Sql
{
    /// <summary>
    /// An information holder about a parameter in the prepared query/command.
    /// </summary>
    public sealed class PreparedParameterInfo
    {
        public readonly string Name;
        public readonly int Mode;
        public readonly int Type;
        public readonly int Size;
        public readonly int Precision;
        public readonly int Scale;
        public readonly bool IsNullable;
        public readonly bool IsSigned;

        /// <summary>
        /// Defaults the mode to 1.
        /// </summary>
        public PreparedParameterInfo(string name, int type)
            : this(name, type, 1)
        {
        }

        /// <summary>
        /// Defaults both IsNullable and IsSigned to false.
        /// </summary>
        public PreparedParameterInfo(string name, int mode, int type)
            : this(name, mode, type, false, false)
        {
        }

        /// <summary>
        /// Passes -1 for size, precision and scale, so code that reads them must allow that value.
        /// </summary>
        public PreparedParameterInfo(
                string name,
                int mode,
                int type,
                bool isNullable,
                bool isSigned)
            : this(name, mode, type, -1, -1, -1, isNullable, isSigned)
        {
        }

        /// <summary>
        /// The only constructor that assigns fields; all the others end here.
        /// </summary>
        public PreparedParameterInfo(
                string name,
                int mode,
                int type,
                int size,
                int precision,
                int scale,
                bool isNullable,
                bool isSigned)
        {
            this.Name = name;
            this.Mode = mode;
            this.Type = type;
            this.Size = size;
            this.Precision = precision;
            this.Scale = scale;
            this.IsNullable = isNullable;
            this.IsSigned = isSigned;
        }
    }
}
