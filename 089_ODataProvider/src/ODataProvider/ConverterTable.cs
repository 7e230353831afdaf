using System.Net.Sockets;
using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>
    /// This class keeps a converter for each column and data type.
    /// </summary>
    internal sealed class ConverterTable {
        public ConverterTable(int size) {
            // The table has one slot for each column and type pair. Column i with type index t is
            // at i*19+t.
            array = new IValueConverter2[size * SIZE];
        }

        public IValueConverter2 Get(int index, int dataType) {
            return array[index * SIZE + TypeIndex(dataType)];
        }

        public void Set(int index, int dataType, IValueConverter2 detail) {
            array[index * SIZE + TypeIndex(dataType)] = detail;
        }

        /// <summary>
        /// Select the data index.
        /// </summary>
        /// <param name="type">the input data type</param>
        /// <returns>arranged index.</returns>
        private int TypeIndex(int type) {
            // Type -99 maps to 1, a slot that no other type uses.
            if (type == -99) {
                return 1;
            }
            switch (type) {
                case 1:
                    return 0;
                case 3:
                    return 4;
                case 5:
                    return 5;
                case 6:
                    return 6;
                case 7:
                    return 7;
                case 8:
                    return 8;
                case 2:
                    return 9;
                case 10:
                    return 10;
                case 11:
                    return 11;
                case 12:
                    return 12;
                case 15:
                    return 13;
                case 16:
                    return 14;
                case 17:
                    return 15;
                case 13:
                    return 16;
                case 21:
                    return 17;
                case 9:
                    return 18;
                default:
                    break;
            }
            // Unlisted types share slot 0 with type 1.
            return 0;
        }

        /// <summary>The numeric of the data type.</summary>
        private static int SIZE = 19;

        /// <summary>The detail.</summary>
        private IValueConverter2[] array;
    }
}
