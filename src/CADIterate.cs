/*
 * The state handed down while entities are walked: the matrix from drawing to target
 * coordinates, the 2D scale and angle taken from it, and the insert being entered. It is a value,
 * so a saved copy is restored by plain assignment; Clone copies the matrix as well.
 */
namespace CADImport
{
	public struct CADIterate
	{
		public CADMatrix matrix;
		public SFPoint scale;
		public float angle;
		public CADInsert insert;
		public byte additional;

		public object Clone()
		{
			CADIterate Result = this;
			if (matrix != null)
			{
				Result.matrix = new CADMatrix();
				Result.matrix.data = (float[,])matrix.data.Clone();
			}
			return Result;
		}
	}
}
