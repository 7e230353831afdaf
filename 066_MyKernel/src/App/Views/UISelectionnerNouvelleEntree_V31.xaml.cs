/*
 * A WebView2 browser window used for an interactive sign-in. A caller awaits
 * ShowAuthenticationAsync with a start URL and a target URI. The window opens, and
 * OnContentRendered prepares the browser core. When initialization completes, the browser
 * navigates to the start URI, so the start URI must already be set before the window is shown.
 * Every navigation updates the address box. When a navigation reaches the target, it is cancelled,
 * its query string becomes a dictionary, and the window closes, which completes the awaited task.
 * Closing the window any other way leaves no parameters and yields the cancellation error.
 */
#region using

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Input;
using Microsoft.Web.WebView2.Core;
using MyException.FW.Classe;
using GalroVik.RUI.Helper;
using MyTranslation.FW;

#endregion

namespace App.Views
{

	internal sealed partial class AuthenticationWindow2 : Window
	{ 
		/// <summary>
		/// Only the authority and path of this URI are compared. The scheme and query are ignored.
		/// </summary>
		private Uri _targetUri;
		/// <summary>
		/// This stays null until the target is reached. ShowAuthenticationAsync reads null as a
		/// cancelled sign-in.
		/// </summary>
		private Dictionary<string, string> _queryParameters;
		private Uri _startUri;

		public AuthenticationWindow2()
		{
			InitializeComponent();
			WebView.CoreWebView2InitializationCompleted += OnCoreWebView2InitializationCompleted;
		}

		~AuthenticationWindow2()
		{
			WebView?.Dispose();
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			// Released on the UI thread once the current browser event has returned.
			Dispatcher.BeginInvoke(new Action(() => WebView?.Dispose()));
			// The WebView disposal is already queued above, so the finalizer is suppressed and
			// does not dispose it a second time.
			GC.SuppressFinalize(this);
		}

		protected override async void OnContentRendered(EventArgs e)
		{
			CoreWebView2Environment environment = await WebViewHelper.CreateAsync(TextLookup.abt(1998386836));
			// EnsureCoreWebView2Async is skipped when a browser core already exists.
			if (WebView.CoreWebView2 == null)
			{
				await WebView.EnsureCoreWebView2Async(environment);
			}
		}

		internal async Task<RetourAvecErreur<Dictionary<string, string>>> ShowAuthenticationAsync(string startUrl, Uri targetUri)
		{
			_targetUri = targetUri;
			_startUri = new Uri(startUrl);
			await ShowAndWaitAsync();
			// This is null when the window was closed without reaching the target, for example by
			// the user.
			if (_queryParameters == null)
			{
				return new RetourAvecErreur<Dictionary<string, string>>(Traduction.rs_LUtilisateurAnnuleAuthentification, (string)null);
			}
			// The dictionary is wrapped through RetourAvecErreur's conversion operator.
			return (RetourAvecErreur<Dictionary<string, string>>)_queryParameters;
		}

		private void OnNavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
		{
			Uri uri = new Uri(e.Uri);
			AddressBox.Text = uri.OriginalString;
			if (IsTargetUri(uri))
			{
				// Cancelling keeps the target page from loading. Close raises Closed, which
				// completes the task from ShowAndWaitAsync.
				e.Cancel = true;
				_queryParameters = ParseQuery(uri);
				Close();
			}
		}

		private bool IsTargetUri(Uri uri)
		{
			return string.Equals(uri.Authority, _targetUri.Authority, StringComparison.OrdinalIgnoreCase)
				&& string.Equals(uri.AbsolutePath, _targetUri.AbsolutePath, StringComparison.OrdinalIgnoreCase);
		}

		private Task<bool?> ShowAndWaitAsync()
		{
			TaskCompletionSource<bool?> completion = new TaskCompletionSource<bool?>();
			// The handler is attached before Show. ShowAuthenticationAsync only uses the
			// completion, not the task's value.
			Closed += (sender, args) => completion.TrySetResult(DialogResult);
			Show();
			return completion.Task;
		}

		private static Dictionary<string, string> ParseQuery(Uri uri)
		{
			// The query is decoded by ParseQueryString. ?code=abc&state=x gives code→abc and
			// state→x. A repeated key such as a=1&a=2 gives a→"1,2".
			NameValueCollection query = HttpUtility.ParseQueryString(uri.Query);
			return query.AllKeys.ToDictionary(key => key, key => query[key]);
		}

		private void OnAddressBoxKeyUp(object sender, KeyEventArgs e)
		{
			// Text that is not an absolute URI is ignored.
			if (e.Key == Key.Enter && Uri.TryCreate(AddressBox.Text, UriKind.Absolute, out Uri address))
			{
				WebView.Source = address;
			}
		}

		private void OnBrowseBackCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = WebView != null && WebView.CanGoBack;
		}

		private void OnBrowseBackExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			WebView.GoBack();
		}

		private void OnBrowseForwardCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = WebView != null && WebView.CanGoForward;
		}

		private void OnBrowseForwardExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			WebView.GoForward();
		}

		private void OnRefreshCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Refresh is always enabled. It navigates to whatever the address box holds, so an
			// edited address is loaded.
			e.CanExecute = true;
		}

		private void OnRefreshExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if (Uri.TryCreate(AddressBox.Text, UriKind.Absolute, out Uri address))
			{
				WebView.Source = address;
			}
		}

		private void OnCoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
		{
			WebView.Source = _startUri;
		}
	}
}
