// Stand-in for the TorneTec.Hbc.Data data kernel: the interfaces a plug-in is handed.
using System.Collections;
using System.Collections.Generic;

namespace TorneTec.Hbc.Data
{
	public interface IObjectBase
	{
	}

	public interface IDataAccessor<T>
	{
		T GetValue(IObjectBase obj);
		void SetValue(IObjectBase obj, T value);
	}

	public interface IGenerator<T>
	{
		T Generate(params object[] args);
		U Generate<U>(params object[] args);
		IEnumerable<T> GenerateMultiple(int n, IList args);
		IEnumerable<T> GenerateMultiple1(int n, IList args);
	}

	public interface IRelationAccessor
	{
		IEnumerable<IObjectBase> TopNodes { get; }
		IEnumerable<IObjectBase> Children(IObjectBase parent);
		IResult CanAdd(IEnumerable<IObjectBase> eN, IObjectBase parent, IObjectBase follower);
		IResult Add(IEnumerable<IObjectBase> eN, IObjectBase parent, IObjectBase follower = null);
		IResult Add(IObjectBase obj, IObjectBase parent, IObjectBase follower);
		IResult Remove(IEnumerable<IObjectBase> eN, IObjectBase parent);
		IResult Remove(IObjectBase obj, IObjectBase parent);
	}

	public interface IResult
	{
		bool Valid { get; }
		string Message { get; }
	}

	public interface IInitializationInfo
	{
		Access Access { get; }
	}
}
