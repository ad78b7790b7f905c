/*
 * One view of the drawing: model space, or paper space with the entities flagged for it and the
 * *Paper_Space block when that block holds entities. Its box holds the extents of its entities;
 * rotMatrix turns the view.
 */
namespace CADImport
{
	public class PaperSpace
	{
		public const int psMODELSPACE = 0;
	}

	public class CADLayout : CADEntity
	{
		public string name;
		public CADSpace cADSpace;
		public CADBlock paperSpaceBlock;
		public CADMatrix rotMatrix;

		public CADLayout()
		{
			name = CADConst.sModel;
			cADSpace = CADSpace.cs2D;
			rotMatrix = new CADMatrix();
			rotMatrix.IdentityMat();
		}

		public void SetRotMatrix(CADMatrix AMatrix)
		{
			rotMatrix = AMatrix;
		}
	}
}
