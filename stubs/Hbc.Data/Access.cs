// Stand-in for the TorneTec.Hbc.Data data kernel: the access to its data aspect, which loads plug-ins and serves
// data accessors, generators and relations by name.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorneTec.Hbc.Data.Management;

namespace TorneTec.Hbc.Data
{
	public class Access
	{
		public DataAspect DataAspect { get; private set; }

		public Access()
		{
			DataAspect = new DataAspect(this);
		}
	}

	public class DataAspect : IInitializationInfo
	{
		private static readonly Dictionary<string, string[]> baseGenerators = new Dictionary<string, string[]>
		{
			{ "torneTec_EIF_Memory", new[] { "Address", "Content", "Flags" } },
			{ "torneTec_EIF_Segment", new[] { "Name", "Address", "Length", "Flags", "ContentAddress" } },
			{ "torneTec_EIF_Symbol", new[] { "Name", "Address", "Length", "Flags" } },
			{ "torneTec_EIF_Tag", new[] { "Name", "Value" } },
			{ "torneTec_EIF_SWModule", new[] { "Name", "Version", "BaseSystemName", "Package" } },
			{ "torneTec_EIF_SWModule_Actions", new[] { "Name", "Action" } },
			{ "torneTec_EIF_SWModule_Occurrence", new[] { "Address", "Flags" } },
			{ "torneTec_EIF_Application", new[] { "Name" } }
		};
		private readonly Dictionary<string, Forest> stores = new Dictionary<string, Forest>();
		private readonly Dictionary<string, MethodInfo> generators = new Dictionary<string, MethodInfo>();
		private readonly Dictionary<string, MethodInfo> relations = new Dictionary<string, MethodInfo>();

		public Access Access { get; private set; }

		public DataAspect(Access access)
		{
			Access = access;
			foreach (string name in baseGenerators.Keys.Concat(new[] { "torneTec_EIF_SWModule_Parameter" }))
				stores[name] = new Forest();
		}

		public void Load(Assembly assembly)
		{
			foreach (System.Type type in assembly.GetTypes())
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
				{
					foreach (GeneratorProviderAttribute provider in method.GetCustomAttributes<GeneratorProviderAttribute>())
						if (type.GetCustomAttributes<GeneratorAttribute>().Any(g => g.Name == provider.Name))
							generators[provider.Name] = method;
					foreach (RelationAccessorProviderAttribute provider in method.GetCustomAttributes<RelationAccessorProviderAttribute>())
						if (type.GetCustomAttributes<RelationAccessorAttribute>().Any(r => r.Name == provider.Name))
							relations[provider.Name] = method;
				}
		}

		internal Forest Store(string name)
		{
			return stores[name];
		}

		public IDataAccessor<T> GetDataAccessor<T>(string name)
		{
			return new DataAccessor<T>(name);
		}

		public IGenerator<T> GetGenerator<T>(string name, IList args = null)
		{
			if (generators.ContainsKey(name))
				return (IGenerator<T>)generators[name].Invoke(null, new object[] { this, args ?? new object[0] });
			return baseGenerators.ContainsKey(name) ? (IGenerator<T>)new KernelGenerator(this, name, baseGenerators[name]) : null;
		}

		public IRelationAccessor GetRelationAccessor(string name, params object[] args)
		{
			return GetRelationAccessor1(name, args);
		}

		public IRelationAccessor GetRelationAccessor1(string name, IList args)
		{
			if (relations.ContainsKey(name))
				return (IRelationAccessor)relations[name].Invoke(null, new object[] { this, args });
			if (stores.ContainsKey(name))
				return stores[name];
			if (name.EndsWith("Inverse") && stores.ContainsKey(name.Substring(0, name.Length - 7)))
				return stores[name.Substring(0, name.Length - 7)].Inverse();
			switch (name)
			{
				case "torneTec_EIF_Segmentable":
					return View.Segmentable(args);
				case "torneTec_EIF_TopNodes":
					return View.TopNodesOf(args);
				case "torneTec_EIF_Nameable":
					return View.Nameable(args);
			}
			return null;
		}
	}
}
