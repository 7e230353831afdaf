/*
 * Supplies a promotional item for the current UI culture, read from an XML feed over HTTP and
 * cached per culture for sixty minutes. The constructor fixes whether fetching is enabled;
 * GetRandomWireAsync then serves from the cache, or fetches, parses with MapWire, pads an empty
 * result with the built-in default item, caches it and picks one entry at random. Fetch and parse
 * failures are swallowed, so they still end in an item for the caller.
 */
using System.Globalization;
using System.Net.Http.Headers;
using System.Xml.Linq;
using MyException.FW.Classe;
using MyTranslation.FW;
using ServerIdentity.CustomUsers;
using ServerIdentity.ViewModels.Shared;

namespace ServerIdentity.Services;

public sealed class WireService : IWireService
{
	private readonly bool isEnabled;
	private readonly HttpClient client;
	private readonly Dictionary<CultureInfo, List<WireItem>> wireListByCulture = [];
	private readonly Dictionary<CultureInfo, DateTime> wireExpirationByCulture = [];

	public WireService(HttpClient client, IConfiguration configuration, IUserRepository users)
	{
		this.client = client;
		this.client.DefaultRequestHeaders.Accept.Add(
		    new MediaTypeWithQualityHeaderValue(StrConstWireUrl.WireFeedType));

		this.client.Timeout = TimeSpan.FromSeconds(5);

		// Missing configuration leaves fetching enabled; the account check below can only switch
		// it off, when its result yields a value and that value is false.
		isEnabled = configuration.GetValue<bool>(StrConstWireUrl.WireEnabled, true);

		var isPromoWireIgnoredRetourAvecErreur = users.GetCompteHasWire();
		if (isPromoWireIgnoredRetourAvecErreur.TryGetRetour(out var isPromoWireValide)
		    && !isPromoWireValide)
		{
			isEnabled = false;
		}
	}

	private static string GetWireUrl()
	{
		return StrConstMyIdentity.URL_IDENTITE_OFFICIE + StrConstWireUrl.WireApiUrl;
	}

	public async Task<WireItem> GetRandomWireAsync()
	{
		if (!isEnabled)
		{
			return WireCodeFirst();
		}
		var cultureInfo = Thread.CurrentThread.CurrentUICulture;
		// The cache counts only when the entry is non-empty and not past its expiry; it is keyed
		// by the full culture, so fr-FR and fr-CA are cached apart though both send language=fr.
		if (wireListByCulture.TryGetValue(cultureInfo, out var listWire) && listWire?.Count > 0
		    && wireExpirationByCulture.TryGetValue(cultureInfo, out var expirationDate)
		    && DateTime.Now < expirationDate)
		{
			return GetItemByWeight(listWire);
		}

		var content = "";
		var uriBuilder = new UriBuilder(GetWireUrl()) {Query = "language=" + cultureInfo.TwoLetterISOLanguageName + "&rnd=" + StrConstCache.VersionIdentityServer};
		try
		{
			// On failure content stays empty, which MapWire turns into an empty list and hence the
			// default item.
			content = await client.GetStringAsync(uriBuilder.Uri);
		}
		catch (Exception)
		{
		}

		wireListByCulture[cultureInfo] = MapWire(content);
		wireListByCulture[cultureInfo] = DefaultWireWhenEmpty(wireListByCulture[cultureInfo]);
		// The expiry is set even after a failed fetch, so the default item is then served for the
		// next hour.
		wireExpirationByCulture[cultureInfo] = DateTime.Now.AddMinutes(60);

		return GetItemByWeight(wireListByCulture[cultureInfo]);
	}

	private WireItem GetItemByWeight(List<WireItem> items)
	{
		var random = new Random();
		// Next(Count) gives an index from 0 to Count-1 with equal odds; callers pass only
		// non-empty lists.
		var randomItemIndex = random.Next(items.Count);
		return items[randomItemIndex];
	}

	private static List<WireItem> MapWire(string xmlContent)
	{
		var listItem = new List<WireItem>();
		try
		{
			var wireFeed = XDocument.Parse(xmlContent);
			var items = wireFeed.Descendants(StrConstWireUrl.WireFeedItem).ToList();
			for (var i = 0; i < items.Count; i++)
			{
				var element = items.ElementAt(i);
				var wireItem = new WireItem();
				var titleElem = element.Element(StrConstWireUrl.WireFeedItemTitle);
				if (titleElem != null)
				{
					wireItem.Title = titleElem.Value;
				}

				var linkElem = element.Element(StrConstWireUrl.WireFeedItemLink);
				if (linkElem != null)
				{
					wireItem.LinkCta = ViewModelHelper.GetUrl(linkElem.Value);
					wireItem.TextCta = Traduction.rs_EnSavoirPlus;
				}

				var weightAttribute = element.Attribute(StrConstWireUrl.WireFeedWeight);
				if (weightAttribute is {Value.Length: > 0})
				{
					// A non-numeric weight makes int.Parse throw into the outer catch, so items
					// parsed before it are kept and the rest dropped.
					wireItem.Weight = int.Parse(weightAttribute.Value);
				}

				var itemFeedMedia = element.Element(StrConstWireUrl.WireFeedItemMedia);
				var element2 = itemFeedMedia?.Attribute(StrConstWireUrl.WireFeedItemMediaUrl);
				if (element2 != null)
				{
					wireItem.CoverImage = ViewModelHelper.GetUrl(element2.Value);
				}

				listItem.Add(wireItem);
			}
		}
		catch (Exception)
		{
		}

		return listItem;
	}

	private static List<WireItem> DefaultWireWhenEmpty(List<WireItem> list)
	{
		if (list.Count == 0)
		{
			list.Add(WireCodeFirst());
		}

		return list;
	}

	private static WireItem WireCodeFirst()
	{
		return new WireItem
		{
			Title = Traduction.rs_WireTexteParDefaut,
			CoverImage = StrConstImages.ImageIdentite,
			LinkCta = "https://www.clinic.example",
			TextCta = Traduction.rs_EnSavoirPlus,
			Weight = 1
		};
	}
}
