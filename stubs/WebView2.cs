// Stand-in for Microsoft.Web.WebView2 (its browser can't start under Mono): Navigate fetches pages with WebClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;

namespace Microsoft.Web.WebView2.Core
{
    public enum CoreWebView2WebResourceContext { All }

    public class CoreWebView2WebResourceResponse { }

    public class CoreWebView2WebResourceRequestedEventArgs : EventArgs { public CoreWebView2WebResourceResponse Response { get; set; } }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs { public bool IsSuccess { get; set; } }

    public class CoreWebView2Environment
    {
        public CoreWebView2WebResourceResponse CreateWebResourceResponse(Stream content, int statusCode, string reasonPhrase, string headers) =>
            new CoreWebView2WebResourceResponse();
    }

    public class CoreWebView2
    {
        readonly List<Regex> Filters = new List<Regex>();
        internal string Document;
        public CoreWebView2Environment Environment { get; } = new CoreWebView2Environment();
        public event EventHandler<CoreWebView2WebResourceRequestedEventArgs> WebResourceRequested;
        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;

        public void AddWebResourceRequestedFilter(string uri, CoreWebView2WebResourceContext context) =>
            Filters.Add(new Regex("^" + Regex.Escape(uri).Replace(@"\*", ".*") + "$"));

        /// <summary>
        /// Downloads the page text with WebClient instead of loading it in a browser.
        /// </summary>
        public async void Navigate(string uri)
        {
            var request = new CoreWebView2WebResourceRequestedEventArgs();
            if (Filters.Any(f => f.IsMatch(uri))) WebResourceRequested?.Invoke(this, request);
            Document = null;
            if (request.Response == null)
                try { Document = await new WebClient { Encoding = Encoding.UTF8 }.DownloadStringTaskAsync(uri); }
                catch (WebException) { }
            NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs { IsSuccess = Document != null });
        }
    }
}

namespace Microsoft.Web.WebView2.WinForms
{
    public class WebView2 : Control
    {
        public CoreWebView2 CoreWebView2 { get; } = new CoreWebView2();

        /// <summary>
        /// Returns at once and starts no browser process.
        /// </summary>
        public Task EnsureCoreWebView2Async() => Task.CompletedTask;

        /// <summary>
        /// Only this one script is answered, with the downloaded text as JSON; any other script
        /// gives "null" and is not run.
        /// </summary>
        public Task<string> ExecuteScriptAsync(string script) =>
            Task.FromResult(script == "document.documentElement.outerHTML" ? JsonConvert.SerializeObject(CoreWebView2.Document) : "null");
    }
}
