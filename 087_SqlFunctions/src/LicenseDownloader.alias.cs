// CoreOpTypeResolver.cs registers MELMETRO.COREOPS.INSTALLLICENSE as yVW: the licence installation that
// EvdeFen.Connect.jar.cs holds as LicenseDownloader (088's twin registers RegistrationActivator, the same class: a trial needs
// Name and Email, FileLocation an existing folder). The check itself stays as it is.
global using yVW = SqlFunctions.LicenseDownloader;
