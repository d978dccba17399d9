// Stand-in for mshtml (Microsoft.mshtml): the HTML document; what is written to it is parsed by HtmlAgilityPack.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace mshtml
{
    public class HTMLDocumentClass : IHTMLDocument2, IHTMLDocument3
    {
        #region variable(s)
        private readonly StringBuilder html = new StringBuilder();
        private readonly HtmlDocument document = new HtmlDocument();
        #endregion

        #region IHTMLDocument2
        void IHTMLDocument2.write(params object[] psarray)
        {
            foreach (object part in psarray)
            {
                this.html.Append(part);
            }

            this.document.LoadHtml(this.html.ToString());
        }
        #endregion

        #region IHTMLDocument3
        IHTMLElementCollection IHTMLDocument3.getElementsByTagName(string v)
        {
            List<IHTMLElement> elements = new List<IHTMLElement>();
            // The matches are gathered into a new list on each call, so later writes do not change
            // a collection already returned, unlike the live collection mshtml returns.
            foreach (HtmlNode node in this.document.DocumentNode.Descendants())
            {
                if (node.NodeType == HtmlNodeType.Element && string.Equals(node.Name, v, StringComparison.OrdinalIgnoreCase))
                {
                    elements.Add(new Element(node));
                }
            }

            return new ElementCollection(elements);
        }
        #endregion

        #region nested type(s)
        private class Element : IHTMLElement
        {
            private readonly HtmlNode node;

            public Element(HtmlNode node)
            {
                this.node = node;
            }

            /// <summary>
            /// the attribute's value with entities decoded, null when the element has none
            /// </summary>
            public object getAttribute(string strAttributeName, int lFlags)
            {
                // The lFlags argument is ignored here, whereas mshtml uses it to choose a
                // case-sensitive lookup or a string result.
                HtmlAttribute attribute = this.node.Attributes[strAttributeName];
                return attribute == null ? null : attribute.DeEntitizeValue;
            }

            /// <summary>
            /// the element's text with entities decoded and white space collapsed, null when empty (as the COM string comes)
            /// </summary>
            public string innerText
            {
                get
                {
                    string text = HtmlEntity.DeEntitize(this.node.InnerText);
                    text = Regex.Replace(text, "[ \t\r\n\f]+", " ").Trim();
                    return text.Length == 0 ? null : text;
                }
            }
        }

        private class ElementCollection : IHTMLElementCollection
        {
            private readonly List<IHTMLElement> elements;

            public ElementCollection(List<IHTMLElement> elements)
            {
                this.elements = elements;
            }

            public IEnumerator GetEnumerator()
            {
                return this.elements.GetEnumerator();
            }
        }
        #endregion
    }
}
