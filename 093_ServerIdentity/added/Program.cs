using Duende.IdentityServer.Services;
using Duende.IdentityServer.Stores;
using Duende.IdentityServer.Validation;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using MyIdentity.Server.ServicePersistanceLicence;
using ServerIdentity.Configurations;
using ServerIdentity.CustomUsers;
using ServerIdentity.Helper;
using ServerIdentity.Middlewares;
using ServerIdentity.Repository;
using ServerIdentity.Services;

namespace ServerIdentity
{
    /// <summary>
    /// The sign-in server's start: the licence store and the grant store in the data folder of the settings
    /// (DataFolder), the identity framework's stores, validators and services, the cookie sign-in and MVC.
    /// </summary>
    public sealed class Program
    {
        public static void Main(string[] args) => Build(args).Run();

        public static WebApplication Build(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            IConfiguration configuration = builder.Configuration;
            string dossier = configuration["DataFolder"] ?? MyIdentity.BI.MyEditeur.Editeur.GetCheminDossierBasesServeur();
            Directory.CreateDirectory(dossier);

            SQLiteLicenceHelper.VerifierEtatBase(Path.Combine(dossier, "Licences.db"));
            FabriquePersistanceLicence.Initialiser(() => new PersistanceLicence());

            IServiceCollection services = builder.Services;
            services.AddControllersWithViews();
            services.AddHttpContextAccessor();
            // [EnableCors] endpoints answer the client's site (UrlClient).
            services.AddCors(options => options.AddDefaultPolicy(policy => policy
                .WithOrigins(configuration["UrlClient"] is { Length: > 0 } url ? [url.TrimEnd('/')] : [])
                .AllowAnyHeader().AllowAnyMethod()));
            services.AddHttpClient<IWireService, WireService>();
            services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme)
                .AddCookie(options => options.LoginPath = "/Account/Login");
            services.AddSingleton<OpenIdConnectPostConfigureOptions>();

            services.AddSingleton(new ConfigurationIdentityServer(() => configuration["UrlClient"] ?? string.Empty));
            services.AddSingleton<IPersistedGrantRepositoryOption>(new PersistedGrantRepositoryOption
            {
                ConnectionString = string.Concat("Filename=", Path.Combine(dossier, ConstanteIdentityServer.GetDBPathName()), ";Password=", ConstanteIdentityServer.GetDBSecret())
            });
            services.AddSingleton<PersistedGrantRepository>();
            services.AddSingleton<IPersistedGrantStore, GrantStore>();
            services.AddSingleton<IClientStore, ConfigurationClientStore>();
            services.AddSingleton<ISigningKeyStore, MySigningStore>();
            services.AddSingleton<IRedirectUriValidator, MyUriValidator>();
            services.AddSingleton<IMiscellaneousDataService, MiscellaneousDataService>();
            services.AddSingleton<IUserRepository, UserRepository>();
            services.AddTransient<IResourceOwnerPasswordValidator, ResourceOwnerPasswordValidator>();
            services.AddTransient<IIdentityServerInteractionService, DefaultIdentityServerInteractionService>();
            services.AddTransient<IEventService, DefaultEventService>();
            services.AddTransient<IProfileService, LicenceProfileService>();
            services.AddTransient<ICustomTokenRequestValidator, CustomTokenValidator>();

            WebApplication app = builder.Build();
            app.UseExceptionHandlingMiddleware();
            app.UseRouting();
            app.UseCors();
            app.UseAuthentication();
            app.UseAuthorization();
            app.MapControllers();
            app.MapControllerRoute("default", "{controller=Home}/{action=Index}");
            return app;
        }
    }
}
