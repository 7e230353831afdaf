using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyTranslation.FW;

/// <summary>
/// UndoRedo modifier la propriété obsolescence d'un champ.
/// </summary>
internal sealed class ObsolescenceChangeAction : ObsolescenceUndoRedoBase
{
    /// <summary>
    /// Constructeur de l'undo redo.
    /// </summary>
    /// <param name="getProjetDataDC">Delegue sur pour récuperer la vue model du projet.</param>
    /// <param name="champSubstitution">Champ de substitution.</param>
    /// <param name="champSubstitutionId">Identifiant du champ de substitution.</param>
    /// <param name="dateObsolescence">Date d'obsolescence.</param>
    /// <param name="destinataires">Destinataires.</param>
    /// <param name="message">Message sur l'obsolescence.</param>
    /// <param name="projet">Vue model du projet.</param>
    internal ObsolescenceChangeAction(System.Func<MyData.RUI.VueModele.ItemAnalyseBaseVM> getProjetDataDC, Champ champSubstitution, string champSubstitutionId, System.Nullable<System.DateTime> dateObsolescence, System.Collections.Generic.List<string> destinataires, string message, MyData.RUI.VueModele.ProjetDataDC projet)
        : base(getProjetDataDC, projet)
    {
        // This action always marks the element obsolete; the substitution, date, recipients and
        // message replace the previous ones.
        this.newIsObsolete = true;
        this.newChampSubstitution = champSubstitution;
        this.newChampSubstitutionId = champSubstitutionId;
        this.newDateObsolescence = dateObsolescence;
        this.newDestinataires = destinataires;
        this.newMessage = message;
    }

    /// <summary>
    /// Fonction permettant de savoir si ce undo redo est utile
    /// Un undo redo est inutile lorsqu'il revient sur lui meme.
    /// </summary>
    /// <returns>Retourne true si ce undo redo est utile, false sinon.</returns>
    protected override bool InternalIsUtile()
    {
        // The action is dropped when it changes nothing. Recipients and message are not compared,
        // so a change that touches only those counts as useless.
        return !(this.newIsObsolete == this.originalIsObsolete && (object)this.newChampSubstitution == (object)this.originalChampSubstitution && this.newChampSubstitutionId == this.originalCreePar && this.newDateObsolescence == this.originalDateObsolescence);
    }

    /// <summary>
    /// Renvoi la description du undo redo
    /// </summary>
    /// <returns>Description.</returns>
    public override string GetLibelle()
    {
        // The label depends on whether the element was already obsolete (a modification or a first
        // marking) and on whether it is a field or a model.
        return this.originalIsObsolete
            ? string.Format(this.elementObsolete is MyKernel.BI.BI.Classe.Champ ? MyTranslation.FW.Traduction.rs_ModifierObsolescenceDuChampX : MyTranslation.FW.Traduction.rs_ModifierObsolescenceDuModeleX, (object)this.elementObsolete.Nom)
            : string.Format(this.elementObsolete is MyKernel.BI.BI.Classe.Champ ? MyTranslation.FW.Traduction.rs_ObsolescenceDuChampX : MyTranslation.FW.Traduction.rs_ObsolescenceDuModeleX, (object)this.elementObsolete.Nom);
    }
}
