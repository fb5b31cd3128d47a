// Stand-in for the TorneTec.Hbc.Data data kernel: the handle container, typed and named slots.
using System;
using System.Collections.Generic;

namespace TorneTec.Hbc.Data
{
	public class Container
	{
		private readonly Dictionary<string, object> slots = new Dictionary<string, object>();
		public readonly string Name;
		public readonly string Description;

		public Container(string name, string description)
		{
			Name = name;
			Description = description;
		}

		public Container Add(object value)
		{
			return Add(value.GetType(), value);
		}

		public Container Add(Type type, object value)
		{
			return Add(type.FullName, value);
		}

		public Container Add(string name, Type type, object value)
		{
			return Add(name, value);
		}

		public Container Add(string name, object value)
		{
			slots[name] = value;
			return this;
		}

		public T Get<T>()
		{
			return Get<T>(typeof(T).FullName);
		}

		public T Get<T>(string name)
		{
			object value;
			return slots.TryGetValue(name, out value) && value is T ? (T)value : default(T);
		}

		public Container Clone()
		{
			Container clone = new Container(Name, Description);
			foreach (KeyValuePair<string, object> slot in slots)
				clone.slots[slot.Key] = slot.Value;
			return clone;
		}
	}
}
