/*
 * The part of MTextLoad that starts each piece of an MTEXT from the MTEXT's own settings.
 */
namespace CADImport
{
	public partial class MTextLoad
	{
		/// <summary>
		/// A new piece takes the MTEXT's height, style (with its font and width factor), layer,
		/// colour and paper space, and starts where the piece before ended (X), so that only
		/// the first piece of a line has point.X = 0; the codes that follow may change all that.
		/// </summary>
		private void MakeDefaultCADText()
		{
			vText.SetStyle(mText.style);
			vText.scale = mText.style.widthFactor;
			vText.height = mText.height;
			vText.layer = mText.layer;
			vText.color = mText.color;
			vText.paperSpace = mText.paperSpace;
			vText.point = new SFPoint(X, Y, 0f);
			vText.point1 = vText.point;
		}
	}
}
