/*
 * Single-line texts: TEXT, the attribute texts ATTDEF and ATTRIB, and the pieces that MTextLoad
 * lays an MTEXT out in. Loaded works out startPoint, the top-left corner of the string as
 * CADImage.DrawText draws it (Graphics.DrawString at that point), from the alignment point, the
 * alignment and the rotation, and the box that the string covers.
 */
using System;
using System.Collections;
using System.Drawing;

namespace CADImport
{
	/// <summary>
	/// Vertical alignment of a text. csVABottom also stands for the baseline, the DXF default.
	/// </summary>
	public enum TVAlign
	{
		csVABottom,
		csVACenter,
		csVATop
	}

	public class CADText : CADEntity
	{
		private const float measureHeight = 100;
		public string text;
		public TextParse textParse;
		/// <summary>
		/// 10/20/30 and 11/21/31. A TEXT sits on point when it is left aligned on the baseline and
		/// on point1 otherwise. A piece of an MTEXT has the top-left corner of its string at
		/// point1; MTextLoad marks the piece that starts a line with point.X = 0.
		/// </summary>
		public SFPoint point;
		public SFPoint point1;
		public SFPoint startPoint;
		public float height;
		public float scale;
		/// <summary>
		/// Degrees, counter-clockwise.
		/// </summary>
		public float rotation;
		public float obliqueAngle;
		public float thickness;
		public bool bold;
		public bool italic;
		public bool underline;
		public bool winFont;
		public bool insideMText;
		public string fontName;
		public TVAlign vAlign;
		/// <summary>
		/// DXF code 72: 0 left, 1 center, 2 right, 3 aligned, 4 middle, 5 fit.
		/// </summary>
		public int hAlign;
		public CADStyle style;
		private bool codes;

		public CADText()
		{
			text = "";
			scale = 1;
			fontName = "";
		}

		/// <summary>
		/// The font comes with the style; a shape (.shx) font is drawn in Arial.
		/// </summary>
		public void SetStyle(CADStyle AStyle)
		{
			style = AStyle;
			if (style == null)
				return;
			fontName = style.fontName;
			winFont = fontName != "" && style.primaryFont.ToLower().IndexOf(".shx") == -1;
		}

		/// <summary>
		/// Percent codes become characters; %%u and %%c become the MTEXT codes \L and \U+2205,
		/// which Loaded hands to TextParsing.
		/// </summary>
		protected void SetText(string AValue)
		{
			text = CADConst.SetTextStr(AValue);
			codes = text != AValue && text.IndexOf('\\') != -1;
		}

		private static TVAlign VAlign(int AValue)
		{
			switch (AValue)
			{
				case 2:
					return TVAlign.csVACenter;
				case 3:
					return TVAlign.csVATop;
				default:
					return TVAlign.csVABottom;
			}
		}

		public override void ReadProperty(CADConverter AConverter)
		{
			switch (AConverter.code)
			{
				case 1:
					SetText(AConverter.fValue);
					break;
				case 7:
					SetStyle(AConverter.StyleByName(AConverter.fValue));
					break;
				case 10:
					point.X = AConverter.FloatValue;
					break;
				case 20:
					point.Y = AConverter.FloatValue;
					break;
				case 30:
					point.Z = AConverter.FloatValue;
					break;
				case 11:
					point1.X = AConverter.FloatValue;
					break;
				case 21:
					point1.Y = AConverter.FloatValue;
					break;
				case 31:
					point1.Z = AConverter.FloatValue;
					break;
				case 39:
					thickness = AConverter.FloatValue;
					break;
				case 40:
					height = AConverter.FloatValue;
					break;
				case 41:
					scale = AConverter.FloatValue;
					break;
				case 50:
					rotation = AConverter.FloatValue;
					break;
				case 51:
					obliqueAngle = AConverter.FloatValue;
					break;
				case 72:
					hAlign = AConverter.IntValue;
					break;
				case 73:
					vAlign = VAlign(AConverter.IntValue);
					break;
				default:
					base.ReadProperty(AConverter);
					break;
			}
		}

		/// <summary>
		/// ATTRIB and ATTDEF: bit 1 of code 70 hides the attribute, 73 is the field length and 74,
		/// not 73, the vertical alignment. True when the code was one of these.
		/// </summary>
		protected bool ReadAttribute(CADConverter AConverter)
		{
			switch (AConverter.code)
			{
				case 70:
					visibility = (AConverter.IntValue & 1) == 0;
					return true;
				case 73:
					return true;
				case 74:
					vAlign = VAlign(AConverter.IntValue);
					return true;
			}
			return false;
		}

