// Stand-in for the MSHTML interop assembly (mshtml): the HTML document the browser control hands out.
namespace mshtml
{
    /// <summary>
    /// A loaded HTML document.
    /// </summary>
    public class HTMLDocument
    {
        /// <summary>The document's title (lower case, as in the interop type).</summary>
        public string title { get; set; }
    }
}
