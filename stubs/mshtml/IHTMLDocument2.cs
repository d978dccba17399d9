// Stand-in for mshtml (Microsoft.mshtml): the document interface that takes the page's HTML.
namespace mshtml
{
    public interface IHTMLDocument2
    {
        void write(params object[] psarray);
    }
}
