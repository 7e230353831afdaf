using System;
using GlobalResources;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;
using VelmeRex.BI.Helper;
using VelmeRex.BI.Service;
using VelmeRex.CacheAPI;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Server.Helper;

namespace ServerCenter
{
	/// <summary>
	/// Classe à initialiser au démarrage
	/// </summary>
	public sealed partial class Startup
	{
		/// <summary>
		/// Constructeur
		/// </summary>
		public Startup(IConfiguration configuration)
		{
			// Kept for ConfigureServices and Configure, which run after this constructor.
			Configuration = configuration;

			// Must be set before the services below, which check whether they run on the server.
			MyKernel.BI.BI.Classe.MyApplication.IsServeur = true;
			// The log is set up first so the migration and checks that follow can write to it.
			Journal.Initialiser(Editeur.GetLibelle(EnumProduit.ServerCenter), AppDataHelper.GetCheminAppData(true), Editeur.VersionComplete, Editeur.GitRevision, Editeur.CompileDateTime);

            LoggerHelper.AddLoggerCenter();

			// The Center databases are migrated before anything reads them.
			MigrationDatabasesHelper.Migrer(EnumSourceProduitMigrationDatabases.ServerCenter);

			//Vérifier que les bases des autres produit sont bien migrée avant d'initialiser l'injecteur de dépendance du serveur d'identité
			UserProjetHelper.VerifierEtatBase();

			// Center dependencies are registered only once the databases have been checked.
			InjecteurDependanceCenter.Initialiser(Configuration);

			// The back-end address must be read from configuration before the configuration is
			// built for the remote call clients.
			Helper.ApplicationServeurDedieCenter.Initialiser(Configuration);
			// Both remote call clients share this one configuration, so they always target the
			// same host and port.
			MyKernel.BI.BI.Classe.ConfigurationServeur configurationServeur = Helper.ApplicationServeurDedieCenter.GetConfiguration();
			VelmeRex.RPC.Client.InjecteurDependanceCenterApiGrpc.Initialiser(configurationServeur);
			VelmeRex.RPC.Client.InjecteurDependanceCenterAutorisationProjetGrpc.Initialiser(configurationServeur);

            // Registered last, after the remote call clients it may depend on.
            VelmeRex.BI.Helper.InjecteurDependanceVelmeRex.Initialiser();
		}

        #region Properties

        /// <summary>
        /// Récupère l'objet IConfiguration
        /// </summary>
        /// <remarks>
        /// Ne peut être défini que dans le Startup.cs
        /// </remarks>
        private IConfiguration Configuration { get; }

		#endregion Properties

        #region Public Methods

        /// <summary>
        /// Permet d'initialiser les services.
        /// </summary>
        /// <remarks>
        /// Cette méthode est appelée par le runtime. Ajoutez des services ici avant d'appeler Configure()
        /// </remarks>
        /// <param name="services">Service du serveur web</param>
        public void ConfigureServices(IServiceCollection services)
		{
			// Newtonsoft.Json is used so the DataContract names reach the JSON output.
			services.AddControllers().AddNewtonsoftJson();

			//Don't remove the following cause override the helper from Newtonsoft.Json
			services.TryAddSingleton<Microsoft.AspNetCore.Mvc.ApiExplorer.IApiDescriptionGroupCollectionProvider, Microsoft.AspNetCore.Mvc.ApiExplorer.ApiDescriptionGroupCollectionProvider>();
			//ASP.NET Core doesn't allow us to fully override IApiDescriptionProvider Service.
			//So instead of setting solely a replacement into the service collection, we need to Add DefaultApiDescriptionProvider first
			//https://github.com/aspnet/Mvc/blob/0d5d9f91930087fd0e39650dbf6dd0d8150d88d0/src/Microsoft.AspNetCore.Mvc.ApiExplorer/ApiDescriptionProviders.cs#L94
			services.TryAddEnumerable(Microsoft.Extensions.DependencyInjection.ServiceDescriptor.Transient<Microsoft.AspNetCore.Mvc.ApiExplorer.IApiDescriptionProvider, Microsoft.AspNetCore.Mvc.ApiExplorer.DefaultApiDescriptionProvider>());

            // TryAdd keeps any client already registered; otherwise one instance of each is shared
            // by all requests.
            services.TryAddSingleton(_ => new ServiceCenterApiClient());
            services.TryAddSingleton(_ => new ServiceVelmeRexAutorisationProjetClient());

			// The API document takes its version, title and description from helpers of this
			// class.
			services.AddSwaggerGen(c =>
			{
				// Parameter names appear in camelCase to match the JSON members.
				c.DescribeAllParametersInCamelCase();
                c.SwaggerDoc("v1",
	                new Microsoft.OpenApi.Models.OpenApiInfo
	                {
		                Version = GetVersion(),
		                Title = GetLibelleSwagger(),
		                Description = GetDescriptionSwagger()
	                });
            });
            // Lets the documentation read the Newtonsoft serialisation settings so that the
            // schemas follow the JSON actually sent.
            services.AddSwaggerGenNewtonsoftSupport();

            // This named policy accepts any origin, header and method. UseCors without a name only
            // applies a default policy, so endpoints must request it by name.
            services.AddCors(options =>
            {
                options.AddPolicy(name: "AnyOriginPolicy",
                                  builder => builder.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod());
            });

            // Bearer tokens are checked by asking the identity server to introspect them.
            services.AddAuthentication()
			.AddOAuth2Introspection(options =>
			{
				// The configured identity URL is lowercased first; a missing key makes ToLower
				// throw at startup.
				options.Authority = Constantes.GetUrlIdentity(Configuration[Constantes.NAME_URL_CENTER_IDENTITE].ToLower());

				//Les informations ci-dessous doivent provenant du serveur d'identité en bdd
				options.ClientId = MyIdentity.BI.Classe.ConstantesCenter.GetAPIRessourceName();
				// The API resource name and secret must match those the identity server holds for
				// this API.
				options.ClientSecret = MyIdentity.BI.Classe.ConstantesCenter.GetAPIRessourceSecret();
				// HTTP is accepted for discovery, so the identity server may run without TLS.
				options.DiscoveryPolicy.RequireHttps = false;
            });

			// Every request made through this named client carries the echo header.
			services.AddHttpClient(Constantes.NOM_HTTP_CLIENT_ACTEUR, httpClient =>
			{
				httpClient.DefaultRequestHeaders.Add(Constantes.HEADER_ECHO_KEY, Constantes.HEADER_ECHO_VALUE);
			});
		}

