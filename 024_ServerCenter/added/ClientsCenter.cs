// The Center's gRPC clients under the names that the controllers and Startup use: they are 038's clients.
global using ServiceCenterApiClient = VelmeRex.RPC.Client.ServiceCenterApiGrpc;
global using ServiceVelmeRexAutorisationProjetClient = VelmeRex.RPC.Client.ServiceAutorisationProjetGrpc;
global using ConstantesGlobales = GalroVik.FW.ConstantesGlobales;
