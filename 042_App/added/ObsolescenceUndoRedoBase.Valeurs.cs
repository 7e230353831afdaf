using System;
using System.Collections.Generic;
using MyKernel.BI.BI.Classe;

/// <summary>
/// The element's obsolescence takes the action's values (state, substitution field and its identifier, author, date,
/// recipients, message), and the analysed item shows its new state.
/// </summary>
internal abstract partial class ObsolescenceUndoRedoBase
{
   private void SetValeurVM(bool isObsolete, Champ champSubstitution, string idChampSubstitution, string creePar, DateTime? dateObsolescence,
                            List<string> destinataires, string message)
   {
      _Obsolescence.IsObsolete = isObsolete;
      _Obsolescence.ChampSubstitution = champSubstitution;
      _Obsolescence.ChampSubstitutionId = idChampSubstitution;
      _Obsolescence.CreePar = creePar;
      _Obsolescence.DateObsolescence = dateObsolescence;
      _Obsolescence.Destinataires = destinataires;
      _Obsolescence.Message = message;
      itemProvider()?.NotifyObsoleteChanged();
   }
}
