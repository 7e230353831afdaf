using System;

namespace MyIdentity.BI.Classe
{
    public readonly struct SessionSysteme
    {
        private readonly string _machine;
        private readonly string _session;
        private readonly Boolean _isTSE;

        internal SessionSysteme(string machine, string session, Boolean isTse)
        {
            _machine = machine;
            _session = session;
            _isTSE = isTse;
        }

        public String Machine
        {
            get { return _machine; }
        }

        public String Session
        {
            get { return _session; }
        }

        /// <summary>
        /// Choisir entre un TSE (Terminal Server Edition) = remote desktop ou un traditionnel
        /// </summary>
        public bool IsTSE
        {
            get { return _isTSE; }
        }

        /// <summary>
        /// The session runs on this workstation.
        /// </summary>
        public bool IsPosteActuel => string.Equals(_machine, Environment.MachineName, StringComparison.OrdinalIgnoreCase);
    }
}
