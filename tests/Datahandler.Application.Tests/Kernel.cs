/*
 * Base fixture for the relation tests. Each instance loads the data aspect from the application
 * assembly and puts its Access into a handle container. Every generator and relation helper then
 * passes that handle along.
 */
using System.Reflection;
using System.Xml;
using TorneTec.Hbc.Data;

namespace Datahandler.Application.Tests
{
	public class Kernel
	{
		protected readonly Access access = new Access();
		protected readonly Container handle;

		public Kernel()
		{
			// Generators and accessors are fetched by name from this data aspect, so the assembly
			// is loaded before the handle is built.
			access.DataAspect.Load(Assembly.Load("torneTec.EIF.Datahandler.Application"));
			handle = new Container("Handle", "test handle").Add(access);
		}

		protected IGenerator<IObjectBase> Generator(string name)
		{
			return access.DataAspect.GetGenerator<IObjectBase>(name, new object[] { handle, Flags() });
		}

		/// <summary>
		/// Puts each given value into a fresh flags container; with no arguments, as the helpers
		/// call it, the container is empty.
		/// </summary>
		protected static Container Flags(params object[] values)
		{
			Container flags = new Container("Flags", "test flags");
			foreach (object value in values)
				flags.Add(value);
			return flags;
		}

		protected IRelationAccessor Relation(string name)
		{
			return access.DataAspect.GetRelationAccessor(name, handle);
		}

		protected T Value<T>(IObjectBase obj, string attribute)
		{
			return access.DataAspect.GetDataAccessor<T>(attribute).GetValue(obj);
		}

		protected static XmlElement Xml(string text)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(text);
			return document.DocumentElement;
		}
	}
}
