global using TransferConstants = DataAccess.ConnectionBase;

// TransferConstants is ConnectionBase (a global using alias), the component base that LocalFileUpload casts FtpClient to;
// PendingAction reads EmptyBytes' empty array (hmj) through it, as LocalFileUpload reads hmj and hml.
