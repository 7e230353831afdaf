/*
 * Holds one OAuth name-value pair with a flag saying whether it counts as encoded. The
 * parameterless and two-argument constructors default to empty strings and encoded true.
 */
namespace DataAccess {
    
    
    class OAuthParameter {
        
        private string name;
        
        private string value;
        
        private bool encoded;
        
        public OAuthParameter() : 
                this("", "", true) {
        }
        
        public OAuthParameter(string name, string value) : 
                this(name, value, true) {
        }
        
        public OAuthParameter(string name, string value, bool encoded) {
            this.name = name;
            this.value = value;
            this.encoded = encoded;
        }
        
        public string Name() {
            return this.name;
        }
        
        public string Value() {
            return value;
        }
        
        public bool IsEncoded() {
            return encoded;
        }
        
        /// <summary>
        /// Only the value can change after construction; the name and the flag stay fixed.
        /// </summary>
        public void SetValue(string newValue) {
            value = newValue;
        }
    }
}
