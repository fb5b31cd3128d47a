// Stand-in for the TorneTec.Hbc.Data data kernel: the relation stores and the views built over relations.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorneTec.Hbc.Data.Helpers.Misc;
using TorneTec.Hbc.Data.Helpers.RelationAccessor;

namespace TorneTec.Hbc.Data
{
	class Forest : RelationAccessorBase
	{
		private readonly List<IObjectBase> top = new List<IObjectBase>();
		private readonly Dictionary<IObjectBase, List<IObjectBase>> children = new Dictionary<IObjectBase, List<IObjectBase>>();
		private readonly Dictionary<IObjectBase, IObjectBase> parents = new Dictionary<IObjectBase, IObjectBase>();

		private List<IObjectBase> List(IObjectBase parent)
		{
			if (parent == null)
				return top;
			if (!children.ContainsKey(parent))
				children[parent] = new List<IObjectBase>();
			return children[parent];
		}

		public override IEnumerable<IObjectBase> TopNodes
		{
			get { return top.ToList(); }
		}

		public override IEnumerable<IObjectBase> Children(IObjectBase parent)
		{
			return List(parent).ToList();
		}

		public override IResult Add(IEnumerable<IObjectBase> eN, IObjectBase parent, IObjectBase follower = null)
		{
			foreach (IObjectBase obj in eN.Where(o => o != null).ToList())
			{
				Remove(obj, null);
				List<IObjectBase> list = List(parent);
				int index = follower == null ? -1 : list.IndexOf(follower);
				list.Insert(index < 0 ? list.Count : index, obj);
				parents[obj] = parent;
			}
			return Result.Success;
		}

		public override IResult Add(IObjectBase obj, IObjectBase parent, IObjectBase follower)
		{
			return Add(new[] { obj }, parent, follower);
		}

		public override IResult Remove(IObjectBase obj, IObjectBase parent)
		{
			IObjectBase current;
			if (parents.TryGetValue(obj, out current))
			{
				List(current).Remove(obj);
				parents.Remove(obj);
			}
			return Result.Success;
		}

		public IRelationAccessor Inverse()
		{
			return new View(() => parents.Keys.Where(o => List(o).Count == 0).ToList(),
				o => parents.ContainsKey(o) && parents[o] != null ? new[] { parents[o] } : new IObjectBase[0]);
		}
	}

	class View : RelationAccessorBase
	{
		private readonly Func<IEnumerable<IObjectBase>> topNodes;
		private readonly Func<IObjectBase, IEnumerable<IObjectBase>> children;

		public View(Func<IEnumerable<IObjectBase>> topNodes, Func<IObjectBase, IEnumerable<IObjectBase>> children)
		{
			this.topNodes = topNodes;
			this.children = children;
		}

		public override IEnumerable<IObjectBase> TopNodes
		{
			get { return topNodes(); }
		}

		public override IEnumerable<IObjectBase> Children(IObjectBase parent)
		{
			return children(parent);
		}

		private static readonly DataAccessor<ulong> address = new DataAccessor<ulong>("Address");
		private static readonly DataAccessor<ulong> end = new DataAccessor<ulong>("AddressEnd");
		private static readonly View empty = new View(() => new IObjectBase[0], o => new IObjectBase[0]);

		private static bool Overlap(IObjectBase a, IObjectBase b)
		{
			return address.GetValue(a) <= end.GetValue(b) && address.GetValue(b) <= end.GetValue(a);
		}

		public static IRelationAccessor TopNodesOf(IList args)
		{
			IObjectBase obj = args[1] as IObjectBase;
			IRelationAccessor rel = (IRelationAccessor)args[2] ?? empty;
			return new View(() => obj == null ? rel.TopNodes : rel.Children(obj), rel.Children);
		}

		public static IRelationAccessor Nameable(IList args)
		{
			IRelationAccessor rel = ((Container)args[0]).Get<IRelationAccessor>("torneTec_EIF_Nameable") ?? empty;
			DataAccessor<string> name = new DataAccessor<string>("Name");
			Func<IEnumerable<IObjectBase>, IEnumerable<IObjectBase>> all = null;
			all = nodes => nodes.SelectMany(n => new[] { n }.Concat(all(rel.Children(n))));
			return new View(() => all(rel.TopNodes).Where(n => name.GetValue(n) == (string)args[1]).ToList(), rel.Children);
		}

		public static IRelationAccessor Segmentable(IList args)
		{
			Container handle = (Container)args[0];
			IRelationAccessor source = (args[1] as IRelationAccessor) ?? handle.Get<IRelationAccessor>("torneTec_EIF_Segmentable") ?? empty;
			IRelationAccessor slave = handle.Get<IRelationAccessor>("torneTec_EIF_Segmentable_Slave") ?? empty;
			Func<ulong, ulong, List<IObjectBase>, IObjectBase> concatenate = args[args.Count == 5 ? 3 : 1] as Func<ulong, ulong, List<IObjectBase>, IObjectBase>;
			Func<IObjectBase, IObjectBase, IEnumerable<IObjectBase>> conflict = args[1] as Func<IObjectBase, IObjectBase, IEnumerable<IObjectBase>>;

			if (args.Count == 5)
				return new View(() => Runs(source.TopNodes, concatenate), source.Children);
			if (args[1] is ulong)
				return new View(() => source.TopNodes.Where(n => address.GetValue(n) <= (ulong)args[1] && (ulong)args[1] <= end.GetValue(n)).ToList(), source.Children);
			if (concatenate != null)
			{
				bool first = ((string)args[2]).Split(',').Contains("First");
				return new View(() => Runs(source.TopNodes, concatenate),
					o => source.Children(o).SelectMany(c => slave.TopNodes.Where(s => Overlap(s, c)).Take(first ? 1 : int.MaxValue)).ToList());
			}
			if (conflict != null)
				return new View(() =>
				{
					List<IObjectBase> nodes = source.TopNodes.ToList();
					List<IObjectBase> result = nodes.Where(a => !nodes.Any(b => b != a && Overlap(a, b))).ToList();
					for (int i = 0; i < nodes.Count; i++)
						for (int j = i + 1; j < nodes.Count; j++)
							if (Overlap(nodes[i], nodes[j]))
								result.AddRange(conflict(nodes[i], nodes[j]));
					return result;
				}, source.Children);

			ulong include = Convert.ToUInt64(args[2]), exclude = Convert.ToUInt64(args[3]);
			DataAccessor<ulong> flags = new DataAccessor<ulong>("Flags");
			Func<IEnumerable<IObjectBase>, IEnumerable<IObjectBase>> select = nodes => nodes.Where(n => (flags.GetValue(n) & include) == include && (flags.GetValue(n) & exclude) == 0).ToList();
			return new View(() => select(source.TopNodes), o => select(source.Children(o)));
		}

		private static IEnumerable<IObjectBase> Runs(IEnumerable<IObjectBase> nodes, Func<ulong, ulong, List<IObjectBase>, IObjectBase> concatenate)
		{
			List<List<IObjectBase>> runs = new List<List<IObjectBase>>();
			foreach (IObjectBase node in nodes.OrderBy(n => address.GetValue(n)).ToList())
			{
				if (runs.Count == 0 || address.GetValue(node) > runs.Last().Max(n => end.GetValue(n)) + 1)
					runs.Add(new List<IObjectBase>());
				runs.Last().Add(node);
			}
			return runs.Select(run => concatenate(address.GetValue(run[0]), run.Max(n => end.GetValue(n)), run)).Where(o => o != null).ToList();
		}
	}
}
