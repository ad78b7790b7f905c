/*
 * The simple geometric entities. A circle, an arc and an ellipse are polylines: Loaded makes
 * their outline as vertices in their own plane and then lets CADPolyLine make the box and the
 * dashed points, and moves the centre and angles into world coordinates for drawing them as
 * whole figures. An LW polyline reads its vertices inline. A solid (also a trace) has four
 * corners, a 3D face four world corners with hidden edge flags, and a point is a line from its
 * point to itself.
 */
using System;

namespace CADImport
{
	public class CADCircle : CADPolyLine
	{
		public float radius;

		public CADCircle()
		{
			numberOfParts = CADConst.iDefaultNumberOfCircleParts;
		}

		/// <summary>
		/// The centre: in the entity's own plane while reading, in world coordinates after Loaded.
		/// </summary>
		public SFPoint Point
		{
			get
			{
				return pen.point;
			}
			set
			{
				pen.point = value;
			}
		}

		/// <summary>
		/// The point of the outline at angle A (radians) in the entity's own plane.
		/// </summary>
		protected virtual SFPoint OutlinePoint(double A)
		{
			return new SFPoint((float)(Point.X + radius * Math.Cos(A)), (float)(Point.Y + radius * Math.Sin(A)), Point.Z);
		}

		protected void AddOutlinePoint(double A)
		{
			CADVertex V = new CADVertex();
			V.point = OutlinePoint(A);
			AddEntity(V);
		}

		protected virtual void MakeOutline()
		{
			closed = true;
			for (int I = 0; I < numberOfParts; I++)
				AddOutlinePoint(2 * Math.PI * I / numberOfParts);
		}

		/// <summary>
		/// Turns what the whole-figure drawing reads into world coordinates.
		/// </summary>
		protected virtual void ToWorld()
		{
			CADExtrusion.DoExtrusion(ref pen.point, pen.extrusion);
		}

		public override void ReadProperty(CADConverter AConverter)
		{
			if (AConverter.code == 40)
				radius = AConverter.FloatValue;
			else
				base.ReadProperty(AConverter);
		}

		public override void Loaded(CADConverter AConverter)
		{
			entities.Clear();
			MakeOutline();
			// CADPolyLine.Loaded moves the vertices out of the entity's plane.
			base.Loaded(AConverter);
			if (CADConst.Extruded(pen.extrusion))
				ToWorld();
		}
	}

	public class CADArc : CADCircle
	{
		/// <summary>
		/// Degrees, counter-clockwise from start to end.
		/// </summary>
		public float startAngle, endAngle;

		/// <summary>
		/// From start to end (radians) in numberOfParts steps; a full turn makes a closed outline.
		/// </summary>
		protected void MakeArc(double S, double E)
		{
			if (E <= S)
				E = E + 2 * Math.PI;
			if (E - S >= 2 * Math.PI - CADConst.accuracy)
			{
				base.MakeOutline();
				return;
			}
			closed = false;
			for (int I = 0; I <= numberOfParts; I++)
				AddOutlinePoint(S + (E - S) * I / numberOfParts);
		}

		protected override void MakeOutline()
		{
			MakeArc(CADConst.Radian(startAngle), CADConst.Radian(endAngle));
		}

		private float WorldAngle(float A)
		{
			SFPoint P = new SFPoint((float)Math.Cos(CADConst.Radian(A)), (float)Math.Sin(CADConst.Radian(A)), 0);
			CADExtrusion.DoExtrusion(ref P, pen.extrusion);
			A = CADConst.Degree((float)Math.Atan2(P.Y, P.X));
			return A < 0 ? A + 360 : A;
		}

		/// <summary>
		/// Seen from the world Z axis an arc whose normal points down runs clockwise, so its
		/// world start is the end of the arc.
		/// </summary>
		protected override void ToWorld()
		{
			float S = WorldAngle(startAngle), E = WorldAngle(endAngle);
			base.ToWorld();
			startAngle = pen.extrusion.Z < 0 ? E : S;
			endAngle = pen.extrusion.Z < 0 ? S : E;
		}

		public override void ReadProperty(CADConverter AConverter)
		{
			switch (AConverter.code)
			{
				case 50:
					startAngle = AConverter.FloatValue;
					break;
				case 51:
					endAngle = AConverter.FloatValue;
					break;
				default:
					base.ReadProperty(AConverter);
					break;
			}
		}
	}

	/// <summary>
	/// Point is the world centre and radPt the major axis end relative to it; radius is the
	/// major radius, ratio the minor to major ratio, angle the major axis direction (radians),
	/// and startAngle/endAngle the start and end parameters in degrees (0 and 360 for a whole
	/// ellipse).
	/// </summary>
	public class CADEllipse : CADArc
	{
		public SFPoint radPt;
		public float ratio;
		public float angle;
		private SFPoint center, major;

		public CADEllipse()
		{
			ratio = 1;
			endAngle = 360;
		}

		protected override SFPoint OutlinePoint(double A)
		{
			float C = (float)Math.Cos(A), S = (float)Math.Sin(A) * ratio;
			return new SFPoint(center.X + C * major.X - S * major.Y, center.Y + C * major.Y + S * major.X, center.Z);
		}

		/// <summary>
		/// An ellipse is read in world coordinates already.
		/// </summary>
		protected override void ToWorld()
		{
		}

