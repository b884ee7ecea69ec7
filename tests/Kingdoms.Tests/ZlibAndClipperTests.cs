/*
 * Tests that ZLIBW.Decompress gives back nothing when data was compressed with a different preset
 * dictionary or has been damaged, using Ionic.Zlib to build the compressed input. They also test
 * that ClientRegionGrid outlines two opened neighbouring regions as a single polygon.
 */
using System;
using System.Text;
using Ionic.Zlib;
using KingdomsClient;
using Xunit;

public class ZlibAndClipperTests
{
	// The preset dictionary the realm server compresses its replies with (as in ZLIBW).
	private const string ServerDictionary = "Grazer\0Grazing\0Mobile\0Church\0Mansions\0Market\0WaitingToCallIdle\0Sheep\0BlackSmith\0Collector\0Silver\0CreatingWorker\0Houses\0WorkerLifeTime\0SkilledWorkerLifetime\0Barren\0Producing\0Food\0Sand\0TownBuilding\0Single\0Crop\0Sea\0Slope\0Path\0OuterWall\0Recurring\0True\0Constructable\0Structure\0Perimeter\0None\0Riverbed\0Grass\0DecidForest\0Wood\0PineForest\0Producer\0999\0Structure\0Common\0StatesEnd\0False\03\02\01\010\0999\0Cell\0\t\t\0{\0}\00\0";

	/// <summary>
	/// Deflates with a zlib header, setting the dictionary after InitializeDeflate and before
	/// Deflate. The output buffer is the input length plus 1024 so one Finish call ends the stream,
	/// and the result is trimmed to TotalBytesOut.
	/// </summary>
	private static byte[] Compress(string text, string dictionary)
	{
		byte[] input = Encoding.ASCII.GetBytes(text);
		byte[] output = new byte[input.Length + 1024];
		ZlibCodec codec = new ZlibCodec();
		codec.InitializeDeflate(CompressionLevel.Default, true);
		codec.SetDictionary(Encoding.ASCII.GetBytes(dictionary));
		codec.InputBuffer = input;
		codec.AvailableBytesIn = input.Length;
		codec.OutputBuffer = output;
		codec.AvailableBytesOut = output.Length;
		Assert.Equal(ZlibConstants.Z_STREAM_END, codec.Deflate(FlushType.Finish));
		codec.EndDeflate();
		byte[] result = new byte[codec.TotalBytesOut];
		Array.Copy(output, result, result.Length);
		return result;
	}

	[Fact]
	public void ZLIBW_ReturnsNothingForAnotherDictionaryOrBrokenData()
	{
		byte[] good = Compress("Structure\tGrazer\n", ServerDictionary);
		byte[] broken = (byte[])good.Clone();
		// XOR with 0xFF flips every bit of the fifth byte, so the stream no longer matches what
		// was compressed.
		broken[4] ^= 0xFF;

		Assert.Empty(ZLIBW.Decompress(Compress("Structure\tGrazer\n", "Other\0Words\0")));
		Assert.Empty(ZLIBW.Decompress(broken));
	}

	[Fact]
	public void ClientRegionGrid_OutlinesTwoOpenNeighboursAsOneGrownRectangle()
	{
		KingdomsRealm.ClientRegionGrid grid = new KingdomsRealm.ClientRegionGrid(2f, 4, 4, 3, 2);
		// Discovery order 0 then 1 lets the two TryOpenNextRegion calls open both regions in turn.
		grid.DiscoveryOrder.AddRange(new[] { 0, 1 });
		int opened;
		grid.TryOpenNextRegion(out opened);
		grid.TryOpenNextRegion(out opened);

		// Four corners show the two adjoining regions were merged into one rectangle rather than
		// outlined separately.
		Assert.Equal(4, grid.OpenRegionPolygon.Count);
		float minX = float.MaxValue, maxX = float.MinValue, minZ = float.MaxValue, maxZ = float.MinValue;
		foreach (UnityEngine.Vector3 p in grid.OpenRegionPolygon)
		{
			minX = Math.Min(minX, p.x);
			maxX = Math.Max(maxX, p.x);
			minZ = Math.Min(minZ, p.z);
			maxZ = Math.Max(maxZ, p.z);
		}
		// Both regions side by side, grown by one world unit on every side.
		Assert.Equal(2 * grid.WorldRegionSizeX + 2f, maxX - minX, 3);
		Assert.Equal(grid.WorldRegionSizeY + 2f, maxZ - minZ, 3);
	}
}
