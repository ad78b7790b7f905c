// SKELETON - to be replaced
using System.Drawing;
namespace CADImport
{
	public enum TVAlign { csVABottom, csVACenter, csVATop }
	public class CADText : CADEntity
	{
		public string text = "";
		public TextParse textParse;
		public SFPoint point, point1, startPoint;
		public float height, scale = 1, rotation, obliqueAngle, thickness;
		public bool bold, italic, underline, winFont, insideMText;
		public string fontName = "";
		public TVAlign vAlign;
		public int hAlign;
		public CADStyle style;
		public void SetStyle(CADStyle AStyle) { style = AStyle; }
	}
	public class CADAttdef : CADText { }
	public class CADAttrib : CADText { }
	public class CADInsert : CADGroup
	{
		public CADBlock block;
		public bool enters;
		public CADInsert owner;
		public float angle;
		public SFPoint point, scale = new SFPoint(1, 1, 1), extrusion = new SFPoint(0, 0, 1);
		public CADMatrix matrix;
		public CADLayer RealLayer() { return layer; }
	}
	public class CADMText : CADInsert
	{
		public int align;
		public float lineSpacing, rectWidth, height;
		public string text = "";
		public CADStyle style;
		public SFPoint point1;
		public object resolveConverter;
		public void SetAngle(float AAngle) { angle = AAngle; }
		public void AdjustChildren() { }
	}
	public class CADDimension : CADInsert { }
	public partial class MTextLoad
	{
		private void MakeDefaultCADTest() { }
	}
}
