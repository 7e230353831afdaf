/*
 * Pairs a command kind with execute and can-execute delegates. The shorter constructors default to
 * always executable and to kind Libre.
 */
using System;
using System.Windows.Input;
using GalroVik.RUI.VueModele;

namespace MyKernel.RUI.VueModele.Interface
{
    public class TypedCommandVM
    {
        private readonly EnumTypeCommand _TypeCommand;

        protected ICommand _Command { get; set; }

        protected Func<bool> CanExecute;

        protected Action Execute;

        public TypedCommandVM(EnumTypeCommand typeCommand, Action execute)
            : this(typeCommand, () => true, execute)
        {
        }

        public TypedCommandVM(Action execute)
            : this(EnumTypeCommand.Libre, execute)
        {
        }

        public TypedCommandVM(EnumTypeCommand typeCommand, Func<bool> canExecute, Action execute)
        {
            _TypeCommand = typeCommand;
            CanExecute = canExecute;
            Execute = execute;
        }

        public EnumTypeCommand TypeCommand
        {
            get { return _TypeCommand; }
        }

        /// <summary>
        /// The delegates are read once, on first access, so a subclass reassigning Execute or
        /// CanExecute afterwards has no effect unless _Command is also reset.
        /// </summary>
        public ICommand Command => _Command ?? (_Command = new DelegateCommand(Execute, CanExecute));
    }
}
