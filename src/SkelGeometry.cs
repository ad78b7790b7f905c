// SKELETON - to be replaced
using System.Drawing;
namespace CADImport
{
	public class CADCircle : CADPolyLine
	{
		public float radius;
		public SFPoint Point { get { return pen.point; } set { pen.point = value; } }
	}
	public class CADArc : CADCircle
	{
		public float startAngle, endAngle;
	}
	public class CADEllipse : CADArc
	{
		public SFPoint radPt;
		public float ratio;
		public float angle;
	}
	public class CADLWPolyLine : CADPolyLine
	{
		protected float zValue;
	}
	public class CADSolid : CADPenLine
	{
		public SFPoint point1, point2, point3;
	}
	public class CAD3dFace : CADSolid
	{
		public int flags;
	}
	public class CADPoint : CADLine
	{
	}
}
