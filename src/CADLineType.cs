/*
 * A LTYPE table entry. Its dash and space lengths (code 49, spaces negative) go into lines as
 * floats, and code 40 gives the length of the whole pattern.
 */
namespace CADImport
{
	public class CADLineType : CADPenTableItem
	{
		public sgLines lines;

		public CADLineType()
		{
			lines = new sgLines();
		}

		public override void ReadProperty(CADConverter AConverter)
		{
			base.ReadProperty(AConverter);
			switch (AConverter.code)
			{
				case 40:
					lines.SetPatternLength(AConverter.FloatValue);
					break;
				case 49:
					lines.ticks.Add(AConverter.FloatValue);
					break;
			}
		}
	}

	/// <summary>
	/// Ends the vertices of a POLYLINE or the attributes of an INSERT: the open group refuses it
	/// and is closed.
	/// </summary>
	public class CADSeqend : CADEntity
	{
	}
}
