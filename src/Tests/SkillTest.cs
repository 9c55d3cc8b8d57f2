/*
 * Builds a SkillInfo from each "s" element under "skills", clones it, and has CloneTest compare
 * the original with the clone.
 */
using System.Xml;
using Bravelio.Entities.Skills;
using Bravelio.Utils;

namespace Bravelio.Tests
{
	public class SkillTest : CloneTest, ITest
	{
		private XmlNode root;

		public SkillTest(XmlNode inRoot)
		{
			if (inRoot == null)
			{
				trace("Root element can't be null");
			}
			else
			{
				root = inRoot;
			}
		}

		public void Run()
		{
			if (root != null)
			{
				XmlParser.ParseXmlNode(root, "skills", checkSkillsContent);
			}
		}

		private void checkSkillsContent(XmlNode inNode)
		{
			XmlParser.ParseXmlNode(inNode, "s", checkSkillContent);
		}

		/// <summary>
		/// The original is built straight from the XML element, so the comparison covers whatever
		/// fields that constructor fills.
		/// </summary>
		private void checkSkillContent(XmlNode inNode)
		{
			SkillInfo original = new SkillInfo(inNode);
			SkillInfo clone = (SkillInfo)original.Clone();
			checkForEquality(original, clone);
		}
	}
}
