/*
 * Two lazy helpers for the record view: one replaces with a fixed text every value whose column is
 * marked IsBlob as records stream past, and the other flattens a tree of explorer items into one
 * depth-first sequence.
 */
using System.Collections.Generic;

internal sealed
    partial class VisualisationRecordVM : MyKernel.RUI.VueModele.VisualisationDonneeBaseVM
{
    private IEnumerable<MyKernel.BI.Execution.Classe.Enregistrement> BlankBlobFields(IEnumerable<MyKernel.BI.Execution.Classe.Enregistrement> records)
    {
        foreach (MyKernel.BI.Execution.Classe.Enregistrement record in records)
        {
            // Record positions are read as matching Champs positions, and each record is changed
            // in place before being yielded, so callers see the replaced value in the original
            // objects.
            for (int index = 0; index < Champs.Count; index++)
            {
                MyDatabase.Interface.MetaChamp champ = Champs[index];
                if (champ.IsBlob)
                {
                    record[index] = StringDecoder.GetText(-1034679125);
                }
            }

            yield return record;
        }
    }

    private IEnumerable<MyData.RUI.VueModele.Interface.IItemExplorateur> EnumerateItems(IEnumerable<MyData.RUI.VueModele.Interface.IItemExplorateur> items)
    {
        foreach (MyData.RUI.VueModele.Interface.IItemExplorateur item in items)
        {
            yield return item;
            // A folder is yielded before its Enfants, recursively, so a folder holding A, which
            // holds B, gives the folder, then A, then B.
            if (item is IExplorerFolder folder)
            {
                foreach (MyData.RUI.VueModele.Interface.IItemExplorateur child in EnumerateItems((IEnumerable<MyData.RUI.VueModele.Interface.IItemExplorateur>)folder.Enfants))
                {
                    yield return child;
                }
            }
        }
    }
}
