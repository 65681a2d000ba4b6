/*
 * List item with a fixed name, a changeable source and a static-HTML flag that defaults to false.
 */
namespace RalmeRia.Dtos
{
    public class WebViewListItem : IListItem
    {
        public WebViewListItem(string name, string source, bool isStaticHtml = false)
        {
            Name = name;
            Source = source;
            IsStaticHtml = isStaticHtml;
        }

        public string Name { get; }

        public string Source { get; set; }

        public bool IsStaticHtml { get; set; }
    }
}
