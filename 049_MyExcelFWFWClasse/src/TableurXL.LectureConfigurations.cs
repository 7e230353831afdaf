/*
 * Part of an Excel interop spreadsheet class. It gets a value's displayed text by formatting it in
 * a cell, finds, deletes or empties chart shapes, and unions ranges. It also reads configurations
 * kept in the workbook's custom document properties. ReadConfigurationKeys gathers the "TITRE_"
 * properties into a comma-separated list of property names. GetConfigurations then reads each
 * named property and joins the values that share a leading number.
 */
namespace MyExcel.FW.FW.Classe
{
    using MyException.FW.Classe;
    using MyTableur.FW.FW.Helper;
    using MyTableur.FW.FW.Interface;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using xl = Microsoft.Office.Interop.Excel;

    /// <summary>
    /// Classe pour la gestion du tableur
    /// </summary>
    public sealed partial class TableurXL : MyTableur.FW.FW.Classe.TableurBase
    {
        static string ReadValueText(IMyRange r, object obj, string myformat)
        {
            // The current format is saved first so it can be restored. The cell is cleared
            // afterwards rather than given back its earlier value.
            xl.Range r1 = ((ExcelRange)r).GetRange();
            object currentformat = r1.NumberFormat;
            r1.Value2 = obj;
            SetNumberFormat(r1, myformat);
            string text = r1.Text.ToString();
            r1.Value2 = null;
            r1.NumberFormat = currentformat;
            return text;
        }

        public override Tuple<IMyRange,IMyRange> GetRangeGraphique(IMyGraphe graph)
        {
            // A null graph yields null, but a graph that is not an ExcelShapeWrapper makes the
            // cast throw.
            xl.Shape shp=((ExcelShapeWrapper)graph)?.GetShape();
            if (shp==null)
                return null;
            return new (new ExcelRange(shp.TopLeftCell,null), new ExcelRange(shp.BottomRightCell,null));
        }

        public override void SupprimerGraphique(IMyGraphe graph)
        {
            xl.Shape shp=((ExcelShapeWrapper)graph)?.GetShape();
            if (shp==null)
                return;
            shp.Delete();
        }

        public override void ViderGraphique(IMyGraphe graph)
        {
            xl.Shape shp=((ExcelShapeWrapper)graph)?.GetShape();
            if (shp==null)
                return;
            var chart=(xl.SeriesCollection)(shp.Chart.SeriesCollection());
            // Series indexes are 1-based and shift after each deletion, so item 1 is deleted until
            // the count reaches zero.
            while (0<chart.Count)
                chart.Item(1).Delete();
        }
        /// <summary>
        /// Réunit plusieurs ranges en un seul range
        /// </summary>
        /// <param name="ranges"></param>
        /// <returns></returns>
        public override IMyRange MyUnion(List<IMyRange> ranges)
        {
            // Every element must be an ExcelRange, or the cast throws.
            return new ExcelRange(UnionRanges(excelApplication, ranges.Select(a=>((ExcelRange)a).GetRange()).ToList()),null);
        }
        private RetourAvecErreur<List<string>> ReadConfigurationKeys()
        {
            try
            {
                dynamic dup = this.workbook.CustomDocumentProperties;
                var lst = new Dictionary<string, string>();
                foreach (dynamic dyn in dup)
                {
                    if (dyn.Name.ToString().StartsWith("TITRE_"))
                        lst.Add(dyn.Name.ToString().Substring(6), dyn.Value);
                }
                var res = TableurHelper.AssemblerString(lst, '_');
                // An empty assembled string gives an empty list instead of a list holding one
                // empty name.
                return string.IsNullOrEmpty(res) ? new List<string>() : res.Split(',').ToList();
            }
            catch (Exception e)
            {
                return new RetourAvecErreur<List<string>>(e);
            }
        }
        public override RetourAvecErreur<List<string>> GetConfigurations()
        {
            var lstpro = new Dictionary<string, string>();
            var retour=ReadConfigurationKeys();
            if (!retour.IsOperationReussie)
                return retour;
            dynamic properties = this.workbook.CustomDocumentProperties;
            foreach (string s in retour.Retour)
            {
                try
                {
                    // A missing property or a value that is not a string is skipped silently.
                    dynamic dynpro = properties[s];
                    string? value = (string)dynpro.Value;
                    lstpro.Add(s.Substring(6), value);
                }
                catch (Exception)
                {
                }
            }
            var myListTupleSort = TableurHelper.AssemblerStringEnListe(lstpro,'_');
            var listeRetour=new List<string>();
            var action=string.Empty;
            var nbAction=0;
            foreach (var myTuple in myListTupleSort )
            {
                // Each key must start with an integer followed by '_', or this throws.
                var nb = int.Parse(myTuple.Item1.Substring(0, myTuple.Item1.IndexOf('_')));
                if (nb == nbAction)
                {
                    action = action + myTuple.Item2;
                }
                else
                {
                    // Values with the same leading number are joined. For example, ("0_a","ab"),
                    // ("0_b","cd"), ("1_a","ef") give "abcd" then "ef". If the first number is not
                    // 0, an empty string is added first.
                    listeRetour.Add(action);
                    nbAction = nb;
                    action = myTuple.Item2;
                }
            }
            // The last group is added only when it is not empty.
            if (!string.IsNullOrEmpty(action))
                listeRetour.Add(action);
            return listeRetour;
        }
    }
}
