/*
 * Holds a standard name and a version string, both initialised empty, with read-only accessors.
 */
namespace ODataProvider {
    using System;

    sealed class EdiVersionInfo : AmqpObject {
        private String standard = "";
        private String version = "";

        public String Standard() {
            return standard;
        }

        public String Version() {
            return version;
        }
    }
}
