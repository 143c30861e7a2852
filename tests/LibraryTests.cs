/*
 * Checks that a TypedWriter and a TypedReader over one MemoryStream carry a version, a string, a
 * null string, an int and a long, and that reading a value as another type throws IOException. The
 * assembly attribute turns off test parallelization, so the tests in this assembly run one at a
 * time.
 */
using System.IO;
using GameLib.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Kuchibi.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void TypedWriterAndReaderRoundTripTaggedValues()
        {
            MemoryStream stream = new MemoryStream();
            TypedWriter writer = new TypedWriter(stream, 7);
            writer.write("gamertag");
            writer.write((string)null);
            writer.write(42);
            writer.write(1234567890123L);
            // The writes leave the stream at its end, so it is rewound before the reader reads the
            // version and then the values in the order they were written.
            stream.Position = 0;

            TypedReader reader = new TypedReader(stream);
            Assert.Equal(7, reader.Version);
            Assert.Equal("gamertag", reader.readString());
            Assert.Null(reader.readString());
            Assert.Equal(42, reader.readInt());
            Assert.Equal(1234567890123L, reader.readLong());
            // A value read as the wrong type fails on its tag.
            stream.Position = 0;
            // A new reader reads the version again, so its first value is the string "gamertag",
            // and readInt on it must throw.
            reader = new TypedReader(stream);
            Assert.Throws<IOException>(() => reader.readInt());
        }
    }
}
