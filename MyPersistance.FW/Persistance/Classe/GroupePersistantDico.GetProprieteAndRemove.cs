using System;

namespace MyPersistance.FW.Persistance.Classe
{
    public partial class GroupePersistantDico
    {
        /// <summary>
        /// Reads and removes a value with its converter and no default (ConditionMessenger.Charger, 069).
        /// </summary>
        public T GetProprieteAndRemove<T>(string cle, string cleGray, Func<string, T> convert)
        {
            return GetProprieteAndRemove<T>(cle, cleGray, default(T), convert);
        }
    }
}
