namespace DataAccess {
    /// <summary>
    /// Define FTP server related context information.
    /// </summary>
    internal sealed class FileEntry {
        //the key string
        private string key = "";

        //the real path
        private string realPath = "";

        //the virtual path
        private string virtualPath = "";

        //the transfer path; used in REST,APPE etc.
        private string transferPath = "";

        //FTP user authencation account
        private string account = "";

        //FTP user permission value
        private int permissions = 65535;

        //the associated server
        private FtpServer server;

        /// <summary>
        /// Initializes a new instance of <see cref="FileEntry"/> class. 
        /// </summary>
        public FileEntry() {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="FileEntry"/> class.
        /// </summary>
        /// <param name="key">the key</param>
        /// <param name="real">the real path</param>
        /// <param name="vir">the virtual path</param>
        /// <param name="tran">the transfer path</param>
        /// <param name="perm">the user permission</param>
        public FileEntry(string key, string real, string vir, string tran, int perm) {
            this.key = key;
            realPath = real;
            virtualPath = vir;
            this.transferPath = tran;
            permissions = perm;

            account = "";
        }

        /// <summary>
        /// Get the key.
        /// </summary>
        public string GetName() {
            return key;
        }

        /// <summary>
        /// Get the real directory.
        /// </summary>
        public string GetPath() {
            return realPath;
        }

        /// <summary>
        /// Get the virtual directory.
        /// </summary>
        public string GetOwner() {
            return virtualPath;
        }

        /// <summary>
        /// Get the transfer directory.
        /// </summary>
        public string GetParentDirectory() {
            if (!StringUtil2.TQ(this.transferPath)) {
                return this.transferPath;
            }

            return "/";
        }

        /// <summary>
        /// Get the FTP authencation account name.
        /// </summary>
        public string GetLinkTarget() {
            return account;
        }

        /// <summary>
        /// Get the user name.
        /// </summary>
        public string GetDisplayName() {
            return key;
        }

        /// <summary>
        /// Set the virtual directory.
        /// </summary>
        public void SetOwner(string dir) {
            virtualPath = dir;
        }

        /// <summary>
        /// Set the transfer directory.
        /// </summary>
        public void SetParentPath(string dir) {
            this.transferPath = dir;
        }

        /// <summary>
        /// Set the authencation account name.
        /// </summary>
        public void SetLinkTarget(string name) {
            account = name;
        }

        /// <summary>
        /// Clone itself.
        /// </summary>
        public FileEntry Copy() {
            return new FileEntry {
                key = key,
                realPath = realPath,
                virtualPath = virtualPath,
                transferPath = this.transferPath,
                permissions = permissions,
                account = account,
                server = server
            };
        }

        /// <summary>
        /// Check the read file permission.
        /// </summary>
        public bool IsReadable() {
            return (permissions & 0x0001) == 0x0001;
        }

        /// <summary>
        /// Check the write file permission.
        /// </summary>
        public bool IsWritable() {
            return (permissions & 0x0002) == 0x0002;
        }

        /// <summary>
        /// Check the download permission.
        /// </summary>
        public bool IsHidden() {
            return (permissions & 0x0100) == 0x0100;
        }

        /// <summary>
        /// Check the upload permission.
        /// </summary>
        public bool IsSystem() {
            return (permissions & 0x0200) == 0x0200;
        }

        /// <summary>
        /// Check the removing(file/dir) permission.
        /// </summary>
        public bool IsArchived() {
            return (permissions & 0x0400) == 0x0400;
        }

        /// <summary>
        /// Get the file permission string.
        /// </summary>
        public string GetFilePermissions() {
            if (!IsHidden() && !IsArchived() && !IsSystem()) {
                return "-r--r--r--";
            }

            return "-rw-r--r--";
        }

        /// <summary>
        /// Get the directory permission string.
        /// </summary>
        public string GetDirectoryPermissions() {
            if (!IsReadable() && !IsWritable()) {
                return "dr-xr-xr-x";
            }

            return "drwxr-xr-x";
        }

        /// <summary>
        /// Set the associated server.
        /// </summary>
        /// <param name="server">the server</param>
        public void SetOptions(FtpServer server) {
            this.server = server;
        }
    }
}
