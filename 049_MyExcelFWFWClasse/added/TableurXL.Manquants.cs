using System.IO;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using Excel = Microsoft.Office.Interop.Excel;

namespace MyExcel.FW.FW.Classe
{
    /// <summary>
    /// The members of TableurBase that no file of the Excel driver holds: the first-position sheet, the icon alert,
    /// the workbook's size and its saving to a stream.
    /// </summary>
    public sealed partial class TableurXL
    {
        public override string CreerFeuillePremierePosition(string feuille)
        {
            Excel.Worksheet sheet = workbook.Worksheets.Add(workbook.Worksheets[1], Type.Missing, Type.Missing, Type.Missing);
            if (!string.IsNullOrEmpty(feuille))
            {
                sheet.Name = feuille;
            }
            return sheet.Name;
        }

        /// <summary>
        /// Icon set Icone1 to Icone17, in the order of Excel's icon sets. The first icon has no threshold; the
        /// others take the alert's thresholds from the highest icon down, or even percentages in automatic mode.
        /// </summary>
        protected override void SetAlerteIcone(IMyRange range, IAlerte iAlerte)
        {
            Excel.Range xlsRange = ((ExcelRange)range).GetRange();
            int nbElement = EnumAlerteAvancedHelper.GetNbElement(iAlerte.TypeAlerteAvancee);
            var formatCondition = (Excel.IconSetCondition)xlsRange.FormatConditions.AddIconSetCondition();
            formatCondition.IconSet = workbook.IconSets[(Excel.XlIconSet)int.Parse(iAlerte.TypeAlerteAvancee.ToString().Substring("Icone".Length))];
            formatCondition.ReverseOrder = iAlerte.IsInverseIcone;
            formatCondition.ShowIconOnly = !iAlerte.IsAfficherValeur;
            for (int i = 2; i <= nbElement; i++)
            {
                int index = nbElement - i + 1;
                var critere = formatCondition.IconCriteria[i];
                if (iAlerte.IsFormatAutomatique)
                {
                    critere.Type = Excel.XlConditionValueTypes.xlConditionValuePercent;
                    critere.Value = (i - 1) * 100 / nbElement;
                    critere.Operator = (int)Excel.XlFormatConditionOperator.xlGreaterEqual;
                }
                else
                {
                    critere.Type = GetConditionValueType(iAlerte, index);
                    critere.Value = iAlerte.GetValeurIcone(index);
                    critere.Operator = GetOperatorCode(iAlerte.GetOperateurIcone(index));
                }
            }
        }

        /// <summary>The number of cells of the used ranges times 181, as the other spreadsheets count.</summary>
        public override long CalculerTaille()
        {
            long nbCellules = 0L;
            foreach (Excel.Worksheet sheet in workbook.Worksheets)
            {
                nbCellules += sheet.UsedRange.Count;
            }
            return nbCellules * 181L;
        }

        /// <summary>Saves a copy of the workbook to a temporary file and copies it to the stream.</summary>
        public override void EnregistrerStream(Stream stream)
        {
            string chemin = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + Path.GetExtension(workbook.FullName));
            try
            {
                workbook.SaveCopyAs(chemin);
                using FileStream fichier = File.OpenRead(chemin);
                fichier.CopyTo(stream);
            }
            finally
            {
                File.Delete(chemin);
            }
        }
    }
}