		public override void ReadProperty(CADConverter AConverter)
		{
			switch (AConverter.code)
			{
				case 11:
					radPt.X = AConverter.FloatValue;
					break;
				case 21:
					radPt.Y = AConverter.FloatValue;
					break;
				case 31:
					radPt.Z = AConverter.FloatValue;
					break;
				case 40:
					ratio = AConverter.FloatValue;
					break;
				case 41:
					startAngle = CADConst.Degree(AConverter.FloatValue);
					break;
				case 42:
					endAngle = CADConst.Degree(AConverter.FloatValue);
					break;
				default:
					base.ReadProperty(AConverter);
					break;
			}
		}

		public override void Loaded(CADConverter AConverter)
		{
			radius = (float)Math.Sqrt(radPt.X * radPt.X + radPt.Y * radPt.Y + radPt.Z * radPt.Z);
			angle = (float)Math.Atan2(radPt.Y, radPt.X);
			if (Math.Abs(endAngle - startAngle) >= 360 - 1e-3f)
			{
				startAngle = 0;
				endAngle = 360;
			}
			// The outline is made in the plane of the normal, which CADPolyLine.Loaded leaves.
			center = Point;
			major = radPt;
			if (CADConst.Extruded(pen.extrusion))
			{
				CADExtrusion.DoPreExtrusion(ref center, pen.extrusion);
				CADExtrusion.DoPreExtrusion(ref major, pen.extrusion);
			}
			base.Loaded(AConverter);
		}
	}

	/// <summary>
	/// Codes 10/20 start a vertex, 30 sets its Z (a spline's control points pass it on), 40/41/42
	/// its widths and bulge; 38 is the Z of all vertices. Codes 47 and 18 are what CADSpline and
	/// CADLeader leave of codes that are theirs alone.
	/// </summary>
	public class CADLWPolyLine : CADPolyLine
	{
		protected float zValue;

		public override void ReadProperty(CADConverter AConverter)
		{
			CADVertex V;
			int C = AConverter.code;
			if (C == 47 || C == 18)
				return;
			if (C == 10)
			{
				V = new CADVertex();
				V.point.X = AConverter.FloatValue;
				V.point.Z = zValue;
				AddEntity(V);
				return;
			}
			if (C == 38)
			{
				zValue = AConverter.FloatValue;
				for (int I = 0; I < entities.Count; I++)
					((CADVertex)entities[I]).point.Z = zValue;
				return;
			}
			if (entities.Count == 0 || (C != 20 && C != 30 && C != 40 && C != 41 && C != 42))
			{
				base.ReadProperty(AConverter);
				return;
			}
			V = Last();
			switch (C)
			{
				case 20:
					V.point.Y = AConverter.FloatValue;
					break;
				case 30:
					V.point.Z = AConverter.FloatValue;
					break;
				case 40:
					V.startWidth = AConverter.FloatValue;
					break;
				case 41:
					V.endWidth = AConverter.FloatValue;
					break;
				case 42:
					V.bulge = AConverter.FloatValue;
					break;
			}
		}
	}

	/// <summary>
	/// Corners point (10), point1 (11), point2 (12) and point3 (13) in the entity's plane; a
	/// missing fourth corner repeats the third. Drawn as the quadrilateral point, point1, point3,
	/// point2.
	/// </summary>
	public class CADSolid : CADPenLine
	{
		public SFPoint point1, point2, point3;
		private bool hasPoint3;

		public override FRect Box
		{
			get
			{
				FRect Result = base.Box;
				CADConst.ExpandFRect(ref Result, point1);
				CADConst.ExpandFRect(ref Result, point2);
				CADConst.ExpandFRect(ref Result, point3);
				AddThick(ref Result);
				return Result;
			}
		}

		public override void ReadProperty(CADConverter AConverter)
		{
			base.ReadProperty(AConverter);
			switch (AConverter.code)
			{
				case 11:
					point1.X = AConverter.FloatValue;
					break;
				case 21:
					point1.Y = AConverter.FloatValue;
					break;
				case 31:
					point1.Z = AConverter.FloatValue;
					break;
				case 12:
					point2.X = AConverter.FloatValue;
					break;
				case 22:
					point2.Y = AConverter.FloatValue;
					break;
				case 32:
					point2.Z = AConverter.FloatValue;
					break;
				case 13:
					point3.X = AConverter.FloatValue;
					hasPoint3 = true;
					break;
				case 23:
					point3.Y = AConverter.FloatValue;
					break;
				case 33:
					point3.Z = AConverter.FloatValue;
					break;
			}
		}

		public override void Loaded(CADConverter AConverter)
		{
			if (!hasPoint3)
				point3 = point2;
			// CADPenLine.Loaded moves point out of the entity's plane.
			base.Loaded(AConverter);
			if (!CADConst.Extruded(extrusion))
				return;
			CADExtrusion.DoExtrusion(ref point1, extrusion);
			CADExtrusion.DoExtrusion(ref point2, extrusion);
			CADExtrusion.DoExtrusion(ref point3, extrusion);
		}
	}

	/// <summary>
	/// Its corners are world points. Flags (70) 1, 2, 4 and 8 hide the edges from point, point1,
	/// point2 and point3 to the next corner.
	/// </summary>
	public class CAD3dFace : CADSolid
	{
		public int flags;

		public override void ReadProperty(CADConverter AConverter)
		{
			base.ReadProperty(AConverter);
			if (AConverter.code == 70)
				flags = AConverter.IntValue;
		}
	}

	/// <summary>
	/// A world point, drawn as a line whose two ends are the point.
	/// </summary>
	public class CADPoint : CADLine
	{
		public override void Loaded(CADConverter AConverter)
		{
			point1 = point;
			base.Loaded(AConverter);
		}
	}
}
