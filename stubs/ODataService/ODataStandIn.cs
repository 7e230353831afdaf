// Stand-in for an outside OData v4 service (the URL that the OData driver, 089, reads): a small
// in-memory service on loopback with $metadata and two entity sets, Produits and Categories, that
// answers $filter, $orderby, $select, $top, $skip and $count and takes POST, PATCH (MERGE too) and DELETE.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.OData;
using Microsoft.AspNetCore.OData.Deltas;
using Microsoft.AspNetCore.OData.Query;
using Microsoft.AspNetCore.OData.Routing.Controllers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.OData.Edm;
using Microsoft.OData.ModelBuilder;

namespace ODataService
{
	public class Categorie
	{
		public int Id { get; set; }
		public string Nom { get; set; }
	}

	public class Produit
	{
		public int Id { get; set; }
		public string Nom { get; set; }
		public decimal Prix { get; set; }
		public int CategorieId { get; set; }
	}

	/// <summary>The rows the service holds; the test that starts it fills them.</summary>
	public sealed class ODataStore
	{
		public List<Produit> Produits { get; } = new List<Produit>();
		public List<Categorie> Categories { get; } = new List<Categorie>();
	}

	public static class ODataStandIn
	{
		public static IEdmModel Model()
		{
			ODataConventionModelBuilder builder = new ODataConventionModelBuilder();
			builder.EntitySet<Produit>("Produits");
			builder.EntitySet<Categorie>("Categories");
			return builder.GetEdmModel();
		}

		/// <summary>Starts the service at url (a loopback address, e.g. http://127.0.0.1:0) under /odata.</summary>
		public static async Task<WebApplication> StartAsync(string url, ODataStore store)
		{
			WebApplicationBuilder builder = WebApplication.CreateBuilder();
			builder.WebHost.UseUrls(url);
			builder.Logging.SetMinimumLevel(LogLevel.Warning);
			builder.Services.AddSingleton(store);
			builder.Services.AddControllers().AddApplicationPart(typeof(ODataStandIn).Assembly).AddApplicationPart(typeof(MetadataController).Assembly)
				.AddOData(o => o.Select().Filter().OrderBy().Count().SetMaxTop(1000).AddRouteComponents("odata", Model()));
			WebApplication app = builder.Build();
			// A POST that names its method in X-HTTP-Method runs as that method; MERGE is OData v2's PATCH.
			app.Use((context, next) =>
			{
				string method = context.Request.Headers["X-HTTP-Method"];
				if (HttpMethods.IsPost(context.Request.Method) && !string.IsNullOrEmpty(method))
				{
					context.Request.Method = method.ToUpperInvariant() == "MERGE" ? HttpMethods.Patch : method.ToUpperInvariant();
				}
				return next(context);
			});
			app.UseRouting();
			app.MapControllers();
			await app.StartAsync();
			return app;
		}
	}

	public sealed class ProduitsController : ODataController
	{
		private readonly ODataStore store;

		public ProduitsController(ODataStore store)
		{
			this.store = store;
		}

		[EnableQuery]
		public IQueryable<Produit> Get()
		{
			return store.Produits.AsQueryable();
		}

		[EnableQuery]
		public ActionResult<Produit> Get([FromRoute] int key)
		{
			Produit p = store.Produits.FirstOrDefault(x => x.Id == key);
			return p == null ? NotFound() : p;
		}

		public IActionResult Post([FromBody] Produit produit)
		{
			if (store.Produits.Any(x => x.Id == produit.Id))
			{
				return Conflict();
			}
			store.Produits.Add(produit);
			return Created(produit);
		}

		public IActionResult Patch([FromRoute] int key, [FromBody] Delta<Produit> delta)
		{
			Produit p = store.Produits.FirstOrDefault(x => x.Id == key);
			if (p == null)
			{
				return NotFound();
			}
			delta.Patch(p);
			return Updated(p);
		}

		public IActionResult Delete([FromRoute] int key)
		{
			return store.Produits.RemoveAll(x => x.Id == key) == 0 ? NotFound() : NoContent();
		}
	}

	public sealed class CategoriesController : ODataController
	{
		private readonly ODataStore store;

		public CategoriesController(ODataStore store)
		{
			this.store = store;
		}

		[EnableQuery]
		public IQueryable<Categorie> Get()
		{
			return store.Categories.AsQueryable();
		}
	}
}
