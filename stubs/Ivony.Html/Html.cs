// Stand-in for the Jumony HTML parser (Ivony.Html, Ivony.Html.Parser), which no registry here serves.
// Only the members the program calls; parsing and CSS selection are handed on to AngleSharp.
using AngleSharp.Dom;
using AngleSharp.Html.Parser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Ivony.Html
{
    public interface IHtmlNode { }
    public interface IHtmlElement : IHtmlNode { }
    public interface IHtmlDocument : IHtmlNode { }
    public interface IHtmlAttribute { }

    internal class HtmlNode : IHtmlElement, IHtmlDocument
    {
        internal readonly INode Node;
        internal HtmlNode(INode node) { Node = node; }
        internal static HtmlNode Of(INode node) { return node == null ? null : new HtmlNode(node); }
    }

    internal class HtmlAttribute : IHtmlAttribute
    {
        internal readonly string Value;
        internal HtmlAttribute(string value) { Value = value; }
    }

    public static class HtmlExtensions
    {
        private static readonly string[] Blocks = { "address", "article", "aside", "blockquote", "caption", "center", "dd", "div", "dl", "dt", "fieldset", "figcaption", "figure", "footer", "form", "h1", "h2", "h3", "h4", "h5", "h6", "header", "hr", "li", "main", "nav", "ol", "p", "pre", "section", "table", "tbody", "tfoot", "thead", "tr", "ul" };
        private static readonly Regex Spaces = new Regex("[ \t\r\n\f]+");
        private static readonly char[] AsciiSpaces = { ' ', '\t', '\r', '\n', '\f' };

        private static INode NodeOf(IHtmlNode node) { return ((HtmlNode)node).Node; }

        private static IEnumerable<IElement> Query(IHtmlNode container, string selector)
        {
            return NodeOf(container) is IParentNode node ? node.QuerySelectorAll(selector.Trim()) : Enumerable.Empty<IElement>();
        }

        private static IEnumerable<IHtmlElement> Wrap(IEnumerable<IElement> elements)
        {
            return elements.Select(e => (IHtmlElement)new HtmlNode(e)).ToList();
        }

        /// <summary>The descendant elements that match the selector, in document order.</summary>
        public static IEnumerable<IHtmlElement> Find(this IHtmlNode container, string selector)
        {
            return Wrap(Query(container, selector));
        }

        public static IEnumerable<IHtmlElement> Find(this IEnumerable<IHtmlElement> elements, string selector)
        {
            return Wrap(elements.SelectMany(e => Query(e, selector)).Distinct());
        }

        public static IEnumerable<IHtmlElement> Find(this IHtmlDocument document, string selector, Action<IHtmlElement> action)
        {
            var found = document.Find(selector).ToList();
            found.ForEach(action);
            return found;
        }

        public static IHtmlAttribute Attribute(this IHtmlElement element, string name)
        {
            var attr = (NodeOf(element) as IElement)?.GetAttribute(name);
            return attr == null ? null : new HtmlAttribute(attr);
        }

        public static string Value(this IHtmlAttribute attribute)
        {
            return (attribute as HtmlAttribute)?.Value;
        }

        public static IHtmlNode NextNode(this IHtmlNode node)
        {
            return HtmlNode.Of(NodeOf(node).NextSibling);
        }

        public static void ClearNodes(this IHtmlDocument document)
        {
            var node = NodeOf(document);
            while (node.FirstChild != null)
                node.RemoveChild(node.FirstChild);
        }

        /// <summary>
        /// The text as a browser shows it: runs of white space as one space, &lt;br&gt; and the
        /// edges of block elements as "\r\n", no blank edges on any line.
        /// </summary>
        public static string InnerText(this IHtmlNode node)
        {
            var sb = new StringBuilder();
            AppendText(NodeOf(node), sb);
            var lines = sb.ToString().Split('\n').Select(l => l.Trim(AsciiSpaces));
            return string.Join("\r\n", lines).Trim(AsciiSpaces);
        }

        private static void AppendText(INode node, StringBuilder sb)
        {
            if (node.NodeType == NodeType.Text)
            {
                sb.Append(Spaces.Replace(node.TextContent, " "));
                return;
            }
            var name = node.NodeName.ToLowerInvariant();
            if (name == "script" || name == "style")
                return;
            if (name == "br")
            {
                sb.Append('\n');
                return;
            }
            bool block = Blocks.Contains(name);
            if (block) LineBreak(sb);
            foreach (var child in node.ChildNodes)
                AppendText(child, sb);
            if (block) LineBreak(sb);
            else if (name == "td" || name == "th") sb.Append(' ');
        }

        private static void LineBreak(StringBuilder sb)
        {
            if (sb.Length > 0 && sb[sb.Length - 1] != '\n')
                sb.Append('\n');
        }
    }
}

namespace Ivony.Html.Parser
{
    public class JumonyParser
    {
        /// <summary>The parsed document, or null when there is no text to parse.</summary>
        public IHtmlDocument Parse(string html)
        {
            return html == null ? null : new HtmlNode(new HtmlParser().ParseDocument(html));
        }
    }
}
