using CADImport;
using Xunit;

public class SmokeTests
{
	[Fact]
	public void MatrixIdentity()
	{
		CADMatrix M = new CADMatrix();
		M.IdentityMat();
		Assert.Equal(2f, M.PtXMat(new SFPoint(2, 3, 4)).X);
	}
}
