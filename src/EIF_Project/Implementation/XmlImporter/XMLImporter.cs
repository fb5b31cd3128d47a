/*
 * Reads values from one XML node into a dictionary keyed by schema name, with one string list per
 * entry. Each list comes from an attribute or from matching child elements, depending on the
 * entry's import type. Defaults and the mandatory check are then applied to any list that came out
 * empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace torneTec.EIF.XmlImporter
{
	public class XMLImporter
	{
		/// <summary>
		/// Only Attribute, nested, Function and MANDATORY change behaviour in GetXMLContent. Every
		/// other type is read like Child.
		/// </summary>
		public enum XMLNodeImportType { Child, Attribute, MANDATORY, MULTIPLE, type, nested, Function, CDATA }

		public class XMLImportSchema
		{
			public readonly string Name;
			public readonly XMLNodeImportType Type;
			public readonly string Default;

			public XMLImportSchema(string name, XMLNodeImportType type = XMLNodeImportType.Child, string defaultValue = null)
			{
				Name = name;
				Type = type;
				Default = defaultValue;
			}
		}

		/// <summary>
		/// An Attribute entry splits the attribute value on commas. A nested or Function entry
		/// collects the element names of the matching children's child elements. Any other type
		/// takes the trimmed inner text of each matching child. For example, &lt;Seg a="x,
		/// y"&gt;&lt;Name&gt; s1 &lt;/Name&gt;&lt;/Seg&gt; gives a = ["x", "y"] and Name = ["s1"].
		/// </summary>
		public static Dictionary<string, List<string>> GetXMLContent(XmlNode xNode, XMLImportSchema[] schemas)
		{
			Dictionary<string, List<string>> content = new Dictionary<string, List<string>>();
			foreach (XMLImportSchema schema in schemas)
			{
				IEnumerable<XmlElement> elements = xNode.ChildNodes.OfType<XmlElement>().Where(e => e.Name == schema.Name);
				List<string> values;
				if (schema.Type == XMLNodeImportType.Attribute)
					values = Split(xNode.Attributes?[schema.Name]?.Value);
				else if (schema.Type == XMLNodeImportType.nested || schema.Type == XMLNodeImportType.Function)
					values = elements.SelectMany(e => e.ChildNodes.OfType<XmlElement>()).Select(e => e.Name).ToList();
				else
					values = elements.Select(e => e.InnerText.Trim()).ToList();

				// The default is checked first, so a MANDATORY entry throws only when it has no
				// default. An Attribute default is split on commas; any other default is used
				// whole.
				if (values.Count == 0 && schema.Default != null)
					values = schema.Type == XMLNodeImportType.Attribute ? Split(schema.Default) : new List<string> { schema.Default };
				else if (values.Count == 0 && schema.Type == XMLNodeImportType.MANDATORY)
					throw new XmlException("Mandatory element " + schema.Name + " is missing in " + xNode.Name);
				// If two entries share a name, the later one replaces the earlier list.
				content[schema.Name] = values;
			}
			return content;
		}

		/// <summary>
		/// Null gives an empty list. Empty items are kept, so "a,,b" gives ["a", "", "b"].
		/// </summary>
		private static List<string> Split(string text)
		{
			return text == null ? new List<string>() : text.Split(',').Select(s => s.Trim()).ToList();
		}
	}
}
