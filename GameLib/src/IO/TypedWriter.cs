/*
 * Serializes values to a binary stream, writing each value after a type-name string so a reader
 * can check what comes next. The constructor writes a tagged int version before anything else.
 * Strings, arrays and lists that are null get a distinct "/null" tag and no payload. Collections
 * write their element count before the elements. TypedMemoryWriter backs the writer with a
 * MemoryStream and hands back the bytes written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameLib.IO
{
    public class TypedWriter
    {
        protected BinaryWriter mWriter;

        public TypedWriter(Stream sout, int version)
        {
            mWriter = new BinaryWriter(sout);
            // The version goes through the tagged int overload, so every stream starts with the
            // "int" tag followed by the version number.
            write(version);
        }

        public void write(string v)
        {
            if (v == null)
            {
                mWriter.Write("String/null");
                return;
            }
            // Tags and string values both go through BinaryWriter.Write(string), which puts the
            // encoded length in front of the characters.
            mWriter.Write("String");
            mWriter.Write(v);
        }

        public void write(int v)
        {
            mWriter.Write("int");
            mWriter.Write(v);
        }

        public void write(long v)
        {
            mWriter.Write("long");
            mWriter.Write(v);
        }

        public void write(bool v)
        {
            mWriter.Write("bool");
            mWriter.Write(v);
        }

        public void write(float v)
        {
            mWriter.Write("float");
            mWriter.Write(v);
        }

        public void write(double v)
        {
            mWriter.Write("double");
            mWriter.Write(v);
        }

        public void write(TimeSpan v)
        {
            mWriter.Write("TimeSpan");
            // Stored as the 64-bit tick count, so the full precision of the TimeSpan is kept.
            mWriter.Write(v.Ticks);
        }

        public void write(Color v)
        {
            mWriter.Write("Color");
            // Only the packed 32-bit colour value is written, a single uint per colour.
            mWriter.Write(v.PackedValue);
        }

        public void write(Point v)
        {
            mWriter.Write("Point");
            mWriter.Write(v.X);
            mWriter.Write(v.Y);
        }

        public void write(byte[] v)
        {
            if (v == null)
            {
                mWriter.Write("byte[]/null");
                return;
            }
            mWriter.Write("byte[]");
            // The length must come first, since Write(byte[]) writes the raw bytes with no count
            // of its own.
            mWriter.Write(v.Length);
            mWriter.Write(v);
        }

        public void write(bool[] v)
        {
            if (v == null)
            {
                mWriter.Write("bool[]/null");
                return;
            }
            mWriter.Write("bool[]");
            mWriter.Write(v.Length);
            // Each bool takes one full byte; there is no bit packing.
            foreach (bool b in v)
            {
                mWriter.Write(b);
            }
        }

        public void write(TimeSpan[] v)
        {
            if (v == null)
            {
                mWriter.Write("TimeSpan[]/null");
                return;
            }
            mWriter.Write("TimeSpan[]");
            mWriter.Write(v.Length);
            foreach (TimeSpan t in v)
            {
                mWriter.Write(t.Ticks);
            }
        }

        public void write(Color[] v)
        {
            if (v == null)
            {
                mWriter.Write("Color[]/null");
                return;
            }
            mWriter.Write("Color[]");
            mWriter.Write(v.Length);
            foreach (Color c in v)
            {
                mWriter.Write(c.PackedValue);
            }
        }

        public void write(List<string> v)
        {
            if (v == null)
            {
                mWriter.Write("List<string>/null");
                return;
            }
            mWriter.Write("List<string>");
            mWriter.Write(v.Count);
            foreach (string s in v)
            {
                mWriter.Write(s);
            }
        }

        public void write(List<int> v)
        {
            if (v == null)
            {
                mWriter.Write("List<int>/null");
                return;
            }
            mWriter.Write("List<int>");
            mWriter.Write(v.Count);
            foreach (int s in v)
            {
                mWriter.Write(s);
            }
        }
    }

    public class TypedMemoryWriter : TypedWriter
    {
        public TypedMemoryWriter(int version)
            : base(new MemoryStream(), version)
        { }

        public byte[] toArray()
        {
            // mWriter's base stream is the MemoryStream created in the constructor, so the cast
            // holds. ToArray returns the whole contents regardless of the stream position.
            return ((MemoryStream)mWriter.BaseStream).ToArray();
        }
    }

}
