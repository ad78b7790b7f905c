/*
 * An entity that holds other entities. A complex group (a section, table or block) is walked
 * through its children; a polyline is passed on whole unless the converter asks for its pieces.
 * Loaded makes the box from the children's boxes.
 */
using System.Collections;

namespace CADImport
{
	public class CADGroup : CADEntity
	{
		public ArrayList entities;

		public CADGroup()
		{
			entities = new ArrayList();
		}

		public virtual ArrayList Entities
		{
			get
			{
				return entities;
			}
		}

		public virtual int Count
		{
			get
			{
				return entities.Count;
			}
		}

		public virtual bool AddEntity(CADEntity E)
		{
			entities.Add(E);
			return true;
		}

		public virtual void Iterate(CADConverter AConverter, CADEntityProc Proc)
		{
			for (int I = 0; I < Entities.Count; I++)
				((CADEntity)Entities[I]).Invoke(AConverter, Proc);
		}

		public override void Invoke(CADConverter AConverter, CADEntityProc Proc)
		{
			if (complex || !AConverter.allArcsAsCurves)
				Iterate(AConverter, Proc);
			else
				base.Invoke(AConverter, Proc);
		}

		public override void Loaded(CADConverter AConverter)
		{
			base.Loaded(AConverter);
			box = CADConst.BadRect();
			for (int I = 0; I < entities.Count; I++)
				CADConst.UnionFRect(ref box, ((CADEntity)entities[I]).Box);
		}
	}
}
