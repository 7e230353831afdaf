using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;

using Grpc.Core;
using Grpc.Net.Client;
using Grpc.Net.Client.Configuration;

using GalroVik.FW.Classe;

using MyIdentity.BI.Interface;

namespace MyIdentity.Service.Helper;

public static class MyGrpcClientHelper
{
	//GenererChannelOptions
	public static GrpcChannelOptions GenererChannelOptions(IReadOnlyConfigurationServeur configuration, TimeSpan? timeOut = null) => GenererChannelOptionsEtCle(timeOut).options;

	/// <summary>
	/// Each call makes a new session key and a new HttpClient, so every channel carries its own
	/// session-key header value (CleSession.SESSION_KEY, read by the server).
	/// </summary>
	private static (GrpcChannelOptions options, CleSession cleSession) GenererChannelOptionsEtCle(TimeSpan? timeOut = null)
	{
		//Permet d'accepter les certificats non valides
		var httpClientHandler = new HttpClientHandler();

		httpClientHandler.ServerCertificateCustomValidationCallback = (httpRequestMessage, cert, chain, policyErrors) =>
		{
			// A certificate with no policy error is accepted at once.
			if (policyErrors == System.Net.Security.SslPolicyErrors.None)
			{
				return true;
			}

			// Seules les erreurs de chaîne peuvent être tolérées : un nom de serveur différent ou une absence de certificat sont refusés.
			if ((policyErrors & ~System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors) != System.Net.Security.SslPolicyErrors.None)
			{
				return false;
			}

			var isValide = true;

			// With chain errors only, each chain status is checked; statuses of
			// RevocationStatusUnknown are skipped so an unreachable revocation check does not
			// reject the server.
			var chainStatusList = chain!.ChainElements.SelectMany(x => x.ChainElementStatus);
			foreach (var chainStatus in chainStatusList)
			{
				if (chainStatus.Status == X509ChainStatusFlags.RevocationStatusUnknown)
				{
					continue;
				}

				// For any other status the chain is rebuilt without revocation checking before
				// that status is looked at.
				chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreEndRevocationUnknown;
				chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
				chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
				chain.Build((X509Certificate2) cert!);
				// The status tested is the one read before the rebuild, so any status other than
				// NoError still rejects the certificate.
				if (chainStatus.Status != X509ChainStatusFlags.NoError)
				{
					// Un certificat est non valable.
					isValide = false;
					break;
				}
			}

			if (isValide)
			{
				return true;
			}

			return false;
		};


		// Applies to every method: up to 5 attempts, waits starting at 1 s, growing by 1.5 and
		// capped at 5 s, retried only when the server is unavailable.
		var methode = new Grpc.Net.Client.Configuration.MethodConfig
		{
			Names =
			{
				MethodName.Default
			},
			RetryPolicy = new RetryPolicy
			{
				//MaximumAttempts doit être un entier positif supérieur à 1.
				MaxAttempts = 5,
				InitialBackoff = TimeSpan.FromSeconds(1),
				MaxBackoff = TimeSpan.FromSeconds(5),
				BackoffMultiplier = 1.5,
				RetryableStatusCodes =
				{
					StatusCode.Unavailable
				}
			}
		};

		var cleSession = CleSession.Creer();

		var httpclient = new HttpClient(httpClientHandler);
		httpclient.DefaultRequestHeaders.Add(CleSession.SESSION_KEY, cleSession.Cle);
		// Without a timeout the client waits indefinitely.
		httpclient.Timeout = timeOut ?? Timeout.InfiniteTimeSpan;


		// Replies up to 1024*1024*1024 bytes are accepted.
		return (new GrpcChannelOptions
				{
					HttpClient = httpclient,
					MaxReceiveMessageSize = 1024 * 1024 * 1024, // 1 GB
					ServiceConfig = new ServiceConfig { MethodConfigs = { methode } },
				},
				cleSession);
	}

	public static GrpcChannel GetUriGrpc(this IReadOnlyConfigurationServeur configuration, GrpcChannelOptions? channelOption = null)
	{
		var httpString = configuration.IsSSL ? "https" : "http";

		return channelOption == null
				? GrpcChannel.ForAddress($"{httpString}://{configuration.Serveur}:{configuration.Port}/")
				: GrpcChannel.ForAddress($"{httpString}://{configuration.Serveur}:{configuration.Port}/", channelOption);
	}
}
