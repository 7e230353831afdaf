/*
 * Holds three product images, LogoAPropos, Favicon and IconeProduit, each loaded from a resource
 * string chosen by an EnumProduit. Each property returns null until its Initialiser method has
 * run. Each Initialiser call replaces only its own image, so the three can be set for different
 * products.
 */
using System.Windows.Media;
using MyIdentity.BI.MyEditeur.MyEnum;

namespace MyKernel.RUI.Vue.Resources;

public static class FournisseurImages
{
    private static ImageSource? logoAPropos;

    public static ImageSource? LogoAPropos
    {
        get { return logoAPropos; }
        private set { logoAPropos = value; }
    }

    public static void InitialiserLogoAPropos(EnumProduit produit)
    {
	    string? url = null;
	    // Each of the seven listed products maps to its own Images string; any other value leaves
	    // url null.
	    switch (produit)
	    {
		    case EnumProduit.MyPortal:
			    url = RUI.Vue.Resources.Images.LogoHMI;
			    break;
		    case EnumProduit.Uploader:
			    url = RUI.Vue.Resources.Images.LogoIdentity;
			    break;
		    case EnumProduit.Console:
			    url = RUI.Vue.Resources.Images.LogoUpdater;
			    break;
		    case EnumProduit.Updater:
			    url = RUI.Vue.Resources.Images.LogoBDD;
			    break;
		    case EnumProduit.Edition:
			    url = RUI.Vue.Resources.Images.LogoHuTL;
			    break;
		    case EnumProduit.IdentityProvider:
			    url = RUI.Vue.Resources.Images.LogoPolicy;
			    break;
		    case EnumProduit.Telechargements:
			    url = RUI.Vue.Resources.Images.LogoToolsConsole;
			    break;
	    }
	    // With no match the method returns early, so the previous image, or null on first use, is
	    // kept rather than cleared.
	    if (url == null)
	    {
		    return;
	    }
	    // ImageSourceConverter turns the string into an object; the as cast stores null if that
	    // object is not an ImageSource.
	    logoAPropos = new ImageSourceConverter().ConvertFromString(url) as ImageSource;
    }

    private static ImageSource? favicon;

    public static ImageSource? Favicon
    {
	    get { return favicon; }
	    private set { favicon = value; }
    }

    public static void InitialiserFavicon(EnumProduit produit)
    {
	    string? url = null;
	    // Same switch-then-convert pattern as InitialiserLogoAPropos, over the same seven products
	    // in a different order; the order has no effect, since each case breaks.
	    switch (produit)
	    {
		    case EnumProduit.MyPortal:
			    url = RUI.Vue.Resources.Images.FaviconHMI;
			    break;
		    case EnumProduit.IdentityProvider:
			    url = RUI.Vue.Resources.Images.FaviconIdentity;
			    break;
		    case EnumProduit.Updater:
			    url = RUI.Vue.Resources.Images.FaviconUpdater;
			    break;
		    case EnumProduit.Uploader:
			    url = RUI.Vue.Resources.Images.FaviconUploader;
			    break;
		    case EnumProduit.Telechargements:
			    url = RUI.Vue.Resources.Images.FaviconLivraison;
			    break;
		    case EnumProduit.Edition:
			    url = RUI.Vue.Resources.Images.FaviconEdition;
			    break;
		    case EnumProduit.Console:
			    url = RUI.Vue.Resources.Images.FaviconConsole;
			    break;
	    }
	    if (url == null)
	    {
		    return;
	    }
	    favicon = new ImageSourceConverter().ConvertFromString(url) as ImageSource;
    }

    private static ImageSource? iconeProduit;

    public static ImageSource? IconeProduit
    {
	    get { return iconeProduit; }
	    private set { iconeProduit = value; }
    }

    public static void InitialiserIconeProduit(EnumProduit produit)
    {
	    string? url = null;
	    // IconeProduit follows the same pattern; a call for an unlisted product keeps whatever
	    // icon an earlier call stored.
	    switch (produit)
	    {
		    case EnumProduit.MyPortal:
			    url = RUI.Vue.Resources.Images.LogoHMINom;
			    break;
		    case EnumProduit.IdentityProvider:
			    url = RUI.Vue.Resources.Images.LogoIdentityNom;
			    break;
		    case EnumProduit.Uploader:
			    url = RUI.Vue.Resources.Images.LogoUploaderNom;
			    break;
		    case EnumProduit.Telechargements:
			    url = RUI.Vue.Resources.Images.LogoTelechargement;
			    break;
		    case EnumProduit.Updater:
			    url = RUI.Vue.Resources.Images.LogoUpdaterNom;
			    break;
		    case EnumProduit.Edition:
			    url = RUI.Vue.Resources.Images.LogoEditionNom;
			    break;
		    case EnumProduit.Console:
			    url = RUI.Vue.Resources.Images.LogoConsoleNom;
			    break;
	    }
	    if (url == null)
	    {
		    return;
	    }
	    iconeProduit = new ImageSourceConverter().ConvertFromString(url) as ImageSource;
    }
}
