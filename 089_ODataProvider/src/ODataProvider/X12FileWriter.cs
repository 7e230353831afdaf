/*
 * Configures EdiFileWriterBase with an empty string, "X12" and "edi.dat".
 */
namespace ODataProvider {
    using System.Data.Common;

    sealed class X12FileWriter : EdiFileWriterBase {
        public X12FileWriter() : base("", "X12", "edi.dat") {
        }
    }
}
