/*
 * Holds one vertex position read from group codes 10, 20 and 30 after the base codes, and reports
 * a box whose corners are both that position.
 */
namespace CADImport{
/************************* TCADCustomVertex **************************/
	public class CADCustomVertex : CADEntity {
		public SFPoint point;
		public override FRect Box{
			get{
				return new FRect(){
					TopLeft = this.point,
					BottomRight = this.point
				};
			}
		}
		public override void ReadProperty(CADConverter AConverter){
			base.ReadProperty(AConverter);
			switch (AConverter.code){
				case 10:
					this.point.X = AConverter.FloatValue;
					break;
				case 20:
					this.point.Y = AConverter.FloatValue;
					break;
				case 30:
					this.point.Z = AConverter.FloatValue;
					break;
			}
		}
	}
}
