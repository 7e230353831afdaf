// The component classes of AbsentComponents.cs that the storage cluster (added/store8/, out of the build) writes or that
// stand in out files: the protocol client bases of the FTP, SFTP, Azure Blob and Azure Files clients
// (added/store8/ProtocolClients.cs) and the archive readers of src/ArchiveAwareOperation.cs (ArchiveWriter, the zip
// reader, added/store8/ArchiveReaders.cs), MultipartReader and DataEncoder2 (added/store8/StorageSupport2.cs). These
// aliases go when
// those files build.
global using OptionsAdapter = OAuthClient.AbsentComponent;
global using DLu = OAuthClient.AbsentComponent;
global using ApiClientBase = OAuthClient.AbsentComponent;
global using DAC = OAuthClient.AbsentComponent;
global using GzipArchiveReader = OAuthClient.AbsentComponent;
global using TarArchiveReader = OAuthClient.AbsentComponent;
global using ArchiveWriter = OAuthClient.AbsentComponent;
global using MultipartReader = OAuthClient.AbsentComponent;
global using DataEncoder2 = OAuthClient.AbsentComponent;
