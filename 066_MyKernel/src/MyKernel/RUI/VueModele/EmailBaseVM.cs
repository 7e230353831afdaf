/*
 * Generic view model for an IEmail whose subject and body are edited through undoable properties.
 * Setting ObjetUndoRedo or CorpsUndoRedo builds a ChangerPropriete that holds the old and new
 * values and hands it to the UndoRedoManager. The stored setter goes through the protected Objet
 * or Corps setters, which write to the bound email, notify under the public property's name and
 * mark IsModified.
 */
using System.Linq.Expressions;
using MyCore.FW.Helper;
using MyCore.FW.Interface;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

namespace MyKernel.RUI.VueModele;

public class EmailBaseVM<T> : VueModeleBase<T>, IUndoRedoEnabled where T : IEmail
{
    #region Fields

    protected readonly UndoRedoManager _UndoRedoManager;

    private bool _isModified;

    /// <summary>
    /// Computed once per closed generic type from the property expression. It is used as the
    /// PropertyChanged name, so bindings on the public property refresh whenever the value changes
    /// through Objet or Corps.
    /// </summary>
    protected static readonly string _ObjetUndoRedoName = ReflexionHelper<EmailBaseVM<T>>.GetNomMembreAvecAjout(c => c.ObjetUndoRedo);
    protected static readonly string _CorpsUndoRedoName = ReflexionHelper<EmailBaseVM<T>>.GetNomMembreAvecAjout(c => c.CorpsUndoRedo);

    private EnumTypeVariables _typeVariables;
    #endregion
    #region Constructeur

    public EmailBaseVM(T item, EnumTypeVariables typeVariables, UndoRedoManager undoRedoManager) : base(item)
    {
        TypeVariables = typeVariables;
        _UndoRedoManager = undoRedoManager;
    }
    #endregion
    #region Properties

    /// <summary>
    /// Set to true by each write through Objet or Corps; nothing in this class resets it.
    /// </summary>
    public bool IsModified
    {
        get => _isModified;
        set => _isModified = value;
    }

    protected virtual string Objet
    {
        get => ObjetBinded.Objet;
        set
        {
            T email = ObjetBinded;
            email.Objet = value;
            OnPropertyChanged(_ObjetUndoRedoName);

            IsModified = true;
        }
    }

    public string ObjetUndoRedo
    {
        get => Objet;
        set
        {
            // The old value is read before the change so the command can restore it. The static
            // lambda receives the view model as an argument instead of capturing this.
            var undoRedo = new ChangerPropriete<EmailBaseVM<T>, string>(this,
                                                                        static (vm, v) => vm.Objet = v,
                                                                        Objet,
                                                                        value,
                                                                        Traduction.rs_ModificationObjetEmail,
                                                                        true);

            // This setter never writes the value itself; the change reaches the email only through
            // the command given to the manager.
            _UndoRedoManager.AjouterEtDo(undoRedo);
        }
    }

    protected virtual string Corps
    {
        get => ObjetBinded.Corps;
        set
        {
            T email = ObjetBinded;
            email.Corps = value;
            OnPropertyChanged(_CorpsUndoRedoName);

            IsModified = true;
        }
    }

    public string CorpsUndoRedo
    {
        get => Corps;
        set
        {
            var undoRedo = new ChangerPropriete<EmailBaseVM<T>, string>(this,
                                                                        static (vm, v) => vm.Corps = v,
                                                                        Corps,
                                                                        value,
                                                                        Traduction.rs_ModificationCorpsEmail,
                                                                        true);

            _UndoRedoManager.AjouterEtDo(undoRedo);
        }
    }

    /// <summary>
    /// Only derived classes can change it after construction.
    /// </summary>
    public EnumTypeVariables TypeVariables
    {
        get => _typeVariables;
        protected set => _typeVariables = value;
    }
    #endregion
}
