/*
 * Undoable command that detaches one source field from a consolidated destination field. Do
 * removes the source and, if a non-null first source remains, rewrites the field's formula text
 * from it, keeping the formula's language. Undo adds the source back without touching the formula.
 * Both directions then re-test indexing for every field in the destination tree. When the field's
 * inheritance is locked, they also flag that its source fields are overridden.
 */
using MyData.RUI.VueModele;
using MyException.FW.Classe;
using MyCore.FW.Helper;
using MyData.BI.Persistance.Classe;
using MyData.BI.Persistance.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.UndoRedo.Interface;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using GalroVik.RUI.Helper;
using GalroVik.FW.Classe;
using GalroVik.RUI.Model;
using MyKernel.Securite;
using MyData.RUI.VueModele.Interface;
using GalroVik.RUI.MyEnum;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.Cyritia.Securite;
using MyTranslation.FW;
using System.Collections.Generic;
using MyData.RUI.VueModele.MyEnum;
using GalroVik.FW.Interface;
using MyTableur.FW.Outil;

internal sealed class ChampSourceUndoRedo : UndoRedoBase
{
    private readonly ChampConso _Champ;
    private readonly ChampTableVM _ChampSource;
    private readonly ConstructionModeleVM _ConstructeurModeleVM;

    public ChampSourceUndoRedo(ChampDestinationVM champ, ChampTableVM champSource, ConstructionModeleVM constructeurModeleVM)
    {
        // The explicit cast means the destination's bound object must be a ChampConso; any other
        // type throws InvalidCastException when the command is built.
        _Champ = (ChampConso)champ.ObjetBinded;
        _ChampSource = champSource;
        _ConstructeurModeleVM = constructeurModeleVM;
    }

    protected override void InternalDo()
    {
        _Champ.ChampSources.Remove(_ChampSource.ObjetBinded);
        // Only the new first source drives the formula. With sources A, B and C and A removed, the
        // formula is rebuilt from B; with no source left, the formula keeps its previous text.
        if (_Champ.ChampSources.Count > 0)
        {
            if (_Champ.ChampSources[0] != null)
            {
                _Champ.TexteFormule.SetTexte(InterpreteurChampHelper.InterpreterChamp(_Champ.ChampSources[0]), _Champ.TexteFormule.Langue, _ConstructeurModeleVM.ObjetBinded);
            }
        }
        _ConstructeurModeleVM.ChampsDestinations.EnumererArbreChamp().ForEach(x =>
                                                                  {
                                                                      _ConstructeurModeleVM.TestIndexationChamp(x);
                                                                  });
        if (_Champ.Heritage.IsItemVerrouilled)
        {
            _Champ.HasSurchargeChampsSource = true;
        }
    }

    protected override void InternalUnDo()
    {
        // The source is added back with Add and the formula text is left as Do set it, so undoing
        // does not rebuild the formula from the restored source.
        _Champ.ChampSources.Add(_ChampSource.ObjetBinded);
        _ConstructeurModeleVM.ChampsDestinations.EnumererArbreChamp().ForEach(x =>
        {
            _ConstructeurModeleVM.TestIndexationChamp(x);
        });
        // The override flag is set in both directions, so undoing a locked field's change does not
        // clear it.
        if (_Champ.Heritage.IsItemVerrouilled)
        {
            _Champ.HasSurchargeChampsSource = true;
        }
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return string.Empty;
    }

}
