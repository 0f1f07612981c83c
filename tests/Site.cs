/*
 * Drives pages of the example site over HTTP the way a browser would. Each request replaces Html
 * and remembers the address it came from. A postback rebuilds the form's fields from that Html,
 * overrides some, names the event target and posts everything as multipart data to the form's
 * action, resolved against that address. Controls are addressed by the last segments of their
 * $-joined names, and the full name is looked up in the markup. Each call blocks until the
 * response arrives and returns the same Site with the new page loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace Valvilio.Modules.Tests
{
    /// <summary>
    /// A page of the example site that run.sh starts, driven as a browser drives it: postbacks send
    /// the form's fields (view state and event validation among them) with the event target.
    /// </summary>
    internal sealed class Site
    {
        public static readonly string Folder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.run/test/site"));
        /// <summary>
        /// One client serves every Site, and its base address makes the relative URLs of Open and
        /// Get point at the local site.
        /// </summary>
        private static readonly HttpClient Http = CreateClient();
        /// <summary>
        /// URI of the last page loaded, used to resolve the form's action, which may be relative.
        /// </summary>
        private Uri address;

        public string Html { get; private set; }

        private static HttpClient CreateClient()
        {
            var http = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:8080/"), Timeout = TimeSpan.FromMinutes(3) };
            http.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (X11; Linux x86_64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/120.0 Safari/537.36");
            return http;
        }

        /// <summary>The module's page; with a control key, that control.</summary>
        public static Site Open(string controlKey = null)
        {
            // Without a control key this is the module's default view on tab 1; with one, ctl and
            // mid=1 select that control.
            return new Site().Send(new HttpRequestMessage(HttpMethod.Get, "Default.aspx?tabid=1" + (controlKey == null ? "" : "&ctl=" + controlKey + "&mid=1")));
        }

        public static string Get(string url)
        {
            return new Site().Send(new HttpRequestMessage(HttpMethod.Get, url)).Html;
        }

        /// <summary>
        /// Posts the form back as the control named ...$target does (the first after the text
        /// "near" when given), with the fields named ...$key set to their values (null unsets one)
        /// and a file for the page's file upload when given.
        /// </summary>
        public Site PostBack(string target, string near = null, IDictionary<string, string> fields = null, string argument = "", byte[] file = null)
        {
            // Starts from what a browser would send for the current page, so view state and event
            // validation go back unchanged.
            Dictionary<string, string> form = Fields();
            foreach (var field in fields ?? new Dictionary<string, string>())
            {
                // A key resolves to the first full control name in the page that ends with it; a
                // null value drops the field, which is how a checkbox is unchecked.
                string name = Name(field.Key) ?? throw new ArgumentException("No control named " + field.Key);
                if (field.Value == null) form.Remove(name);
                else form[name] = field.Value;
            }
            // The target search starts where near first occurs, so among several rows with lnkEdit
            // the one after that text is chosen; near must appear in Html, since IndexOf's -1 is
            // out of range for Regex.Match.
            form["__EVENTTARGET"] = Name(target, near == null ? 0 : Html.IndexOf(near, StringComparison.Ordinal)) ?? throw new ArgumentException("No control named " + target);
            form["__EVENTARGUMENT"] = argument;

            var content = new MultipartFormDataContent();
            foreach (var field in form)
            {
                content.Add(new StringContent(field.Value), field.Key);
            }
            if (file != null)
            {
                content.Add(new ByteArrayContent(file), Name("FileUpload1"), "logo.png");
            }
            // Decoded so entities such as &amp; in the action's query are not posted literally.
            string action = WebUtility.HtmlDecode(Regex.Match(Html, "<form[^>]* action=\"([^\"]*)\"").Groups[1].Value);
            return Send(new HttpRequestMessage(HttpMethod.Post, new Uri(address, action)) { Content = content });
        }

        /// <summary>The value a browser would send for the field named ...$key, or null.</summary>
        public string Field(string key)
        {
            string value;
            string name = Name(key);
            // Null both when no control has that name and when the control would not be sent, such
            // as an unchecked checkbox.
            return name != null && Fields().TryGetValue(name, out value) ? value : null;
        }

        /// <summary>The name of the checkbox labelled with text.</summary>
        public string CheckBox(string text)
        {
            // Captures the last two $-separated segments of the name of the input followed
            // directly by a label with exactly this text; the greedy prefix keeps only those two,
            // so a$b$c$d gives c$d, which Name resolves again. Empty when nothing matches.
            return Regex.Match(Html, "name=\"(?:[^\"]*\\$)?([^\"$]+\\$[^\"$]+)\"[^>]*/><label[^>]*>" + Regex.Escape(text) + "</label>").Groups[1].Value;
        }

        private Site Send(HttpRequestMessage request)
        {
            // The body is read before the status check so that a failing page's HTML ends up in
            // the exception message.
            HttpResponseMessage response = Http.SendAsync(request).Result;
            Html = response.Content.ReadAsStringAsync().Result;
            if (!response.IsSuccessStatusCode) throw new HttpRequestException((int)response.StatusCode + ": " + Html);
            address = response.RequestMessage.RequestUri;
            return this;
        }

        private string Name(string key, int from = 0)
        {
            // Matches the key after zero or more word-and-$ segments, with no word character or $
            // following, so txtCity matches a$b$txtCity but not txtCityName or module_txtCity; the
            // first match at or after from wins, wherever it is in the markup.
            Match name = new Regex("(?<![\\w$])(?:\\w+\\$)*" + Regex.Escape(key) + "(?![\\w$])").Match(Html, from);
            return name.Success ? name.Value : null;
        }

        private Dictionary<string, string> Fields()
        {
            var form = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(Html, "<input\\b[^>]*>"))
            {
                string type = Attribute(input.Value, "type"), name = Attribute(input.Value, "name");
                // Mirrors what a browser submits; checked state is detected by the word checked
                // anywhere in the tag, and a checked box without a value sends on.
                if (name == null || type == "file" || type == "submit" || ((type == "checkbox" || type == "radio") && !input.Value.Contains("checked"))) continue;
                form[name] = Attribute(input.Value, "value") ?? (type == "checkbox" ? "on" : "");
            }
            // One newline right after the opening tag is dropped, as HTML parsing drops it, and
            // the content is decoded.
            foreach (Match area in Regex.Matches(Html, "<textarea\\b[^>]*name=\"([^\"]*)\"[^>]*>\\r?\\n?(.*?)</textarea>", RegexOptions.Singleline))
            {
                form[area.Groups[1].Value] = WebUtility.HtmlDecode(area.Groups[2].Value);
            }
            foreach (Match select in Regex.Matches(Html, "<select\\b[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                var options = Regex.Matches(select.Groups[2].Value, "<option\\b[^>]*>").Cast<Match>().Select(o => o.Value).ToList();
                // Sends the selected option's value, or the first option's when none is marked; a
                // select without options sends nothing.
                string chosen = options.FirstOrDefault(o => o.Contains("selected")) ?? options.FirstOrDefault();
                if (chosen != null) form[select.Groups[1].Value] = Attribute(chosen, "value");
            }
            return form;
        }

        private static string Attribute(string tag, string name)
        {
            // Only double-quoted attributes preceded by whitespace are found; a missing one gives
            // null.
            Match value = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return value.Success ? WebUtility.HtmlDecode(value.Groups[1].Value) : null;
        }
    }
}
