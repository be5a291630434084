// Replacement for agsXMPP's DOM (vendor build not served): the node base of the element tree.
namespace agsXMPP.Xml.Dom
{
    /// <summary>A node of the element tree: an element or a text value.</summary>
    public abstract class Node
    {
        public Element Parent { get; internal set; }
    }
}
