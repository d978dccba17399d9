// Stand-in for mshtml (Microsoft.mshtml): the document interface that finds elements by tag name.
namespace mshtml
{
    public interface IHTMLDocument3
    {
        IHTMLElementCollection getElementsByTagName(string v);
    }
}
