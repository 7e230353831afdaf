using System.Collections.Generic;

using MyData.RUI.VueModele;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

/// <summary>
/// Undo/redo relatif au changement d'internationalisation du projet
/// </summary>
internal sealed class InternationalisationChangeAction : MyKernel.RUI.UndoRedo.UndoRedoBase
{
    /// <summary>
    /// Vue Model du projet
    /// </summary>
    private readonly MyData.RUI.VueModele.ProjetDataDC _ProjetDC;

    /// <summary>
    /// Nouvelles valeurs de l'internationalisation du projet
    /// </summary>
    private readonly MyKernel.BI.BI.Classe.InternationalisationProjet _NouvelleInternationalisation;

    /// <summary>
    /// Anciennes valeurs de l'internationalisation du projet
    /// </summary>
    private readonly MyKernel.BI.BI.Classe.InternationalisationProjet _AncienneInternationalisation;

    /// <summary>
    /// Constructeur
    /// </summary>
    /// <param name="projetDC">Vue Model du projet</param>
    /// <param name="langues">Liste des langues souhaitées pour l'internationalisation</param>
    public InternationalisationChangeAction(MyData.RUI.VueModele.ProjetDataDC projetDC, System.Collections.Generic.IEnumerable<MyData.RUI.VueModele.TraductionLangueVM> langues)
    {
        // The new translations are built here, at construction, so later edits to the language
        // view models do not affect this action.
        this._ProjetDC = projetDC;
        this._NouvelleInternationalisation = new MyKernel.BI.BI.Classe.InternationalisationProjet();
        foreach (var lng in langues)
        {
            // ToDictionary throws if two translations share a key within one language.
            this._NouvelleInternationalisation.AjouterLangue(lng.Identifiant, lng.NomLangue, System.Linq.Enumerable.ToDictionary(lng.Traductions, traduction => traduction.Cle, traduction => traduction.Valeur));
        }

        // A clone of the current translations is kept so that undo can restore them whatever Do
        // changes later.
        this._AncienneInternationalisation = MyKernel.BI.BI.Helper.Cloneur.Cloner(((MyKernel.BI.BI.Classe.Projet)projetDC.ObjetBinded).InternationalisationProjet);
    }

    /// <summary>
    /// Modifie l'internationalisation du projet.
    /// </summary>
    protected override void InternalDo()
    {
        ((MyKernel.BI.BI.Classe.Projet)this._ProjetDC.ObjetBinded).InternationalisationProjet = this._NouvelleInternationalisation;
        // After the project's translations are swapped, the project view model is notified so it
        // can update.
        this._ProjetDC.ChargerLanguesProjet();
    }

    /// <summary>
    /// Annule la modification de l'internationalisation du projet.
    /// </summary>
    protected override void InternalUnDo()
    {
        ((MyKernel.BI.BI.Classe.Projet)this._ProjetDC.ObjetBinded).InternationalisationProjet = this._AncienneInternationalisation;
        // The same notification runs on undo, so the screen shows the restored translations.
        this._ProjetDC.ChargerLanguesProjet();
    }

    /// <summary>
    /// Indique si l'undo redo est utile.
    /// </summary>
    /// <returns>True si l'undo redo est utile, false sinon.</returns>
    protected override bool InternalIsUtile()
    {
        return true;
    }

    /// <summary>
    /// Description liée à cette opération.
    /// </summary>
    /// <returns>Langue modifiée</returns>
    public override string GetLibelle()
    {
        return MyTranslation.FW.Traduction.rs_ModificationDico;
    }
}
