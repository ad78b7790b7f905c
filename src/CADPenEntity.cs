/*
 * Keeps an entity's drawing colour in a Pen that starts at the by-layer colour, and fills it from
 * the colour number under group code 62 after the base class has read the common codes.
 */
using System.Drawing;

namespace CADImport{
/************************* TCADPenEntity **************************/
	public class CADPenEntity : CADEntity {
		private System.Drawing.Pen pen;
		public CADPenEntity(){
			this.pen = new Pen(CADConst.clByLayer);
		}
		public override Color Color{
			get{
				return this.pen.Color;
			}
			set{
				this.pen.Color = value;
			}
		}
		public Pen Pen{
			get{
				return this.pen;
			}
			set{
				this.pen = value;
			}
		}
		public override void ReadProperty(CADConverter AConverter){
			base.ReadProperty(AConverter);
			if (AConverter.code != 62)
				return;
			this.pen.Color = CADConverter.IntToColor(AConverter.IntValue);
		}
		public override void AssignEntity(CADEntity Source){
			CADPenEntity V;
			base.AssignEntity(Source);
			if (Source is CADPenEntity){
				V = (CADPenEntity)Source;
				// The copy gets a Pen of its own, so a later colour change through either entity
				// leaves the other as it is.
				this.pen = (Pen)V.pen.Clone();
			}
		}
	}
}
