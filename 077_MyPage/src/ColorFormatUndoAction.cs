/*
 * Records an undoable change of a podium format's text and fill colours. The constructor takes the
 * format's current colours as the initial pair and the view model's picker values as the final
 * pair. Do writes the final pair onto the format and UnDo writes the initial pair back.
 */
#nullable disable
using MyPage.RUI.VueModele;
internal sealed class ColorFormatUndoAction : MyKernel.RUI.UndoRedo.UndoRedoBase
{
    private readonly VelmeRex.BI.Classe.FormatPodiumCenter formatPodium;
    private readonly VelmeRex.BI.Classe.Theme.CouleurNuancier couleurTexteInitiale;
    private readonly VelmeRex.BI.Classe.Theme.CouleurNuancier couleurRemplissageInitiale;
    private readonly VelmeRex.BI.Classe.Theme.CouleurNuancier couleurTexteFinale;
    private readonly VelmeRex.BI.Classe.Theme.CouleurNuancier couleurRemplissageFinale;

    /// <summary>
    /// Both snapshots are taken here, so build the action before the format receives the new
    /// colours, or the initial and final pairs would match.
    /// </summary>
    internal ColorFormatUndoAction(PodiumFormatVM paramPodiumFormatVM, VelmeRex.BI.Classe.FormatPodiumCenter paramformatPodiumCenter)
    {
      this.formatPodium = paramformatPodiumCenter;
      this.couleurTexteInitiale = paramformatPodiumCenter.CouleurTexte;
      this.couleurRemplissageInitiale = paramformatPodiumCenter.CouleurRemplissage;
      this.couleurTexteFinale = paramPodiumFormatVM.NuancierTexte.ObjetBinded;
      this.couleurRemplissageFinale = paramPodiumFormatVM.NuancierRemplissage.ObjetBinded;
    }

    protected override void InternalDo()
    {
      this.formatPodium.CouleurTexte = this.couleurTexteFinale;
      this.formatPodium.CouleurRemplissage = this.couleurRemplissageFinale;
    }

    protected override void InternalUnDo()
    {
      this.formatPodium.CouleurTexte = this.couleurTexteInitiale;
      this.formatPodium.CouleurRemplissage = this.couleurRemplissageInitiale;
    }

    /// <summary>
    /// The action is kept only if at least one colour differs; Equals is called on the initial
    /// values, which must not be null.
    /// </summary>
    protected override bool InternalIsUtile()
    {
      return !this.couleurTexteInitiale.Equals(this.couleurTexteFinale) || !this.couleurRemplissageInitiale.Equals(this.couleurRemplissageFinale);
    }

    public override string GetLibelle() => (string) null;
}
