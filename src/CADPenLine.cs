/*
 * Adds a line type, a point, an extrusion direction, a lineweight and a z thickness to a pen
 * entity, all read from group codes. Loaded moves the point by the extrusion. SetLines picks the
 * line type, falling back to the layer's and then the standard one. AddThick widens bounding boxes
 * by half the lineweight.
 */
namespace CADImport{
/************************* TCADPenLine **************************/
	public class CADPenLine : CADPenEntity {
		// A missing 210/220/230 means the world Z axis.
		public SFPoint extrusion = new SFPoint(0, 0, 1);
		public sgLines lines;
		public SFPoint point;
		public float thickness;
		public float zThick;
		public override float Thickness{
			get{
				return this.thickness;
			}
		}
		public sgLines Lines{
			get{
				return this.lines;
			}
			set{
				this.SetFLines(value);
			}
		}
		public void SetLines(){
			// Only when no line type came from code 6 or SetLType does it take the layer's line
			// type and then the standard one, so lines is never null after this.
			if (this.lines == null){
				if (this.layer != null)
					this.lines = this.layer.lines;
				if (this.lines == null)
					this.lines = CADConst.StdLines;
			}
			this.lines.Check();
		}
		private void SetFLines(sgLines Value){
			this.lines = new sgLines();
			this.lines.Assign(Value);
		}
		public void AddThick(ref FRect R){
			float d;
			if (this.thickness <= 0)
				return;
			// Half the width goes on each side, e.g. thickness 0.5 widens a box spanning 0..10 in
			// X to -0.25..10.25.
			d = this.thickness / 2;
			R.left = R.left - d;
			R.top = R.top + d;
			R.right = R.right + d;
			R.bottom = R.bottom - d;
		}
		public override FRect Box{
			get{
				return new FRect(this.point.X, this.point.Y, this.point.Z, this.point.X, this.point.Y, this.point.Z);
			}
		}
		public override void Loaded(CADConverter AConverter){
			if (CADConst.Extruded(this.extrusion))
				CADExtrusion.DoExtrusion(ref this.point, this.extrusion);
		}
		public override void ReadProperty(CADConverter AConverter){
			base.ReadProperty(AConverter);
			switch (AConverter.code){
				case 6:
					this.lines = AConverter.LinesByName(AConverter.fValue);
					break;
				case 10:
					this.point.X = AConverter.FloatValue;
					break;
				case 20:
					this.point.Y = AConverter.FloatValue;
					break;
				case 30:
					this.point.Z = AConverter.FloatValue;
					break;
				case 39:
					this.zThick = AConverter.FloatValue;
					break;
				case 210:
					this.extrusion.X = AConverter.FloatValue;
					break;
				case 220:
					this.extrusion.Y = AConverter.FloatValue;
					break;
				case 230:
					this.extrusion.Z = AConverter.FloatValue;
					break;
				// Lineweight comes in hundredths, so 50 becomes 0.5; code 39 above is kept apart
				// as zThick.
				case 370:
					this.thickness = AConverter.FloatValue / 100;
					break;
			}
		}
		public void SetLWeight(int Value){
			// Applies only when no code 370 was read, so the entity's own lineweight wins over the
			// value passed in.
			if (this.thickness == 0)
				this.thickness = Value / 100f;
		}
		public void SetLType(CADEntity Value){
			if (Value == null)
				this.lines = CADConst.StdLines;
			else if (Value is CADLineType)
				this.lines = ((CADLineType)(Value)).lines;
		}
		public override void AssignEntity(CADEntity Source){
			CADPenLine V;
			base.AssignEntity(Source);
			if (Source is CADPenLine){
				V = (CADPenLine)Source;
				this.extrusion = V.extrusion;
				this.lines = V.lines;
				this.point = V.point;
				this.thickness = V.thickness;
				this.zThick = V.zThick;
			}
		}
	}
}
