/*
 * Writes small XNB files into Content/TestData next to the test binaries, for the ContentManager
 * to load. Write builds the body in memory first, because the header carries the total file size,
 * then writes header and body and returns the name to load. The Matrix and Vector3 helpers write
 * raw floats in the order the content readers read them. AvatarAnimation and Square list their
 * type readers and write their objects by hand, naming each reader by its 1-based index in that
 * list.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace Kuchibi.Tests
{
    /// <summary>
    /// Writes the small assets the library tests load through the ContentManager, in MonoGame's
    /// asset format (XNB): the list of type readers, then the object, then shared resources.
    /// </summary>
    public static class TestAssets
    {
        public static string Write(string name, string[] readers, int sharedResources, Action<BinaryWriter> content)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Content", "TestData", name + ".xnb");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            MemoryStream body = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(body);
            // The body starts with the reader count, then each reader's type name and an int
            // version of 0.
            writer.Write7BitEncodedInt(readers.Length);
            foreach (string reader in readers)
            {
                writer.Write(reader);
                writer.Write(0);
            }
            // The count of shared resources; the content callback must write that many after its
            // main object.
            writer.Write7BitEncodedInt(sharedResources);
            content(writer);
            using (BinaryWriter file = new BinaryWriter(File.Create(path)))
            {
                // The XNB magic, a platform byte, format version 5 and a flags byte of 0, meaning
                // uncompressed.
                file.Write(new[] { (byte)'X', (byte)'N', (byte)'B', (byte)'d', (byte)5, (byte)0 });
                // The size covers the whole file: 6 header bytes, this 4-byte int and the body,
                // hence 10 plus the body length.
                file.Write((int)(10 + body.Length));
                file.Write(body.ToArray());
            }
            // Relative to the Content folder and without extension, as ContentManager.Load takes
            // it.
            return "TestData/" + name;
        }

        public static void Write(BinaryWriter writer, Matrix m)
        {
            // Sixteen floats, row by row from M11 to M44.
            foreach (float f in new[] { m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24, m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44 })
                writer.Write(f);
        }

        public static void Write(BinaryWriter writer, Vector3 v)
        {
            writer.Write(v.X);
            writer.Write(v.Y);
            writer.Write(v.Z);
        }

        private const string CONTENT = "Microsoft.Xna.Framework.Content.";

        /// <summary>A custom avatar animation: 1 s long, bone 3 keyed at 0.4 s and 1 s.</summary>
        public static string AvatarAnimation(Matrix first, Matrix last)
        {
            string[] readers =
            {
                CONTENT + "ReflectiveReader`1[[GameLib.Avatar.CustomAvatarAnimationData, GameLib]]",
                CONTENT + "StringReader",
                CONTENT + "TimeSpanReader",
                CONTENT + "ListReader`1[[GameLib.Avatar.AvatarKeyFrame, GameLib]]",
                CONTENT + "ReflectiveReader`1[[GameLib.Avatar.AvatarKeyFrame, GameLib]]",
                CONTENT + "Int32Reader",
                CONTENT + "MatrixReader",
            };
            // Reference-typed values (the object, its name, the keyframe list and each keyframe)
            // are preceded by their reader index; value-typed fields such as Length, Bone, Time
            // and Transform are written bare.
            return Write("wave", readers, 0, w =>
            {
                w.Write7BitEncodedInt(1);          // CustomAvatarAnimationData
                w.Write7BitEncodedInt(2);          // Name
                w.Write("wave");
                // One second is 10,000,000 ticks.
                w.Write(TimeSpan.FromSeconds(1).Ticks); // Length
                w.Write7BitEncodedInt(4);          // Keyframes
                w.Write(2);
                foreach (var key in new[] { (0.4, first), (1.0, last) })
                {
                    w.Write7BitEncodedInt(5);      // AvatarKeyFrame: Bone, Time, Transform
                    w.Write(3);
                    // 0.4 s is 4,000,000 ticks, so the first key sits 40% into the animation.
                    w.Write(TimeSpan.FromSeconds(key.Item1).Ticks);
                    Write(w, key.Item2);
                }
            });
        }

        /// <summary>A model of one bone and one mesh: a square of side 2 facing +Z, with a white BasicEffect.</summary>
        public static string Square()
        {
            string[] readers =
            {
                CONTENT + "ModelReader",
                CONTENT + "VertexBufferReader",
                CONTENT + "IndexBufferReader",
                CONTENT + "BasicEffectReader",
                CONTENT + "VertexDeclarationReader",
                CONTENT + "StringReader",
            };
            // The three shared resources, vertex buffer, index buffer and effect, follow the model
            // and are referred to from the mesh part by 1-based indexes 1 to 3.
            return Write("square", readers, 3, w =>
            {
                w.Write7BitEncodedInt(1);          // Model
                w.Write(1u);                       // bones
                w.Write7BitEncodedInt(0);          // no name
                Write(w, Matrix.Identity);
                // Bone references are single bytes holding the bone index plus one, so 0 means
                // none and 1 means bone 0.
                w.Write((byte)0);                  // no parent
                w.Write(0u);                       // no children
                w.Write(1);                        // meshes
                w.Write7BitEncodedInt(0);          // no name
                w.Write((byte)1);                  // parent bone 0
                Write(w, Vector3.Zero);            // bounding sphere
                // Radius 1.5 encloses the corners, which lie about 1.41, the square root of 2,
                // from the centre.
                w.Write(1.5f);
                w.Write7BitEncodedInt(0);          // no tag
                w.Write(1);                        // parts
                // Vertex offset 0, 4 vertices, start index 0 and 2 triangles, which use the 6
                // indices written below.
                w.Write(0); w.Write(4); w.Write(0); w.Write(2);
                w.Write7BitEncodedInt(0);          // no tag
                w.Write7BitEncodedInt(1);          // shared vertex buffer, index buffer, effect
                w.Write7BitEncodedInt(2);
                w.Write7BitEncodedInt(3);
                w.Write((byte)1);                  // root bone 0
                w.Write7BitEncodedInt(0);          // no tag

                w.Write7BitEncodedInt(2);          // vertex buffer: position, normal
                // Stride 24 is two 12-byte Vector3; each element then gives offset, format, usage
                // and usage index, the normal starting at offset 12.
                w.Write(24); w.Write(2);
                w.Write(0); w.Write(2); w.Write(0); w.Write(0);
                w.Write(12); w.Write(2); w.Write(3); w.Write(0);
                w.Write(4u);
                foreach (Vector3 corner in new[] { new Vector3(-1, -1, 0), new Vector3(1, -1, 0), new Vector3(1, 1, 0), new Vector3(-1, 1, 0) })
                {
                    Write(w, corner);
                    Write(w, Vector3.UnitZ);
                }
                w.Write7BitEncodedInt(3);          // index buffer, 16 bit
                w.Write(true);
                // 12 bytes hold six 16-bit indices, the triangles 0,1,2 and 0,2,3.
                w.Write(12);
                foreach (short index in new short[] { 0, 1, 2, 0, 2, 3 })
                    w.Write(index);
                w.Write7BitEncodedInt(4);          // BasicEffect
                w.Write("");
                // Diffuse white, emissive and specular black, then specular power 16, alpha 1 and
                // vertex colours off.
                Write(w, Vector3.One); Write(w, Vector3.Zero); Write(w, Vector3.Zero);
                w.Write(16f); w.Write(1f); w.Write(false);
            });
        }
    }
}
