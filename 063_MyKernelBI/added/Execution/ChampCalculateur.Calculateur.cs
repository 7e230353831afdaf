using System.Collections.Generic;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.Execution.Classe
{
    /// <summary>
    /// Accès du Calculateur à l'état d'un champ calculé.
    /// </summary>
    public sealed partial class ChampCalculateur
    {
        internal int GetIndex() => _GetIndex();

        internal void SetIndex(int index) => _SetIndex(index);

        internal bool IsCalcule() => _GetIsIndexUsed();

        internal void SetIsCalcule(bool isCalcule) => _SetIsIndexUsed(isCalcule);

        internal bool IsACalculer() => _IsACalculer;

        internal bool IsIgnore() => _IsIgnored;

        internal EnumCalcul GetEnumCalcul() => _GetCalcul();

        internal EnumChamp GetEnumChamp() => _GetTypeChamp();

        internal string GetNom() => _GetNom();

        internal EnumAgregation GetAgregation() => _GetAgregation();

        internal ChampCalculateur GetParent() => _GetChampDependance();

        internal Champ GetChamp() => _formuleOwner as Champ;

        internal void SetChampsCalculateur(IEnumerable<ChampCalculateur> champs) => _SetChampDependance(champs);
    }
}
