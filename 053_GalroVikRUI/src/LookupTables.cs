/*
 * Holds lookup lists and a table in static fields that every instance shares.
 */
using System.Collections;

internal sealed partial class LookupTables
{
  private static Hashtable m_diccionario;

  private static ArrayList m_aText;

  private static ArrayList m_aCode;

  private static ArrayList m_aInlineFormatting;

  private static ArrayList m_aNoAttributes;

  private static ArrayList m_aLiFormat;

  private static ArrayList m_aTableFormat;

  private static ArrayList m_aTocFormat;

  private static ArrayList m_aSectionFormat;

  private static ArrayList m_aTrainingFormat;

  private static ArrayList m_aEditionFormat;

  private static ArrayList m_aRevisionFormat;

  private static ArrayList m_aIterationFormat;

  private static ArrayList m_aActionFormat;

  private static ArrayList m_aReferences;

  private static ArrayList m_aListFormat;

  /// <summary>
  /// The static constructor runs once, before the class is first used. InitArrays runs ahead of the
  /// individual InitArray calls.
  /// </summary>
  static LookupTables()
  {
    InitArrays();
    InitArrayText();
    InitArrayCode();
    InitArrayInlineFormatting();
    InitArrayNoAttributes();
    InitArrayLiFormat();
    InitArrayTableFormat();
  }

  public LookupTables()
  {
  }
}
