/*
 * A test contract with only a Run method, plus a delegate taking an XmlNode.
 */
using System.Xml;

namespace Bravelio.Tests
{
    public delegate void CheckChildDelegate(XmlNode inNode);

    public interface ITest
    {
        void Run();
    }
}
