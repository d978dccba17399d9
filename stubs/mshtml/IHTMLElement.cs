// Stand-in for mshtml (Microsoft.mshtml): an element of the document, its attributes and text.
namespace mshtml
{
    public interface IHTMLElement
    {
        object getAttribute(string strAttributeName, int lFlags);

        string innerText { get; }
    }
}
