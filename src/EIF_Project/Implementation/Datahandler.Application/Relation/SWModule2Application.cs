/*
 * Relation accessor that reads from the "torneTec_EIF_SWModule" relation, found in the handle or
 * through the data aspect. It answers add checks through Function.SWModule.CanAdd with its stored
 * handle and flags. It is built only from a (Container, Container) argument list and sets itself
 * as its own decorated accessor. Reads return a shared empty list when no module relation can be
 * found.
 */
using System;

using TorneTec.Hbc.Data.Helpers.RelationAccessor;
using TorneTec.Hbc.Data.Helpers.Misc;

using System.Collections;
using System.Collections.Generic;


using TorneTec.Hbc.Data;
using torneTec.EIF.XmlImporter;

using torneTec.EIF.Action;
using torneTec.EIF.Tools;
using torneTec.EIF.Dataobject.Definitions.SWModule;
using torneTec.EIF.Datahandler.Application;



namespace torneTec.EIF.Datahandler.Application.Relation
{
	public class SWModule2Application : DecoratorRelationAccessor
	{
		/// <summary>
		/// Shared list returned whenever the module relation cannot be found.
		/// </summary>
		private static List<IObjectBase> EmptyList = new List<IObjectBase>(0);
		private Container Handle = null;
		private Container Flags = null;

		private Type[][] ArgumentSchema = new Type[][] { new Type[] { typeof(Container), typeof(Container) } };

		public SWModule2Application(IList args)
		{
			int match = ArgumentParser.CheckArgumentSchema(args, this.ArgumentSchema);
			if (0 != match)
				throw new System.NotSupportedException();

			this.InitMembers((Container)args[0], (Container)args[1]);
		}

		private void InitMembers(Container Handle, Container Flags)
		{
			this.Handle = Handle;
			this.Flags = Flags;

			Decorated = this;		// using decorator pattern
		}

		#region Implementation of IForest

		public override IEnumerable<IObjectBase> TopNodes
		{
			get
			{
				// The relation is looked up again on each read, so a changed entry in the handle
				// is seen on the next call.
				Access access = Handle.Get<Access>();
				IRelationAccessor iRel = Handle.Get<IRelationAccessor>("torneTec_EIF_SWModule")
				                         ?? access.DataAspect.GetRelationAccessor("torneTec_EIF_SWModule", Handle);

				return iRel == null
				       	? EmptyList
				       	: iRel.TopNodes;
			}
		}

		public override IEnumerable<IObjectBase> Children(IObjectBase t)
		{
			Access access = Handle.Get<Access>();
			IRelationAccessor iRel = Handle.Get<IRelationAccessor>("torneTec_EIF_SWModule") 
				?? access.DataAspect.GetRelationAccessor("torneTec_EIF_SWModule", Handle);

			return iRel == null
				? EmptyList
				: iRel.Children(t);
		}

		#endregion

		public override IResult CanAdd(IEnumerable<IObjectBase> eN, IObjectBase parent, IObjectBase follower)
		{
			// follower is not passed on, so the check rests only on the handle, the new objects,
			// the parent and the flags.
			return Function.SWModule.CanAdd(this.Handle, eN, parent, this.Flags);	
		}

		public IResult Add(IObjectBase obj, IObjectBase parent, IObjectBase follower)
		{
			return Decorated.Add(obj, parent, follower); 
		}

		public override IResult Add(IEnumerable<IObjectBase> eN, IObjectBase parent, IObjectBase follower)
		{
			IResult result = CanAdd(eN, parent, follower);
			// A failing CanAdd result is returned unchanged.
			if (Result.Success != result)
				return result;

			return Result.Error;
		}

		public IResult Remove(IObjectBase obj, IObjectBase parent)
		{
			return Decorated.Remove(obj, parent);
		}

		public override IResult Remove(IEnumerable<IObjectBase> eN, IObjectBase parent)
		{
			// Every object is tried even after a failure, and the result is Error if at least one
			// removal did not return Success.
			IResult todo = Result.Success;
			foreach (IObjectBase obj in eN)
			{
				if (Result.Success != this.Remove(obj, parent))
					todo = Result.Error;
			}

			return todo;
		}

	}
}
