using System.Text;
using Xunit;

// CRC32 is what PngChecker checks each chunk of a downloaded image with.
public class Crc32Tests
{
	[Fact]
	public void CalculatesTheStandardCheckValueOverASlice()
	{
		byte[] bytes = Encoding.ASCII.GetBytes("xx123456789yy");
		Assert.Equal(0xCBF43926u, CRC32.Calculate(bytes, 2, 9));
	}
}
