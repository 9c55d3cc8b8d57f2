/*
 * Declares a single delegate type that takes one XmlNode and returns nothing.
 */
using System.Xml;

namespace Bravelio.Utils
{
    public delegate void XmlChildMatchDelegate(XmlNode inNode);
}
