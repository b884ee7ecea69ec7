/*
 * Inflates a zlib stream into a byte array, supplying a fixed preset dictionary when the stream
 * asks for one. It returns an empty array on any codec failure.
 */
using System;
using System.Text;
using Ionic.Zlib;

namespace KingdomsClient
{
	public static class ZLIBW
	{
		public static Byte[] Decompress(Byte[] compressedBytes)
		{
			// The dictionary must match the compressor's byte for byte; otherwise SetDictionary
			// fails and the method returns an empty array.
			Byte[] dictionary = Encoding.ASCII.GetBytes("Grazer\0Grazing\0Mobile\0Church\0Mansions\0Market\0WaitingToCallIdle\0Sheep\0BlackSmith\0Collector\0Silver\0CreatingWorker\0Houses\0WorkerLifeTime\0SkilledWorkerLifetime\0Barren\0Producing\0Food\0Sand\0TownBuilding\0Single\0Crop\0Sea\0Slope\0Path\0OuterWall\0Recurring\0True\0Constructable\0Structure\0Perimeter\0None\0Riverbed\0Grass\0DecidForest\0Wood\0PineForest\0Producer\0999\0Structure\0Common\0StatesEnd\0False\03\02\01\010\0999\0Cell\0\t\t\0{\0}\00\0");

			ZlibCodec inflateCodec = new ZlibCodec();

			// Output is limited to this single 524288-byte buffer.
			Byte[] outputBuffer = new Byte[512*1024];

			inflateCodec.InputBuffer = compressedBytes;
			inflateCodec.NextIn = 0;
			inflateCodec.AvailableBytesIn = compressedBytes.Length;

			Int32 returnedValue;
			returnedValue = inflateCodec.InitializeInflate();
			if (returnedValue != ZlibConstants.Z_OK)
			{
				return new Byte[0];
			}

			inflateCodec.OutputBuffer = outputBuffer;
			inflateCodec.NextOut = 0;
			inflateCodec.AvailableBytesOut = outputBuffer.Length;

			// Inflates until Z_STREAM_END. Z_NEED_DICT is answered by setting the dictionary and
			// looping, and any other non-OK result aborts.
			while (true)
			{
				returnedValue = inflateCodec.Inflate(FlushType.None);

				if (returnedValue == ZlibConstants.Z_STREAM_END)
					break;

				if (returnedValue == ZlibConstants.Z_NEED_DICT)
					returnedValue = inflateCodec.SetDictionary(dictionary);

				if (returnedValue != ZlibConstants.Z_OK)
				{
					return new Byte[0];
				}
			}

			returnedValue = inflateCodec.EndInflate();
			if (returnedValue != ZlibConstants.Z_OK)
			{
				return new Byte[0];
			}

			// Only TotalBytesOut bytes are copied out of the oversized buffer.
			Byte[] returnBytes = new Byte[inflateCodec.TotalBytesOut];
			Buffer.BlockCopy(outputBuffer, 0, returnBytes, 0, returnBytes.Length);

			return returnBytes;
		}
	}
}
