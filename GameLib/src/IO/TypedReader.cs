/*
 * Reads values from a binary stream in which every value is preceded by a type tag string, and
 * checks each tag before reading the payload with BinaryReader. The constructor reads a tagged int
 * as the format version, so the stream must start with one. After that, reads must follow the
 * exact order in which the values were written. Reference types have a second tag ending in
 * "/null" that stands for null and carries no payload. Arrays and lists carry an Int32 count
 * followed by untagged elements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GameLib.Scene;
using GameLib.Animation;
using GameLib.Particle;

namespace GameLib.IO {
	public class TypedReader {
		/// <summary>
		/// Holds the read position for every method; each call advances it by one tag plus that
		/// tag's payload.
		/// </summary>
		private BinaryReader mReader;
		private int mVersion;

		public int Version {
			get { return mVersion; }
		}


		/// <summary>
		/// Reading starts at the stream's current position, and the BinaryReader uses its default
		/// UTF-8 encoding for tags and strings.
		/// </summary>
		public TypedReader(Stream sin) {
			mReader = new BinaryReader(sin);
			// The version is itself tag-checked, so a stream that does not begin with an "int" tag
			// fails here with IOException.
			mVersion = readInt();
		}

		public string readString() {
			string typeDef = mReader.ReadString();
			if (typeDef == "String/null") {
				return null;
			}
			else if (typeDef == "String") {
				// The payload is a second length-prefixed string; the tag only says whether that
				// string is present.
				return mReader.ReadString();
			}
			else {
				// A mismatch is thrown after the tag has been consumed, so the caller cannot retry
				// the same position with a different read method.
				throw new IOException("Expected String but found " + typeDef);
			}
		}

		public int readInt() {
			string typeDef = mReader.ReadString();
			if (typeDef == "int") {
				return mReader.ReadInt32();
			}
			else {
				throw new IOException("Expected int but found " + typeDef);
			}
		}

		public long readLong() {
			string typeDef = mReader.ReadString();
			if (typeDef == "long") {
				return mReader.ReadInt64();
			}
			else {
				throw new IOException("Expected long but found " + typeDef);
			}
		}

		public bool readBool() {
			string typeDef = mReader.ReadString();
			if (typeDef == "bool") {
				return mReader.ReadBoolean();
			}
			else {
				throw new IOException("Expected bool but found " + typeDef);
			}
		}

		public float readFloat() {
			string typeDef = mReader.ReadString();
			if (typeDef == "float") {
				return mReader.ReadSingle();
			}
			else {
				throw new IOException("Expected float but found " + typeDef);
			}
		}

		public double readDouble() {
			string typeDef = mReader.ReadString();
			if (typeDef == "double") {
				return mReader.ReadDouble();
			}
			else {
				throw new IOException("Expected double but found " + typeDef);
			}
		}

		public TimeSpan readTimeSpan() {
			string typeDef = mReader.ReadString();
			if (typeDef == "TimeSpan") {
				// The value is stored as a tick count in 100-nanosecond units, which is what the
				// TimeSpan(long) constructor expects.
				return new TimeSpan(mReader.ReadInt64());
			}
			else {
				throw new IOException("Expected TimeSpan but found " + typeDef);
			}
		}

		public Color readColor() {
			string typeDef = mReader.ReadString();
			if (typeDef == "Color") {
				Color c = new Color();
				// All four channels come back from one packed UInt32 exactly as written, with no
				// conversion.
				c.PackedValue = mReader.ReadUInt32();
				return c;
			}
			else {
				throw new IOException("Expected Color but found " + typeDef);
			}
		}

		public Point readPoint() {
			string typeDef = mReader.ReadString();
			if (typeDef == "Point") {
				// C# evaluates arguments left to right, so X is read before Y.
				return new Point(mReader.ReadInt32(), mReader.ReadInt32());
			}
			else {
				throw new IOException("Expected Point but found " + typeDef);
			}
		}

		public byte[] readBytes() {
			string typeDef = mReader.ReadString();
			if (typeDef == "byte[]/null") {
				return null;
			}
			else if (typeDef == "byte[]") {
				// The payload length comes first. ReadBytes returns fewer bytes than asked if the
				// stream ends early, and it throws on a negative length.
				return mReader.ReadBytes(mReader.ReadInt32());
			}
			else {
				throw new IOException("Expected byte[] but found " + typeDef);
			}
		}

		public bool[] readBools() {
			string typeDef = mReader.ReadString();
			if (typeDef == "bool[]/null") {
				return null;
			}
			else if (typeDef == "bool[]") {
				// A negative count makes the array allocation throw before any element is read.
				int count = mReader.ReadInt32();
				bool[] result = new bool[count];
				for (int i = 0; i < count; i++) {
					result[i] = mReader.ReadBoolean();
				}
				return result;
			}
			else {
				throw new IOException("Expected bool[] but found " + typeDef);
			}
		}

		public TimeSpan[] readTimeSpans() {
			string typeDef = mReader.ReadString();
			if (typeDef == "TimeSpan[]/null") {
				return null;
			}
			else if (typeDef == "TimeSpan[]") {
				int count = mReader.ReadInt32();
				TimeSpan[] result = new TimeSpan[count];
				for (int i = 0; i < count; i++) {
					result[i] = new TimeSpan(mReader.ReadInt64());
				}
				return result;
			}
			else {
				throw new IOException("Expected TimeSpan[] but found " + typeDef);
			}
		}

		/// <summary>
		/// A non-null result is filled in place so the caller can reuse a buffer; the stored count
		/// must then equal result.Length. For example, a stored count of 4 with a 3-element result
		/// throws IOException after the count has been consumed. Passing null allocates a new
		/// array.
		/// </summary>
		public Color[] readColors(Color[] result) {
			string typeDef = mReader.ReadString();
			if (typeDef == "Color[]/null") {
				return null;
			}
			else if (typeDef == "Color[]") {
				int count = mReader.ReadInt32();
				Color[] colors;
				if (result == null) {
					colors = new Color[count];
				}
				else {
					if (result.Length != count) {
						throw new IOException("Result array argument has wrong size: Expected " + count + " but has " + result.Length);
					}
					else {
						colors = result;
					}
				}
				for (int i = 0; i < count; i++) {
					// Assigning PackedValue on colors[i] changes the array element itself, because
					// an array element of a struct type is a variable and not a copy.
					colors[i].PackedValue = mReader.ReadUInt32();
				}
				return colors;
			}
			else {
				throw new IOException("Expected Color[] but found " + typeDef);
			}
		}

		public List<string> readListOfString() {
			string typeDef = mReader.ReadString();
			if (typeDef == "List<string>/null") {
				return null;
			}
			else if (typeDef == "List<string>") {
				List<string> result = new List<string>();
				int count = mReader.ReadInt32();
				// Elements are raw strings with no per-element tag. A negative count ends the loop
				// at once and yields an empty list.
				while (count-- > 0) {
					result.Add(mReader.ReadString());
				}
				return result;
			}
			else {
				throw new IOException("Expected List<string> but found " + typeDef);
			}
		}

		public List<int> readListOfInt() {
			string typeDef = mReader.ReadString();
			if (typeDef == "List<int>/null") {
				return null;
			}
			else if (typeDef == "List<int>") {
				List<int> result = new List<int>();
				int count = mReader.ReadInt32();
				while (count-- > 0) {
					result.Add(mReader.ReadInt32());
				}
				return result;
			}
			else {
				throw new IOException("Expected List<int> but found " + typeDef);
			}
		}
	}
}