		/// <summary>
		/// Works with a null converter, as MTextLoad may call it for its pieces.
		/// </summary>
		public override void Loaded(CADConverter AConverter)
		{
			base.Loaded(AConverter);
			if (style == null && converter != null)
				SetStyle(converter.StyleByName(CADConst.sTextStyleStandardName));
			if (codes)
				ParseCodes();
			SizeF Size = TextSize();
			SFPoint Anchor = point1;
			float Angle = rotation;
			float DX = 0;
			float DY = 0;
			if (!insideMText)
			{
				// DY: from the alignment point up to the top of the string, whose capitals
				// start winTextYOffsetFactor * height below the top.
				float Top = height * (1 + CADConst.winTextYOffsetFactor);
				if (hAlign == 3 || hAlign == 5)
				{
					Anchor = point;
					if (point1.X != point.X || point1.Y != point.Y)
						Angle = CADConst.Degree((float)Math.Atan2(point1.Y - point.Y, point1.X - point.X));
				}
				else if (hAlign == 0 && vAlign == TVAlign.csVABottom)
					Anchor = point;
				if (hAlign == 1 || hAlign == 4)
					DX = -Size.Width / 2;
				else if (hAlign == 2)
					DX = -Size.Width;
				if (hAlign == 4 || vAlign == TVAlign.csVACenter)
					DY = Top - height / 2;
				else if (vAlign == TVAlign.csVATop)
					DY = Top - height;
				else
					DY = Top;
			}
			startPoint = Corner(Anchor, Angle, DX, DY);
			box = CADConst.BadRect();
			CADConst.ExpandFRect(ref box, startPoint);
			CADConst.ExpandFRect(ref box, Corner(Anchor, Angle, DX + Size.Width, DY));
			CADConst.ExpandFRect(ref box, Corner(Anchor, Angle, DX, DY - Size.Height));
			CADConst.ExpandFRect(ref box, Corner(Anchor, Angle, DX + Size.Width, DY - Size.Height));
		}

		private static SFPoint Corner(SFPoint AAnchor, float AAngle, float DX, float DY)
		{
			SFPoint Result = CADConst.RotateFPoint(new SFPoint(DX, DY, 0), AAngle);
			Result.X += AAnchor.X;
			Result.Y += AAnchor.Y;
			Result.Z = AAnchor.Z;
			return Result;
		}

		/// <summary>
		/// Width and height of the string, measured with the font DrawText uses. GDI+ measures in
		/// whole pixels, which for a font of a few points is far off, so the string is measured
		/// at measureHeight and the size scaled down.
		/// </summary>
		private SizeF TextSize()
		{
			float H = Math.Abs(height);
			if (text == "")
				return new SizeF(0, CADConst.winTextHeightFactor * H);
			CADText Sample = new CADText();
			Sample.text = text;
			Sample.fontName = fontName;
			Sample.winFont = winFont;
			Sample.height = measureHeight;
			SizeF Result = CADImage.TextSize(Sample);
			return new SizeF(Result.Width * H / measureHeight, Result.Height * H / measureHeight);
		}

		/// <summary>
		/// Runs TextParsing over the text, piece by piece, and keeps the plain characters with
		/// what the codes set (underline, font).
		/// </summary>
		private void ParseCodes()
		{
			string S = text;
			string Result = "";
			int I = 0;
			int Start;
			ArrayList Levels = new ArrayList();
			CADBlock Block = new CADBlock();
			codes = false;
			while (I < S.Length)
			{
				Start = I;
				new TextParsing(this).Parse(S, ref I, Levels, Block);
				Result += text;
				if (I <= Start)
					break;
			}
			text = Result;
		}
	}

	/// <summary>
	/// An attribute of an insert; code 1 is its value.
	/// </summary>
	public class CADAttrib : CADText
	{
		public override void ReadProperty(CADConverter AConverter)
		{
			if (!ReadAttribute(AConverter))
				base.ReadProperty(AConverter);
		}
	}

	/// <summary>
	/// An attribute definition in a block. It shows its tag (code 2), not its default value
	/// (code 1), and only outside inserts: an insert shows its ATTRIBs instead.
	/// </summary>
	public class CADAttdef : CADText
	{
		public override void ReadProperty(CADConverter AConverter)
		{
			switch (AConverter.code)
			{
				case 1:
				case 3:
					break;
				case 2:
					SetText(AConverter.fValue);
					break;
				default:
					if (!ReadAttribute(AConverter))
						base.ReadProperty(AConverter);
					break;
			}
		}

		public override bool IsInvoke(CADConverter AConverter)
		{
			return AConverter.fParams.insert == null && base.IsInvoke(AConverter);
		}
	}
}
