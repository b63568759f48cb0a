/*
 * Checks PeltevanCSVWriter. Columns follow the signal ids in sorted order and rows are rounded,
 * and Reset leaves only the header. Unknown signals and unsupported models are refused, and no
 * temporary file outlives Dispose or a failed constructor.
 */
using IxneNia.Services;
using TELDEMEX_Common;
using Xunit;

namespace PeltevanLib.Tests
{
    /// <summary>
    /// The second test changes TMPDIR for the whole process, so this collection does not run
    /// alongside others.
    /// </summary>
    [CollectionDefinition(nameof(CsvWriterTests), DisableParallelization = true)]
    [Collection(nameof(CsvWriterTests))]
    public class CsvWriterTests
    {
        [Fact]
        public void RowsFollowTheSortedHeaderAndResetKeepsOnlyTheHeader()
        {
            var writer = new PeltevanCSVWriter(TELDEMEXModelID.MODID_TELDEMEX30002, [8, 0, 7]);
            string file = Path.GetTempFileName();

            writer.AddData(12.34, new Dictionary<int, double> { [7] = 300.456, [0] = 3.71, [8] = 111.1 }, 2);
            writer.WriteCSVData(file);
            string[] saved = File.ReadAllLines(file);
            writer.Reset();
            writer.WriteCSVData(file);
            string[] afterReset = File.ReadAllLines(file);

            string[] header = [".HEAD", "MODID=MODID_TELDEMEX30002", ".DATA", "timestamp;vbatt;rtd0;res0"];
            // Ids 8, 0, 7 come out as vbatt, rtd0, res0. The values show two decimals and the
            // timestamp one. Interpolating the expected numbers uses the current culture's decimal
            // separator.
            Assert.Equal(header.Append($"{12.3};{3.71};{300.46};{111.1}"), saved);
            Assert.Equal(header, afterReset);
            Assert.Throws<ArgumentException>(() => writer.AddData(1, new Dictionary<int, double> { [9] = 1 }));
            File.Delete(file);
        }

        [Fact]
        public void DisposeAndARefusedConstructionLeaveNoTemporaryFile()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            string? tmpDir = Environment.GetEnvironmentVariable("TMPDIR");
            // On Unix the .NET temp path follows TMPDIR, so any temporary file the writer makes
            // lands in this empty directory.
            Environment.SetEnvironmentVariable("TMPDIR", dir);
            try
            {
                Assert.Throws<NotSupportedException>(() => new PeltevanCSVWriter(TELDEMEXModelID.MODID_CTRL, [0]));
                Assert.Throws<ArgumentOutOfRangeException>(() => new PeltevanCSVWriter(TELDEMEXModelID.MODID_TELDEMEX30002, [99]));
                new PeltevanCSVWriter(TELDEMEXModelID.MODID_TELDEMEX30002, [0]).Dispose();
                Assert.Empty(Directory.GetFiles(dir));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TMPDIR", tmpDir);
                Directory.Delete(dir, true);
            }
        }
    }
}
