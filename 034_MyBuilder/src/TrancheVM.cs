/*
 * View model for a Tranche that exposes its value and colour in two forms: plain setters that
 * write the model directly and raise change notifications, and UndoRedo setters that wrap the
 * change in a ChangerPropriete and run it through the undo manager. ValeurEnCours is a separate
 * notifying copy of the value, seeded from the model and reset whenever Valeur is set.
 */
using System.Linq.Expressions;
using System.Drawing;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyTranslation.FW;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Exceptions;
using GalroVik.RUI.VueModele.Interface;
using GalroVik.RUI.VueModele;
using MyBuilder.RUI.VueModele.MyEnum;
using MyFile.Data;

internal sealed class TrancheVM : SelectedBaseVM<Tranche>
{
    /// <summary>
    /// Computed once per type; both the colour setter and the null-colour undo path raise this
    /// name.
    /// </summary>
    public static readonly string CouleurUndoRedoPropertyName = ReflexionHelper<TrancheVM>.GetNomMembreAvecAjout(p => p.CouleurUndoRedo);
    public static readonly string ValeurEnCoursPropertyName = ReflexionHelper<TrancheVM>.GetNomMembreAvecAjout(p => p.ValeurEnCours);

    private readonly UndoRedoManager _undoRedoManager;
    private int _valeurEnCours;

    public TrancheVM(Tranche objetSerializable, UndoRedoManager undoRedoManager, ISelecteur selecteur)
        : base(objetSerializable, selecteur)
    {
        _undoRedoManager = undoRedoManager;
        ValeurEnCours = this.ObjetBinded.Valeur;
    }

    public int Valeur
    {
        get => ObjetBinded.Valeur;
        set
        {
            base.ObjetBinded.Valeur = value;
            this.ValeurEnCours = value;
            OnPropertyChanged(ReflexionHelper<TrancheVM>.GetNomMembreAvecAjout(p => p.Valeur));
            OnPropertyChanged(ReflexionHelper<TrancheVM>.GetNomMembreAvecAjout(p => p.ValeurUndoRedo));
        }
    }

    public int ValeurUndoRedo
    {
        get => Valeur;
        set
        {
            // The action's setter goes through Valeur, so Do and Undo also refresh ValeurEnCours
            // and raise both notifications. Example: changing 5 to 8 records an old value of 5 and
            // a new value of 8, and Undo sets Valeur back to 5.
            var undo = new ChangerPropriete<TrancheVM, int>(this, (p, v) => p.Valeur = v, ObjetBinded.Valeur, value, string.Format(Traduction.rs_ModificationValeurTranche, value));
            _undoRedoManager.AjouterEtDo(undo);
        }
    }

    public Color Couleur
    {
        get
        {
            // A tranche with no stored colour is shown as white, while the model keeps null.
            if (ObjetBinded.Couleur.HasValue)
                return ObjetBinded.Couleur.Value;
            else
                return Color.White;
        }
        private set
        {
            ObjetBinded.Couleur = value;
            // Only the CouleurUndoRedo name is raised here, not Couleur.
            OnPropertyChanged(CouleurUndoRedoPropertyName);
        }
    }

    public Color CouleurUndoRedo
    {
        get => Couleur;
        set
        {
            // The old colour is captured as nullable, so undoing back to "no colour" stores null
            // again.
            var undo = new ChangerPropriete<TrancheVM, Color?>(this, (p, v) =>
            {
                if (v.HasValue)
                    p.Couleur = v.Value;
                else
                {
                    // Null bypasses the Couleur setter, which takes a non-nullable Color, clears
                    // the model directly and then raises the same notification.
                    p.ObjetBinded.Couleur = null;
                    p.OnPropertyChanged(CouleurUndoRedoPropertyName);
                }
            }, ObjetBinded.Couleur, value, Traduction.rs_ModificationCouleurTranche);
            _undoRedoManager.AjouterEtDo(undo);
        }
    }

    public int ValeurEnCours
    {
        get => _valeurEnCours;
        set
        {
            _valeurEnCours = value;
            OnPropertyChanged(ValeurEnCoursPropertyName);
        }
    }
}
