using MyTableur.FW.FW.MyEnum;

namespace MyKernel.RUI.Commun;

public static class TableurRUI
{
  #region Fields

  private static EnumTableur _tableurPourExecution;

  private static readonly object _verrouTableurPourExecution = new object();

  /// <summary>
  /// The spreadsheet used to edit Excel sources is fixed and cannot be changed.
  /// </summary>
  private static readonly EnumTableur _tableurPourSourceExcel = EnumTableur.Excel;

  #endregion

  #region Properties

  /// <summary>
  ///     Indique le tableur à utiliser par l'interface graphique à l'exécution.
  ///     NoSet (the Builder's start) reads the application's spreadsheet, the one that the start's
  ///     TableurXL.Initialiser(true) registers as the default.
  /// </summary>
  public static EnumTableur TableurPourExecution
  {
    get
    {
      // The lock makes reads and writes of the shared setting atomic across threads.
      lock (_verrouTableurPourExecution)
      {
        return _tableurPourExecution == EnumTableur.NoSet ? MyTableur.FW.FW.Classe.TableurApplication.Tableur : _tableurPourExecution;
      }
    }
    set
    {
      lock (_verrouTableurPourExecution)
      {
        _tableurPourExecution = value;
      }
    }
  }

  /// <summary>
  ///     Indique le tableur à utiliser par l'interface graphique en édition de sources Excel.
  /// </summary>
  public static EnumTableur TableurPourSourceExcel => _tableurPourSourceExcel;

  #endregion
}
