// Stand-in for the TorneTec.Hbc.Data data kernel: the helper bases and attributes a plug-in builds on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TorneTec.Hbc.Data.Helpers.Generator
{
	public abstract class GeneratorBase<T> : IGenerator<T>
	{
		public abstract IEnumerable<T> GenerateMultiple1(int n, IList args);

		public IEnumerable<T> GenerateMultiple(int n, IList args)
		{
			return GenerateMultiple1(n, args);
		}

		public T Generate(params object[] args)
		{
			return GenerateMultiple1(1, args).FirstOrDefault();
		}

		public U Generate<U>(params object[] args)
		{
			return (U)(object)Generate(args);
		}
	}
}

namespace TorneTec.Hbc.Data.Helpers.Misc
{
	public class Result : IResult
	{
		public static readonly Result Success = new Result(true, "Success");
		public static readonly Result Error = new Result(false, "Error");

		public bool Valid { get; private set; }
		public string Message { get; private set; }

		public Result(bool valid, string message)
		{
			Valid = valid;
			Message = message;
		}
	}
}

namespace TorneTec.Hbc.Data.Helpers.RelationAccessor
{
	using TorneTec.Hbc.Data.Helpers.Misc;

	public class RelationAccessorBase : IRelationAccessor
	{
		public virtual IEnumerable<IObjectBase> TopNodes
		{
			get { return Enumerable.Empty<IObjectBase>(); }
		}

		public virtual IEnumerable<IObjectBase> Children(IObjectBase parent)
		{
			return Enumerable.Empty<IObjectBase>();
		}

		public virtual IResult CanAdd(IEnumerable<IObjectBase> eN, IObjectBase parent, IObjectBase follower)
		{
			return Result.Success;
		}

		public virtual IResult Add(IEnumerable<IObjectBase> eN, IObjectBase parent, IObjectBase follower = null)
		{
			return Result.Error;
		}

		public virtual IResult Add(IObjectBase obj, IObjectBase parent, IObjectBase follower)
		{
			return Result.Error;
		}

		public virtual IResult Remove(IEnumerable<IObjectBase> eN, IObjectBase parent)
		{
			return Result.Error;
		}

		public virtual IResult Remove(IObjectBase obj, IObjectBase parent)
		{
			return Result.Error;
		}
	}

	public class DecoratorRelationAccessor : RelationAccessorBase
	{
		public IRelationAccessor Decorated { get; set; }
	}
}

namespace TorneTec.Hbc.Data.Management
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class GeneratorAttribute : Attribute
	{
		public readonly string Name;
		public GeneratorAttribute(string name) { Name = name; }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class GeneratorProviderAttribute : Attribute
	{
		public readonly string Name;
		public GeneratorProviderAttribute(string name) { Name = name; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RelationAccessorAttribute : Attribute
	{
		public readonly string Name;
		public RelationAccessorAttribute(string name) { Name = name; }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class RelationAccessorProviderAttribute : Attribute
	{
		public readonly string Name;
		public RelationAccessorProviderAttribute(string name) { Name = name; }
	}
}
