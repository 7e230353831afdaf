using SqlFunctions;

namespace EvdeFen.Sql
{
    /// <summary>
    /// Build the configuration options of the driver spec. It mean that the driver  
    /// define and configure the build builder has the global configuration.
    /// </summary>
    public class DbOptionBuilder
    {
        /// <summary>
        /// Keyed by option; SetOption keeps the first value stored for a key, so later Config calls
        /// for the same key are ignored.
        /// </summary>
        private TypedHashtable<DbOptions, object> _options = new TypedHashtable<DbOptions, object>();

        public DbOptionBuilder()
        {
        }

        /// <summary>
        /// Sets the configuration (as name-value pairs).
        /// </summary>
        /// <param name="option">An option of DbOptions.</param>
        /// <param name="val">The value of the options.</param>
        /// <returns>A DbOptionBuilder object.</returns>
        public DbOptionBuilder Config(DbOptions option, object val)
        {
            // Because SetOption skips keys already present, calling Config twice with the same
            // option keeps the first value.
            SetOption(option, val);
            return this;
        }

        /// <summary>
        /// Determines whether the setting the configuration name is set
        /// and returns the value as string.
        /// </summary>
        /// <param name="configName">Name of configuration object return . </param>
        /// <returns>The value of the configuration</returns>
        public string GetConfigAsString(DbOptions configName)
        {
            return GetConfigAsString(configName, "");
        }

        /// <summary>
        ///  Determines whether the setting the configuration name is set
        ///  and returns the value as string.The return value is nulls making <paramref name="nullValue"/>
        /// </summary>
        /// <param name="configName">Name of configuration object return . </param>
        /// <param name="nullValue">The default object to be</param>
        /// <returns>The value of the configuration</returns>
        public string GetConfigAsString(DbOptions configName, string nullValue)
        {
            // A string is returned as is; a string array is joined with commas; any other type, or
            // an unset key, yields nullValue.
            object o = GetOption(configName);
            if (o is string)
            {
                return (string)o;
            }
            else if (o is string[])
            {
                return StringUtil2.Join(",", (string[])o, true);
            }
            return nullValue;
        }

        /// <summary>
        /// Determines whether the setting the configuration name is set
        /// and returns the value as string array.
        /// </summary>
        /// <param name="configName">The name of configuration required</param>
        /// <returns>The value of the configuration. The configName value shouldn't be null</returns>
        public string[] GetConfigAsStringArray(DbOptions configName)
        {
            return GetConfigAsStringArray(configName, new string[0]);
        }

        /// <summary>
        /// Determines whether the setting the configuration name is set
        /// and returns the value as string array.
        /// </summary>
        /// <param name="configName">The name of configuration required</param>
        /// <param name="nullValue">The default if the configuration is null</param> 
        /// <returns>The value of the configuration.</returns>
        public string[] GetConfigAsStringArray(DbOptions configName, string[] nullValue)
        {
            object o = GetOption(configName);
            // Only a value stored as string[] is returned; a single string is not split and falls
            // through to nullValue.
            if (o is string[])
            {
                return (string[])o;
            }
            return nullValue;
        }

        /// <summary>
        /// Determines whether the setting the configuration name is set
        /// and returns the value as boolean.
        /// </summary>
        /// <param name="configName">Name of configuration object return . </param>
        /// <returns>The value of the configuration</returns>
        public bool GetConfigAsBoolean(DbOptions configName)
        {
            return GetConfigAsBoolean(configName, false);
        }

        /// <summary>
        /// Determines whether the setting the configuration name is set
        /// and returns the value as boolean.The value may be null making <paramref name="nullValue"/>
        /// be returned.
        /// </summary>
        /// <param name="configName">Name of configuration object return . </param>
        /// <param name="nullValue">The default object to be</param>
        /// <returns>The value of the configuration</returns>
        public bool GetConfigAsBoolean(DbOptions configName, bool nullValue)
        {
            object o = GetOption(configName);
            // The value must be stored as a boxed bool; a string such as "true" is not parsed and
            // gives nullValue.
            if (o is bool)
            {
                return (bool)o;
            }
            return nullValue;
        }

        /// <summary>
        /// Determines whether the setting the configuration name is set
        /// and returns the value as an int.
        /// </summary>
        /// <param name="configName">Name of configuration object return . </param>
        /// <returns>The value of the configuration. If there is no such configName
        /// return the default value -1</returns>
        public int GetConfigAsInteger(DbOptions configName)
        {
            return GetConfigAsInteger(configName, -1);
        }

        /// <summary>
        /// Determines whether the setting the configuration name is set
        /// and returns the value as an int.The value may be null making <paramref name="nullValue"/>
        /// be returned.
        /// </summary>
        /// <param name="configName">Name of configuration object return . </param>
        /// <param name="nullValue">The default value to be returned of not set.</param>
        /// <returns>The value of the configuration</returns>
        public int GetConfigAsInteger(DbOptions configName, int nullValue)
        {
            object o = GetOption(configName);
            // Only a boxed int matches; a long, short or numeric string gives nullValue.
            if (o is int)
            {
                return (int)o;
            }
            return nullValue;
        }

        /// <summary>
        /// Returns the value for the the configuration.
        /// </summary>
        /// <param name="configName">Name of configuration object return . </param>
        /// <returns>The value of the configuration</returns>
        public object GetConfigAsObject(DbOptions configName)
        {
            return GetOption(configName);
        }

        /// <summary>
        /// Returns the value for the the configuration.
        /// </summary>
        /// <param name="configName">Name of configuration object return . </param>
        /// <param name="nullValue">The default object to be</param>
        /// <returns>The value of the configuration</returns>
        public object GetConfigAsObject(DbOptions configName, object nullValue)
        {
            object o = GetOption(configName);
            // An option stored with a null value also returns nullValue, the same as an unset
            // option.
            if (o == null)
            {
                return nullValue;
            }
            return o;
        }

        /// <summary>
        /// Clears all the options previously defined.
        /// </summary>
        public void Clear()
        {
            _options.Clear();
        }

        /// <summary>
        /// Copies the all the definitions from the <see cref="DbOptionBuilder"/> object
        /// to this object overriding all previous definitions.
        /// </summary>
        /// <param name="obj">A DbOption builder object. Cannot be null.</param>
        public void Copy(DbOptionBuilder obj)
        {
            // Unlike Config, Copy overwrites through Put, so values from obj replace existing ones
            // for the same key.
            ItemEnumerator keys = StringUtil2.GetKeyEnumerator<DbOptions, object>(obj._options);
            while (keys.HasNext())
            {
                DbOptions o = (DbOptions)keys.Next();
                _options.Put(o, obj._options.Get(o));
            }
        }

        /// <summary>
        /// Sets a configuration.The <paramref name="configName"/> value of the option must not
        /// be present.If a previous <see cref="DbOptions"/> is set then noting is done.
        /// </summary>
        /// <param name="configName">Name of configuration object return . </param>
        /// <param name="configValue">The value of the configuration to be set.The configName value</param>
        private void SetOption(DbOptions configName, object configValue)
        {
            // First write wins: an existing key, even one holding null, is left unchanged.
            if (!_options.ContainsKey(configName))
            {
                _options.Put(configName, configValue);
            }
        }

        /// <summary>
        /// Returns the value for the the specified name.If it not set return null.
        /// </summary>
        /// <param name="configName">Name of configuration object return . </param>
        /// <returns>The value of the configuration</returns>
        private object GetOption(DbOptions configName)
        {
            if (_options.ContainsKey(configName))
                return _options.Get(configName);
            return null;
        }
    }
}