		/// <summary>
		/// Configurer le pipeline de traitement des requêtes HTTP.
		/// </summary>
		/// <remarks>
		/// Cette méthode est appelée par le runtime. Utilisez cette méthode pour configurer le pipeline http.
		/// </remarks>
		public void Configure(IApplicationBuilder app, Microsoft.AspNetCore.Hosting.IWebHostEnvironment env)
		{
			// The key enables forwarded headers only; HSTS is decided below by the environment and
			// not by this value.
			bool enableHsts = Configuration.GetValue(Constantes.NAME_FORWARDED_HEADERS_ENABLED, false);
			if (enableHsts)
			{
				// Client IP, host and scheme are taken from the proxy headers, so redirects and
				// URLs use the address the client saw.
				ForwardedHeadersOptions forwardedHeadersOptions = new ForwardedHeadersOptions { ForwardedHeaders = ForwardedHeaders.XForwardedFor | ForwardedHeaders.XForwardedHost | ForwardedHeaders.XForwardedProto };

				// Emptying both lists makes these headers accepted from any sender, not only the
				// loopback address.
				forwardedHeadersOptions.KnownNetworks.Clear();
				forwardedHeadersOptions.KnownProxies.Clear();

				//Needed for running ServerCenter behind a proxy server
				app.UseForwardedHeaders(forwardedHeadersOptions);
			}

			// Detailed error pages are shown only in development; elsewhere HSTS is sent instead.
			if (env.IsDevelopment())
			{
				app.UseDeveloperExceptionPage();
			}
			else
			{
				//The default HSTS value is 30 days. You may want to change this for production scenarios, see https://aka.ms/aspnetcore-hsts.
				app.UseHsts();
			}

			// The documentation is served before routing so it answers at its own path without
			// authentication.
			app.UseSwagger();
			
			app.UseSwaggerUI(c =>
			{
				c.SwaggerEndpoint(Constantes.URL_SWAGGER_ENDPOINT, GetNameVersion());
				c.RoutePrefix = Constantes.URL_SWAGGER_ROUTE_PREFIX;
				// A depth of -1 hides the models section of the documentation page.
				c.DefaultModelExpandDepth(-1);
			});

			// Order matters: CORS must sit between routing and endpoints, and authentication must
			// come before authorisation.
			app.UseRouting();
			app.UseCors();

			// Redirects to HTTPS; behind a proxy it relies on the forwarded scheme set above.
			app.UseHttpsRedirection();

			//Permet d'utiliser des méthodes d'identité comme les endpoints
			app.UseAuthentication();
			// Authorisation is checked only after authentication has set the user from the token.
			app.UseAuthorization();

			// Only the single route pattern registered here is mapped; attribute routes on
			// controllers are not mapped by this call.
			app.UseEndpoints(endpoints =>
			{
				//Connexion permet indiquer au contrôleur MVC que les méthodes accessibles pourront être appelées par les routes de type api/{controller}/{action} au lieu de api/{controller}/{action}/{id?}
				endpoints.MapControllerRoute(name: Constantes.NAME_ENDPOINT_API_IDENTIFY, pattern: Constantes.URL_ENDPOINT_API_IDENTIFY);
			});
		}
        #endregion Public Methods
    }
}
