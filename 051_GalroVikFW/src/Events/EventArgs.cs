using System;

namespace GalroVik.FW.Events
{
    /// <summary>
    /// Event data carrying one value of type T.
    /// </summary>
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T propriete)
        {
            Propriete = propriete;
        }

        public T Propriete { get; }
    }

    /// <summary>
    /// Event data of a value change: the value before and after.
    /// </summary>
    public class EventArgsValue<T> : EventArgs
    {
        public EventArgsValue(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }

        public T NewValue { get; }
    }

    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    public static class FabriqueEventArgs
    {
        public static EventArgs<T> Fabriquer<T>(T propriete) => new EventArgs<T>(propriete);

        public static EventArgsValue<T> Fabriquer<T>(T original, T valeur) => new EventArgsValue<T>(original, valeur);
    }
}
