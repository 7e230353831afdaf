/*
 * Declares CsvFormatOptions as an internal class with no fields, properties or methods.
 */
namespace SqlFunctions {
  internal class CsvFormatOptions {
  }
}
