// Stand-in for the TorneTec.Hbc.Data data kernel: objects with attributes by name, their accessors and the base generators.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TorneTec.Hbc.Data.Helpers.Generator;

namespace TorneTec.Hbc.Data
{
	public class ObjectBase : IObjectBase
	{
		public readonly Dictionary<string, object> Attributes = new Dictionary<string, object>();

		public override string ToString()
		{
			return string.Join(" ", Attributes.Select(a => a.Key + "=" + Text(a.Value)));
		}

		private static string Text(object value)
		{
			if (value is IEnumerable<byte>)
				return "[" + string.Join(" ", ((IEnumerable<byte>)value).Select(b => b.ToString("X2"))) + "]";
			if (value is ulong || value is uint)
				return "0x" + Convert.ToUInt64(value).ToString("X");
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}

	class DataAccessor<T> : IDataAccessor<T>
	{
		private readonly string name;

		public DataAccessor(string name)
		{
			this.name = name;
		}

		public T GetValue(IObjectBase obj)
		{
			object value = null;
			ObjectBase o = obj as ObjectBase;
			if (o != null && !o.Attributes.TryGetValue(name, out value) && name == "AddressEnd")
				value = Number(o, "Address") + Math.Max(Number(o, "Length"), 1) - 1;
			return value == null ? default(T) : (T)To(value, typeof(T));
		}

		public void SetValue(IObjectBase obj, T value)
		{
			((ObjectBase)obj).Attributes[name] = value;
		}

		private static ulong Number(ObjectBase o, string attribute)
		{
			return new DataAccessor<ulong>(attribute).GetValue(o);
		}

		public static object To(object value, Type type)
		{
			if (type.IsInstanceOfType(value))
				return value;
			if (type == typeof(string))
				return Convert.ToString(value, CultureInfo.InvariantCulture);
			string text = value as string;
			ulong number = text == null ? Convert.ToUInt64(value)
				: text.Trim().StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? Convert.ToUInt64(text.Trim().Substring(2), 16)
				: ulong.Parse(text, CultureInfo.InvariantCulture);
			return type.IsEnum ? Enum.ToObject(type, number) : Convert.ChangeType(number, type);
		}
	}

	class KernelGenerator : GeneratorBase<IObjectBase>
	{
		private readonly DataAspect aspect;
		private readonly string name;
		private readonly string[] attributes;

		public KernelGenerator(DataAspect aspect, string name, string[] attributes)
		{
			this.aspect = aspect;
			this.name = name;
			this.attributes = attributes;
		}

		public override IEnumerable<IObjectBase> GenerateMultiple1(int n, IList args)
		{
			List<IObjectBase> result = new List<IObjectBase>();
			for (int i = 0; i < n; i++)
				result.Add(Generate(args.Cast<object>().ToList()));
			return result;
		}

		private IObjectBase Generate(List<object> values)
		{
			ObjectBase obj = new ObjectBase();
			IObjectBase parent = null;
			if (values.Count == 1 && values[0] is ObjectBase)
			{
				foreach (KeyValuePair<string, object> attribute in ((ObjectBase)values[0]).Attributes)
					obj.Attributes[attribute.Key] = attribute.Value;
				values.Clear();
			}
			if (values.Count > attributes.Length && values[0] is IEnumerable<IObjectBase>)
			{
				obj.Attributes["Symbols"] = ((IEnumerable<IObjectBase>)values[0]).ToList();
				values.RemoveAt(0);
			}
			if (name == "torneTec_EIF_Memory" && values.Count == 4 && values[0] is IObjectBase)
			{
				parent = (IObjectBase)values[0];
				values = new List<object> { values[1], values[2], 0u, values[3] };
			}
			for (int i = 0; i < values.Count && i < attributes.Length; i++)
				obj.Attributes[attributes[i]] = values[i];
			if (name == "torneTec_EIF_Memory" && values.Count > 0)
			{
				List<byte> content = ((IEnumerable<byte>)values[1]).ToList();
				obj.Attributes["Content"] = content;
				obj.Attributes["Length"] = (ulong)content.Count;
				obj.Attributes["Flags"] = (uint)(ulong)DataAccessor<ulong>.To(values[2], typeof(ulong));
				DataAccessor<ulong> address = new DataAccessor<ulong>("Address"), end = new DataAccessor<ulong>("AddressEnd");
				if (parent != null && !(bool)values[3] && (address.GetValue(obj) < address.GetValue(parent) || end.GetValue(obj) > end.GetValue(parent)))
					return null;
			}
			aspect.Store(name).Add(new IObjectBase[] { obj }, parent);
			return obj;
		}
	}
}
