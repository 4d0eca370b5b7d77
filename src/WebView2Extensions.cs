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
            browser.CoreWebView2.WebResourceRequested += (s, e) =>
                e.Response = browser.CoreWebView2.Environment.CreateWebResourceResponse(null, 403, "Blocked", "");
        }
    }
}
