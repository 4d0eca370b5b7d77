/*
 * Adds each URI pattern to the browser's request filter and answers matching requests with an
 * empty 403 "Blocked" response. CoreWebView2 must already be initialised before this runs.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;

namespace Obsalin
{
    public static class WebView2Extensions
    {
        public static void InitFilterUrl(this WebView2 browser, string[] filters, CoreWebView2WebResourceContext context)
        {
            foreach (var filter in filters)
                browser.CoreWebView2.AddWebResourceRequestedFilter(filter, context);
            // Removing the handler first keeps Block attached only once across repeated calls; the
            // filters themselves still accumulate.
            browser.CoreWebView2.WebResourceRequested -= Block;
            browser.CoreWebView2.WebResourceRequested += Block;
        }

        static void Block(object sender, CoreWebView2WebResourceRequestedEventArgs e)
        {
            e.Response = ((CoreWebView2)sender).Environment.CreateWebResourceResponse(null, 403, "Blocked", "");
        }
    }
}
