/*
 * Loads the project XML file named by the first argument into the data store and prints every kind
 * as an indented tree. The Access, with the data-aspect assembly loaded, and a Symbol relation
 * accessor are placed in the "Handle" container. Segment and Symbol nodes go through handler
 * objects; the other element kinds go through generators looked up by name. Every handler and
 * generator shares the same handle and flags containers. Finally each relation is walked from its
 * top nodes.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using TorneTec.Hbc.Data;
using torneTec.EIF.Datahandler.Application.Generator;

namespace Host
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			Access access = new Access();
			access.DataAspect.Load(Assembly.Load("torneTec.EIF.Datahandler.Application"));
			Container flags = new Container("Flags", "host flags");
			// The handle must carry the Access, because Datahandler.ObjectBaseSet fetches it with
			// handle.Get<Access>() and returns false when it is missing.
			Container handle = new Container("Handle", "host handle").Add(access);
			IRelationAccessor segments = access.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_Segment", handle);
			// The accessor is stored in the handle under the name it was fetched by, so lookups in
			// the handle by that name find it before asking DataAspect.
			handle.Add("torneTec_EIF_Datahandler_Symbol", typeof(IRelationAccessor), access.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_Symbol", handle));
			XmlDocument document = new XmlDocument();
			// With no argument args[0] throws IndexOutOfRangeException.
			document.Load(args[0]);
			XmlElement project = document.DocumentElement;

			// Each handler gets the shared handle and flags through ObjectBaseSet before any node
			// is added. It then receives every direct Segment child of the root element.
			Segment segment = new Segment(null);
			segment.ObjectBaseSet(handle, flags);
			foreach (XmlNode xNode in project.SelectNodes("Segment"))
				segment.Add(xNode, flags);
			Symbol symbol = new Symbol(null);
			symbol.ObjectBaseSet(handle, flags);
			foreach (XmlNode xNode in project.SelectNodes("Symbol"))
				symbol.Add(xNode, flags);

			// Every generator is created with the same handle and flags. The argument arrays
			// differ by kind: Memory also gets the segment accessor, and SWModule also gets the
			// file name without extension (for example "C:\p\demo.xml" gives "demo").
			Func<string, IGenerator<IObjectBase>> generator = name => access.DataAspect.GetGenerator<IObjectBase>(name, new object[] { handle, flags });
			generator("torneTec_EIF_Datahandler_Memory").GenerateMultiple(1, new object[] { segments, project.SelectNodes("Memory") });
			generator("torneTec_EIF_Datahandler_Tag").GenerateMultiple(1, new object[] { project.SelectNodes("Tag") });
			generator("torneTec_EIF_Datahandler_SWModule").GenerateMultiple(1, new object[] { project.SelectNodes("SWModule"), Path.GetFileNameWithoutExtension(args[0]) });
			generator("torneTec_EIF_Datahandler_SWModule_Actions").GenerateMultiple(1, new object[] { project.SelectNodes("Actions") });
			generator("torneTec_EIF_Datahandler_SWModule_Occurrence").GenerateMultiple(1, new object[] { project.SelectNodes("Occurrence") });

			// For Segment, Memory is passed to Print as the content relation, so memory entries
			// are listed under the segment they belong to.
			IRelationAccessor memory = access.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_Memory", handle);
			foreach (string kind in new[] { "Segment", "Memory", "Symbol", "Tag", "SWModule", "SWModule_Actions", "SWModule_Occurrence" })
			{
				Console.WriteLine(kind + ":");
				IRelationAccessor relation = access.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_" + kind, handle);
				foreach (IObjectBase obj in relation.TopNodes)
					Print(obj, "  ", relation, kind == "Segment" ? memory : relation);
			}
		}

		/// <summary>
		/// Prints obj, then its children in the same relation two spaces deeper. When content is a
		/// different accessor, it also prints obj's children from content. Those are recursed with
		/// content as both arguments, so they never switch relation again. Example: segment S with
		/// child segment T and memory M prints "  S", then "    T", then "    M".
		/// </summary>
		private static void Print(IObjectBase obj, string indent, IRelationAccessor relation, IRelationAccessor content)
		{
			Console.WriteLine(indent + obj);
			foreach (IObjectBase child in relation.Children(obj))
				Print(child, indent + "  ", relation, content);
			// Interface operands compare by reference. For every kind other than Segment both
			// arguments are the same accessor, so this branch is skipped.
			if (content != relation)
				foreach (IObjectBase child in content.Children(obj))
					Print(child, indent + "  ", content, content);
		}
	}
}
