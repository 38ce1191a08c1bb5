/*
 * Holds a versioned bag of named settings as a JSON object, read back as strings or booleans with
 * caller-supplied defaults.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Bririnor {

    public class AppOptions {
        [JsonProperty("Version")]
        public int Version { get; set; } = 1;

        [JsonProperty("Variables")]
        public JObject Variables { get; set; }

        public string GetVariableAsString(string key, string defValue = null) {
            if (Variables != null && Variables[key] != null) {
                // Returns the token's text form, so non-string values are also accepted.
                return Variables[key].ToString();
            }
            return defValue;
        }
        public bool GetVariableAsBool(string key, bool defValue = false) {
            if (Variables != null && Variables[key] != null) {
                // A stored value that cannot convert to bool throws rather than returning
                // defValue.
                return Variables[key].ToObject<bool>();
            }
            return defValue;
        }
        public void SetVariable(string key, string value) {
            // Created on first write, since deserialized options may lack Variables; existing keys
            // are overwritten.
            if (Variables == null) Variables = new JObject();
            if (Variables != null) Variables[key] = value;
        }
        public void SetVariable(string key, bool value) {
            if (Variables == null) Variables = new JObject();
            if (Variables != null) Variables[key] = value;
        }
    }
}
