/*
 * Draws a straight segment between point and point1. On load it builds the points to draw: both
 * ends for a solid line type, or dash pieces cut by the line type. During import, IsInvoke clips a
 * line that lies partly in the viewport, after saving the old endpoints and iteration parameters,
 * and Invoke restores them afterwards.
 */
using System.Collections;

namespace CADImport{
/****************************** TCADLine *****************************/
	public class CADLine : CADPenLine {
		public ArrayList dottedSingPts;
		public SFPoint point1;
		private bool pointChanged;
		private CADIterate prevCADIterate;
		private SFPoint prevPoint, prevPoint1;
		public CADLine() : base() {
			this.dottedSingPts = new ArrayList();
			this.pointChanged = false;
			this.prevCADIterate = new CADIterate();
		}
		public override FRect Box{
			get{
				FRect result;
				result = base.Box;
				CADConst.ExpandFRect(ref result, this.point1);
				this.AddThick(ref result);
				return result;
			}
		}
		public override void Invoke(CADConverter AConverter, CADEntityProc Proc){
			try{
				base.Invoke(AConverter, Proc);
			} finally {
				// Runs in finally so the endpoints and fParams come back even if drawing throws;
				// without it the clipped points would stay on the entity.
				if (this.pointChanged){
					AConverter.fParams = (CADIterate)(this.prevCADIterate.Clone());
					this.point = this.prevPoint;
					this.point1 = this.prevPoint1;
					this.pointChanged = false;
				}
			}
		}
		public override bool GetBoxPoints(FPointProc Proc, bool Full){
			Proc.Invoke(this.point);
			Proc.Invoke(this.point1);
			return true;
		}
		public override void Loaded(CADConverter AConverter){
			SFPoint[] pts;
			if (this.layer == null)
				this.layer = AConverter.LayerByName("0");
			this.SetLines();
			if (this.lines.IsSolid()){
				pts = new SFPoint[2]{this.point, this.point1};
				CADConst.GetSinglePts(pts, this.dottedSingPts);
			}else {
				this.dottedSingPts.Clear();
				this.lines.Line(this.point, this.point1, this.dottedSingPts);
			}
		}
		public override void ReadProperty(CADConverter AConverter){
			base.ReadProperty(AConverter);
			switch (AConverter.code){
				case 11:
					this.point1.X = AConverter.FloatValue;
					break;
				case 21:
					this.point1.Y = AConverter.FloatValue;
					break;
				case 31:
					this.point1.Z = AConverter.FloatValue;
					break;
			}
		}
		public override bool IsInvoke(CADConverter AConverter){
			bool result;
			result = base.IsInvoke(AConverter);
			if (AConverter.importMode == ImportMode.imImport && ! result && 
				CADConst.IntersectRects(this.Box, AConverter.viewPortRect, AConverter.fParams.matrix) == 0){
				this.prevPoint = this.point;
				this.prevPoint1 = this.point1;
				if (! CADConst.GetLineInViewPort(ref this.point, ref this.point1, AConverter.viewPortRect, AConverter.fParams.matrix)){
					// No part lies in the viewport, so the endpoints are put back and the line
					// stays skipped.
					this.point = this.prevPoint;
					this.point1 = this.prevPoint1;
					return result;
				} 
				this.pointChanged = true;
				this.prevCADIterate = (CADIterate)(AConverter.fParams.Clone());
				// The clipped endpoints are used with an identity matrix until Invoke restores the
				// saved parameters.
				AConverter.fParams.matrix.IdentityMat();
				result = true;
			}
			return result;
		}
	}
}
