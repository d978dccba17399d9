// Stand-in for mshtml (Microsoft.mshtml): the elements a document search finds, walked by foreach.
using System.Collections;

namespace mshtml
{
    public interface IHTMLElementCollection : IEnumerable
    {
    }
}
