/*
 * Builds a polyline or mesh from its vertex entities. ReadProperty keeps widths, flags and mesh
 * sizes and hands other codes to an inner pen line. Loaded then works in a fixed order: bulges
 * become arc points, widths become outline points or a global width, a z thickness becomes a
 * two-row mesh, the box is measured, and the drawing points are made. In import mode each segment
 * also becomes a CADLine or CADArc. Count, Entities and Iterate use these instead of the vertices
 * unless the converter treats all arcs as curves.
 */
using System;
using System.Collections;
using System.Drawing;

namespace CADImport{
/****************************** TCADPolyLine *****************************/
	public class CADPolyLine : CADGroup {
		private float startW, endW;
		public bool closed;
		public float globalW;
		protected bool nonZero;
		public ArrayList arrows;
		public int flags;
		public int meshM, meshN;
		private ArrayList polyLineEntities;
		private ArrayList polyFaceVertexIndexes;
		public ArrayList dottedSingPts;
		public ArrayList polyPoints;
		public CADPenLine pen;
		protected int numberOfParts;

		public CADPolyLine() : base() {
			this.arrows = null;
			this.dottedSingPts = new ArrayList();
			this.flags = 0;
			this.globalW = 0;
			this.meshM = 0;
			this.meshN = 0;
			this.pen = new CADPenLine();
			this.polyFaceVertexIndexes = new ArrayList();
			this.polyPoints = new ArrayList();
			this.polyLineEntities = new ArrayList();
		}
		public ArrayList Vertexes{
			get{
				return this.entities;
			}
		}
		public override Color Color{
			get{
				return this.pen.Color;
			}
			set{
				this.pen.Color = value;
			}
		}
		private int GetCount(){
			int result;
			if (this.converter != null && (! this.converter.allArcsAsCurves))
				result = this.polyLineEntities.Count;
			else result = this.entities.Count;
			return result;
		}
		public override ArrayList Entities{
			get{
				ArrayList result;
				if (this.converter != null && (! this.converter.allArcsAsCurves))
					result = this.polyLineEntities;
				else result = this.entities;
				return result;
			}
		}
		public override int Count{
			get{
				return this.GetCount();
			}
		}
		public ArrayList PolyLineEntities{
			get{
				return this.polyLineEntities;
			}
		}
		public ArrayList PolyFaceVertexIndexes{
			get{
				return this.polyFaceVertexIndexes;
			}
		}
		public bool IsMeshMClosed{
			get{
				return this.GetIsMeshMClosed();
			}
		}
		public bool IsMeshNClosed{
			get{
				return this.GetIsMeshNClosed();
			}
		}
		public bool IsPolyFaceMesh{
			get{
				return this.GetIsPolyFaceMesh();
			}
		}
		public sgLines Lines{
			get{
				return this.pen.lines;
			}
		}
		private bool GetIsPolyFaceMesh(){
			bool result;
			// Flags must equal 64 exactly, not just have that bit set, and either the mesh sizes
			// are set or at least two face indexes were read.
			result = this.flags == 64 && (this.meshM > 1 && this.meshN >= 1 || 
				this.polyFaceVertexIndexes.Count >= 2);
			return result;
		}
		private bool GetIsMeshMClosed(){
			return this.closed;
		}
		private bool GetIsMeshNClosed(){
			return ((this.flags & 32) != 0);
		}
		public bool IsPolygonMesh{
			get{
				bool result;
				result = this.meshM > 1 && this.meshN > 1;
				if (this.polyPoints != null)
					result = result && (this.meshM * this.meshN == this.polyPoints.Count);
				return result;
			}
		}
		private void SetBox(CADConverter AConverter){
			int i;
			float d;
			CADEntity E;
			SFPoint p;

			if (CADConst.Extruded(this.pen.extrusion))
				for (i = 0; i < this.entities.Count; i++)
					CADExtrusion.DoExtrusion(ref ((CADVertex)(this.entities[i])).point, this.pen.extrusion);
			for (i = 0; i < this.entities.Count; i++){
				p = ((CADVertex)(this.entities[i])).point;
				this.nonZero = this.nonZero || (p.X != 0) || (p.Y != 0) || (p.Z != 0);
				if (this.nonZero) break;
			}
			this.box = CADConst.BadRect();
			for (i = 0; i < this.entities.Count; i++){
				E = (CADEntity)(this.entities[i]);
				// Vertices with flag 128 carry face indexes rather than a position, so they are
				// left out of the box along with invisible ones.
				if (E.visibility && (((CADVertex)(this.entities[i])).flags != 128))
					CADConst.UnionFRect(ref this.box, E.Box);
			}
			// The outline points of varying widths are made in the entity's plane too, and they
			// widen the box.
			for (i = 0; this.arrows != null && i < this.arrows.Count; i++){
				p = (SFPoint)(this.arrows[i]);
				if (CADConst.Extruded(this.pen.extrusion))
					CADExtrusion.DoExtrusion(ref p, this.pen.extrusion);
				this.arrows[i] = p;
				CADConst.ExpandFRect(ref this.box, p);
			}
			this.pen.AddThick(ref this.box);
			// Global width adds half on each side, e.g. width 4 grows the box by 2 in every
			// direction.
			if (this.globalW != 0){
				d = this.globalW / 2;
				this.box.left = this.box.left - d;
				this.box.top = this.box.top + d;
				this.box.right = this.box.right + d;
				this.box.bottom = this.box.bottom - d;
			}
		}
		public override void ReadProperty(CADConverter AConverter){
			switch (AConverter.code){
				case 40:
					this.startW = AConverter.FloatValue;
					break;
				case 41:
					this.endW = AConverter.FloatValue;
					break;
				case 43:
					this.globalW = AConverter.FloatValue;
					if (this.globalW < CADConst.accuracy)
						this.globalW = 0;
					break;
				case 48:
					this.lineTypeScale = AConverter.FloatValue;
					this.pen.lineTypeScale = this.lineTypeScale;
					break;
				case 70:
					this.flags = AConverter.IntValue;
					this.closed = ((this.flags & 1) != 0);
					break;
				case 71:
					// Codes 71 and 72 set a mesh size only while it is still zero, but 73 and 74
					// always overwrite, so 73 or 74 win in either order.
					if (this.meshM == 0)
						this.meshM = AConverter.IntValue;
					break;
				case 73:
					this.meshM = AConverter.IntValue;
					break;
				case 72:
					if (this.meshN == 0)
						this.meshN = AConverter.IntValue;
					break;
				case 74:
					this.meshN = AConverter.IntValue;
					break;
				case 10:
					this.pen.point.X = AConverter.FloatValue;
					break;
				case 20:
					this.pen.point.Y = AConverter.FloatValue;
					break;
				case 30:
					this.pen.point.Z = AConverter.FloatValue;
					break;
				case 210:
					this.pen.extrusion.X = AConverter.FloatValue;
					break;
				case 220:
					this.pen.extrusion.Y = AConverter.FloatValue;
					break;
				case 230:
					this.pen.extrusion.Z = AConverter.FloatValue;
					break;
				default:
					// Other codes, such as colour, line type and z thickness, go to the inner pen
					// line.
					this.pen.ReadProperty(AConverter);
					break;
			}
		}
		public override void Loaded(CADConverter AConverter){
		
			// The converter is stored first because Count, Entities and DoBulges read it.
			this.converter = AConverter;
			this.box = CADConst.BadRect();
			// While the polyline's own handle is "-1", it takes the pen's handle and paper space
			// flag.
			if (this.handle == "-1"){
				this.handle = this.pen.handle;
				this.paperSpace = this.pen.paperSpace;
			}
			this.pen.SetLines();
			if (this.entities.Count == 0)
				return;
			CADEntity E;
			int index = this.entities.Count - 1;
			E = (CADEntity)(this.entities[index]);
			if (E.srcEnd != null)
				this.srcEnd = E.srcEnd;
			if (this.layer == null)
				this.layer = this.pen.layer;
			if (this.layer == null)
				this.layer = AConverter.LayerByName("0");
			// Order matters: bulges add vertices before the widths and z thickness use them, and
			// SetBox must see the final vertex list.
			this.DoBulges();
			this.DoArrows();
			this.DoZThick();
			this.SetBox(AConverter);
			if (! this.nonZero)
				this.box = CADConst.BadRect();
			this.CreateDottedList();
		}
		private void AddPt(CADVertex V, float Width, float DX, float DY){
			Width = Width / 2;
			SFPoint p;
			// Offsets the vertex by half the width along the left normal (-DY, DX) of the unit
			// direction; a negative width lands on the right side.
			p.X = V.point.X - DY * Width;
			p.Y = V.point.Y + DX * Width;
			p.Z = V.point.Z;
			this.arrows.Add(p);
		}
		private void DoArrows(){
			int i;
			CADVertex V = new CADVertex(), V1;
			float DX = 0, DY = 0, aLen = 0;
			bool sameWidth;

			// If the first vertex has a width and every segment keeps one equal start and end
			// width, that width becomes globalW and no outline points are made, e.g. widths 2, 2,
			// 2 give globalW 2.
			if (this.entities.Count > 0 && ((CADVertex)(this.Vertexes[0])).startWidth > 0){
				sameWidth = true;
				aLen = ((CADVertex)(this.Vertexes[0])).startWidth;
				for (i = 0; i < this.entities.Count - 1; i++){
					V = (CADVertex)(this.Vertexes[i]);
				sameWidth = (V.startWidth == V.endWidth) && (V.startWidth == aLen) && sameWidth;
					aLen = V.startWidth;
					if (! sameWidth) break;
				}
				if (sameWidth){
					this.globalW = V.startWidth;
					return;
				}
			}
			for (i = 0; i < this.entities.Count - 1; i++){
				V = (CADVertex)(this.Vertexes[i]);
				if (V.startWidth == 0 && V.endWidth == 0)
					continue;
				if (this.arrows == null)
					this.arrows = new ArrayList();
				V1 = (CADVertex)(this.Vertexes[i + 1]);
				DX = V1.point.X - V.point.X;
				DY = V1.point.Y - V.point.Y;
				aLen = (float)Math.Sqrt(DX * DX + DY * DY);
				if (aLen == 0)
					continue;
				DX = DX / aLen;
				DY = DY / aLen;
				// Four corners per segment, e.g. (0,0) to (10,0) with start width 2 and end width
				// 0 gives (0,1), (0,-1), (10,0), (10,0).
				this.AddPt(V, V.startWidth, DX, DY);
				this.AddPt(V, - V.startWidth, DX, DY);
				this.AddPt(V1, - V.endWidth, DX, DY);
				this.AddPt(V1, V.endWidth, DX, DY);
			}
		}
		private float Angle(float X, float Y, double X0, double Y0){
			float result;

			result = (float)(Math.Atan2(Y - Y0, X - X0));
			if (result < 0)
				result = (float)(result + Math.PI * 2);
			return result;
		}
		private void DoBulges(){
			int i, j;
			CADVertex V1, V2;
			CADLine L;
			CADArc A;
			float x0, y0;
			float midY, a, b0, da1, da2, dz;
			float scale, midX, dx, dy;
			float start;
			float z;

			// Walks segments from last to first, with one extra segment from the last vertex back
			// to the first when closed. Vertices inserted after index i then never shift the ones
			// still to be visited, and polyLineEntities holds the segments last to first.
			for (i = (this.entities.Count - 2) + Convert.ToInt32(this.closed); i >= 0; i--){
				if (i == this.entities.Count - 1)
					j = 0;
				else j = i + 1;
				V1 = (CADVertex)(this.entities[i]);
				V2 = (CADVertex)(this.entities[j]);
				if (V1.bulge == 0){
					if (this.converter.importMode == ImportMode.imImport){
						L = new CADLine();
						this.converter.OnCreate(L);
						L.point = V1.point;
						L.point1 = V2.point;
						L.Loaded(this.converter);
						this.polyLineEntities.Add(L);
					}
				}else {
					// The bulge times the half chord, turned a quarter, gives the arc's middle
					// point, and the centre lies (1 - bulge²) / (2·bulge) half chords off the
					// midpoint. E.g. (0,0) to (2,0) with bulge 1: middle (1,-1), centre (1,0),
					// radius 1.
					x0 = (V1.point.X + V2.point.X) / 2;
					y0 = (V1.point.Y + V2.point.Y) / 2;
					z = V2.point.Z;
					dz = (V1.point.Z - z) / CADConst.iDefaultNumberOfCircleParts;
					scale = V1.bulge;
					dx = V1.point.X - x0;
					dy = V1.point.Y - y0;
					midX = x0 - scale * dy;
					midY = y0 + scale * dx;
					scale = (1 - scale * scale) / 2 / scale;
					x0 = x0 + scale * dy;
					y0 = y0 - scale * dx;
					dx = midX - x0;
					dy = midY - y0;
					scale = (float)Math.Sqrt(dx * dx + dy * dy);
					da1 = this.Angle(V1.point.X, V1.point.Y, x0, y0);
					da2 = this.Angle(V2.point.X, V2.point.Y, x0, y0);
					if (this.converter.importMode == ImportMode.imImport){
						A = new CADArc();					
						A.pen.lines = this.pen.lines;
						A.Point = new SFPoint(x0, y0, 0);
						A.radius = scale;
						A.startAngle = CADConst.Degree(da2);
						A.endAngle = CADConst.Degree(da1);
						// A positive bulge swaps the angles so the arc starts at V1's angle; in
						// the example start becomes 180 and end 0.
						if (V1.bulge > 0){
							start = A.startAngle;
							A.startAngle = A.endAngle;
							A.endAngle = start;
						}
						A.Loaded(this.converter);
						this.polyLineEntities.Add(A);
					}
					// Unwraps one angle so the sweep goes the bulge's way; in the example da1
					// becomes -pi, and each step is -pi divided by the number of circle parts.
					if (V1.bulge > 0 && da1 > da2)
						da1 = (float)(da1 - Math.PI * 2);
					if (V1.bulge < 0 && da1 < da2)
						da2 = (float)(da2 - Math.PI * 2);
					da1 = (da1 - da2) / CADConst.iDefaultNumberOfCircleParts;
					for (j = 0; j < CADConst.iDefaultNumberOfCircleParts; j++){
						da2 = da2 + da1;
						b0 = (float)Math.Sin(da2);
						a = (float)Math.Cos(da2);
						V1 = new CADVertex();
						V1.point.X = (float)(x0 + scale * a);
						V1.point.Y = (float)(y0 + scale * b0);
						V1.point.Z = z + dz;
						z = z + dz;
						// Each new vertex goes right after V1, so the last one made comes first:
						// the inserted run starts at V1's angle and height and ends one step
						// before V2, the heights made from V2's towards V1's.
						this.entities.Insert(i + 1, V1);
					}
				}
			}
		}
		private void DoZThick(){
			CADVertex V;
			int i;

			if (this.pen.zThick == 0 || this.meshM != 0 || this.meshN != 0)
				return;
			// Copies every vertex, raised by zThick, after the originals, making a 2 by N mesh;
			// e.g. 4 vertices with zThick 5 give 8 vertices and meshN 4.
			this.meshN = this.entities.Count;
			this.meshM = 2;
			for (i = 0; i < this.meshN; i++){
				V = new CADVertex();
				V.point = ((CADVertex)(this.entities[i])).point;
				V.point.Z = V.point.Z + this.pen.zThick;
				this.entities.Add(V);
			}
			this.flags = 32;
			this.closed = false;
		}
		public override bool AddEntity(CADEntity E){
			bool result;
			SFPoint p;

			result = (E is CADVertex);
			if (! result)
				return result;
			this.entities.Add(E);
			p = ((CADVertex)(E)).point;
			this.nonZero = this.nonZero || (p.X != 0) || (p.Y != 0) || (p.Z != 0);
			return result;
		}
		private void GetList(ArrayList aList, CADVertex V, SFPoint P){
			int i;

			for (i = 0; i < this.entities.Count; i++){
				V = (CADVertex)(this.entities[i]);
				// Flag 128 vertices give their four face indexes to polyFaceVertexIndexes; all
				// others give their positions.
				if (V.flags == 128){
					this.polyFaceVertexIndexes.Add(V.polyFaceVertexIndex1);
					this.polyFaceVertexIndexes.Add(V.polyFaceVertexIndex2);
					this.polyFaceVertexIndexes.Add(V.polyFaceVertexIndex3);
					this.polyFaceVertexIndexes.Add(V.polyFaceVertexIndex4);
				}else {
					P = V.point;
					aList.Add(P);
				}
			}
		}
		protected void CreateDottedList(){
			CADVertex V = new CADVertex();
			SFPoint P;
			P = new SFPoint();
			this.dottedSingPts.Clear();
			// For a solid line type the vertex positions are drawn as they are, and polyPoints
			// becomes the same list as dottedSingPts.
			if (this.pen.lines.IsSolid()){
				this.GetList(this.dottedSingPts, V, P);
				if (this.closed && this.dottedSingPts.Count > 0){
					// The first point is repeated to close the outline only when the polyline is
					// not a mesh.
					if (this.meshM <= 1 || this.meshN < 1){
						P = (SFPoint)(this.dottedSingPts[0]);
						this.dottedSingPts.Add(P);
					}
				}
				this.polyPoints = this.dottedSingPts;
				return;
			}
			if (this.polyPoints != null)
				this.polyPoints.Clear();
			this.GetList(this.polyPoints, V, P);
			// Otherwise the positions go to polyPoints and the line type cuts them into dashes,
			// through Curve for circles and splines and through Poly for the rest.
			if (this is CADCircle || this is CADSpline)
				this.pen.lines.Curve(this.polyPoints, this.dottedSingPts, this.closed);
			else 
			this.pen.lines.Poly(this.polyPoints, this.dottedSingPts, this.closed);
		}
		protected CADVertex Last(){
			int id = this.entities.Count - 1;
			return (CADVertex)(this.entities[id]);
		}
		public override bool GetBoxPoints(FPointProc Proc, bool Full){
			bool usePoints;
			int i;

			// The drawn points stand in for the box only when Full is asked, the box is valid and
			// there are at most 8 points; the result says which was used.
			usePoints = Full && (this.box.right >= this.box.left) && (this.dottedSingPts.Count <= 8);
			if (! usePoints)
				base.GetBoxPoints(Proc, Full);
			else for (i = 0; i < this.dottedSingPts.Count; i++)
					Proc.Invoke((SFPoint)(this.dottedSingPts[i]));
			return usePoints;
		}
		public override void Iterate(CADConverter AConverter, CADEntityProc Proc){
			if (! AConverter.allArcsAsCurves){
				for (int i = 0; i < this.polyLineEntities.Count; i++)
					((CADEntity)(this.polyLineEntities[i])).Invoke(AConverter, Proc);
			}
			else base.Iterate(AConverter, Proc);
		}
		public void SetLWeight(int Value){
			this.pen.SetLWeight(Value);
		}
		public void SetLType(CADEntity Value){
			this.pen.SetLType(Value);
		}
	}
}
