/*
 * Base for handlers that attach objects to a relation under one parent object, or at top level
 * when there is none. ObjectBaseSet must run first: it takes the Access, the relation accessor and
 * the generator from the handle and copies the current children. Add and CreateHandle depend on
 * those fields.
 */
using System.Collections.Generic;
using TorneTec.Hbc.Data;
using torneTec.EIF.Dataobject.Definitions;

namespace torneTec.EIF.Datahandler.Palladion
{
	public class Datahandler : iDatahandler
	{
		protected Container handle;
		protected Access access;
		protected IObjectBase iObjectBase;
		protected IRelationAccessor iRel;
		protected IGenerator<IObjectBase> iGen;
		protected List<IObjectBase> iChildren;

		/// <summary>
		/// An argument that is not an IObjectBase becomes null, which ObjectBaseSet treats as the
		/// top level.
		/// </summary>
		public Datahandler(object baseObject)
		{
			iObjectBase = baseObject as IObjectBase;
		}

		public virtual bool ObjectBaseSet(Container handle, Container flags)
		{
			this.handle = handle;
			access = handle.Get<Access>();
			if (access == null)
				return false;

			// The runtime type name is used, so a subclass named Segment resolves
			// "torneTec_EIF_Segment". Entries in the handle take precedence over a DataAspect
			// lookup.
			string name = "torneTec_EIF_" + GetType().Name;
			iRel = handle.Get<IRelationAccessor>(name) ?? access.DataAspect.GetRelationAccessor(name, handle);
			iGen = handle.Get<IGenerator<IObjectBase>>(name) ?? access.DataAspect.GetGenerator<IObjectBase>(name);
			// The children are a snapshot list. It is empty when no relation was found.
			iChildren = new List<IObjectBase>(iRel == null ? new IObjectBase[0] : null == iObjectBase ? iRel.TopNodes : iRel.Children(iObjectBase));
			return true;
		}

		/// <summary>
		/// The relation changes only on success, but a result container is returned either way.
		/// </summary>
		protected Container Add(bool success, IObjectBase obj, Container flags)
		{
			if (success)
				iRel.Add(new[] { obj }, iObjectBase);
			return CreateHandle(success, obj, flags);
		}

		protected Container CreateHandle(bool success, IObjectBase obj, Container flags)
		{
			return handle.Clone().Add("Success", success).Add(typeof(IObjectBase), obj);
		}
	}
}
