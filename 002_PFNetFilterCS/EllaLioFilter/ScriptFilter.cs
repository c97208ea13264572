using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NetFilter;
using PFNetFilterCS;

namespace EllaLioFilter
{
    /// <summary>
    /// Finds the scripts each HTML page loads and records them: one EllaLioEntries row per
    /// page/script pair (once per clock hour) and each script URL once in FoundJS.
    /// </summary>
    class ScriptFilter
    {
        private static readonly Regex ScriptSrc = new Regex(@"<script\b[^>]*?\bsrc\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.IgnoreCase);
        private readonly EllaLioEntriesHelper ellaLioEntriesHelper = new EllaLioEntriesHelper();
        private readonly FoundJSLogHelper foundJSLogHelper = new FoundJSLogHelper();
        // The helpers keep their connection in a field, so one response at a time uses them.
        private readonly object sync = new object();

        /// <summary>
        /// Called by the driver for each HTTP response; only HTML pages are looked at.
        /// </summary>
        public void OnHttpResponse(object sender, HttpResponseEventArgs e)
        {
            try
            {
                if (e.ContentType == null || e.ContentType.IndexOf("text/html", StringComparison.OrdinalIgnoreCase) < 0)
                {
                    return;
                }
                Html html = new Html { HtmlUrl = e.Url, HtmlContent = e.Body, trackDate = DateTime.Now };
                List<ScriptFiles> scripts = FindScripts(html);
                html.JsFiles = string.Join(",", scripts.Select(s => s.ScriptUrl));
                Helper.WriteLog(html.trackDate + " " + html.HtmlUrl + " scripts: " + html.JsFiles);
                lock (sync)
                {
                    foreach (ScriptFiles script in scripts)
                    {
                        ellaLioEntriesHelper.Insert(html.trackDate, script.ParentHtmlUrl, script.ScriptUrl);
                        foundJSLogHelper.Insert(script.ScriptUrl);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioFilter - OnHttpResponse");
            }
        }

        /// <summary>
        /// The src of each script tag of the page, made absolute against the page URL, each once.
        /// Inline scripts have no URL and are left out.
        /// </summary>
        private static List<ScriptFiles> FindScripts(Html html)
        {
            List<ScriptFiles> scripts = new List<ScriptFiles>();
            Uri page = new Uri(html.HtmlUrl);
            foreach (Match match in ScriptSrc.Matches(html.HtmlContent ?? string.Empty))
            {
                string src = match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Success ? match.Groups[2].Value : match.Groups[3].Value;
                Uri scriptUrl;
                if (src.Trim().Length > 0 && Uri.TryCreate(page, src.Trim(), out scriptUrl) && !scripts.Any(s => s.ScriptUrl == scriptUrl.AbsoluteUri))
                {
                    scripts.Add(new ScriptFiles { ScriptUrl = scriptUrl.AbsoluteUri, ParentHtmlUrl = html.HtmlUrl });
                }
            }
            return scripts;
        }
    }
}
