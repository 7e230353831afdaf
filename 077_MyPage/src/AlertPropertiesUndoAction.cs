/*
 * Extends the base alert-properties undo action to carry text and background colours as well.
 * After the base sets an alert from its view model, both colour pickers' bound values are copied
 * onto the alert. The action is kept if the base finds a change or if any alert's colours differ.
 */
#nullable disable
internal sealed class AlertPropertiesUndoAction : MyBuilder.RUI.UndoRedo.ChangerProprieteAlertes
{
    internal AlertPropertiesUndoAction(MyBuilder.RUI.VueModele.ChampReportVM paramChampReportVM, ChampReportAlertesDC paramChampReportAlertesDC)
      : base(paramChampReportVM, (MyBuilder.RUI.VueModele.ProprieteAlertesDC) paramChampReportAlertesDC)
    {
    }

    protected override void SetProprietesAlerte(
      MyBuilder.RUI.VueModele.AlerteVM paramAlerteVM,
      MyBuilder.BI.BI.Classe.Alerte paramAlerte)
    {
      base.SetProprietesAlerte(paramAlerteVM, paramAlerte);
      
      VelmeRex.BI.Classe.AlerteCenter alerteCenter = (VelmeRex.BI.Classe.AlerteCenter) paramAlerte;
      alerteCenter.CouleurTexte = ((Dialogs.AlerteColorViewModel) paramAlerteVM).NuancierTexte.ObjetBinded;
      alerteCenter.CouleurFond = ((Dialogs.AlerteColorViewModel) paramAlerteVM).NuancierFond.ObjetBinded;
    }

    protected override bool InternalIsUtile()
    {
      if (base.InternalIsUtile())
        return true;
      // Initial and final alerts are paired by index, so both lists must hold the same alerts in
      // the same order, each of them an AlerteCenter.
      for (int index = 0; index < this._AlertesFinales.Count; ++index)
      {
        VelmeRex.BI.Classe.AlerteCenter alerteCenter1 = (VelmeRex.BI.Classe.AlerteCenter) this._AlertesInitiales[index];
        VelmeRex.BI.Classe.AlerteCenter alerteCenter2 = (VelmeRex.BI.Classe.AlerteCenter) this._AlertesFinales[index];
        if (!alerteCenter1.CouleurTexte.Equals(alerteCenter2.CouleurTexte) || !alerteCenter1.CouleurFond.Equals(alerteCenter2.CouleurFond))
          return true;
      }
      return false;
    }
}
