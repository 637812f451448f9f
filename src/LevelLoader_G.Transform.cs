/*
 * Consumes exactly 36 bytes, nine floats, so the stream stays aligned for the next record; the
 * rotation values are Euler degrees. If fewer bytes remain, ReadSingle throws
 * EndOfStreamException, and the ref values may be left partly assigned.
 */
using UnityEngine;
using System.IO;

public partial class LevelLoader_G
{
	// Reads a transform as BinaryReadTransform does (position, euler rotation, scale) into the given values.
	private void BinaryReadAndReturnTransform(BinaryReader binaryReader, ref Vector3 position, ref Quaternion rotation, ref Vector3 scale)
	{
		float px = binaryReader.ReadSingle();
		float py = binaryReader.ReadSingle();
		float pz = binaryReader.ReadSingle();
		position = new Vector3(px, py, pz);
		float rx = binaryReader.ReadSingle();
		float ry = binaryReader.ReadSingle();
		float rz = binaryReader.ReadSingle();
		rotation = Quaternion.Euler(rx, ry, rz);
		float sx = binaryReader.ReadSingle();
		float sy = binaryReader.ReadSingle();
		float sz = binaryReader.ReadSingle();
		scale = new Vector3(sx, sy, sz);
	}
}
