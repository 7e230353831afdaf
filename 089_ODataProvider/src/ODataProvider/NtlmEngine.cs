namespace ODataProvider {
    /// <summary>
    /// The NTLM message handler of NtlmAuthenticator, as far as its caller shows it (088's NtlmAuthHandler): the settings the component
    /// hands it and reads back: the mode (f), the platform API switch (u), the workstation name (K/m), the flag of the setting that H/S
    /// read and write. No file calls the NTLM messages themselves.
    /// </summary>
    internal sealed class NtlmEngine {
        private bool mode;
        private bool platformApi;
        private string workstation = "";
        private bool flag;

        // 088's NtlmAuthHandler(mode)
        public NtlmEngine(bool mode) { this.mode = mode; }

        // 088's NtlmAuthHandler.x: the mode (NtlmAuthenticator.SetSealing)
        public void f(bool value) { mode = value; }

        // 088's NtlmAuthHandler.i: the platform API switch
        public void u(bool value) { platformApi = value; }

        // 088's NtlmAuthHandler.D: the workstation name
        public string m() { return workstation; }

        // 088's NtlmAuthHandler.U: sets the workstation name
        public void K(string value) { workstation = value ?? ""; }

        // 088's NtlmAuthHandler.g: the flag of the unnamed setting
        public bool H() { return flag; }

        // 088's NtlmAuthHandler.Y: sets it
        public void S(bool value) { flag = value; }
    }

    // 088's NtlmConfig: the events of the NTLM component's owner (no caller names them)
    internal interface AuthenticationContext {
    }
}
