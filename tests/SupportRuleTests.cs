using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Valvador.Shanghai.ConsoleTest;
using Xunit;
using Zenletia.Support;

/// <summary>
/// The checksum SaveGame sends with a result, and the console's grouping of a log file into
/// entries.
/// </summary>
public class SupportRuleTests
{
    [Fact]
    public void SaveGameChecksumIsTheLowercaseHexSha1OfTheJoinedFields()
    {
        // The fields in ResultManager's order: stage, cleared, remain seconds, used items, ...
        string joined = "12:true:34:1:false:false:2:40:3:false:false:0:0";
        // Convert.ToHexString gives uppercase, hence the lowercasing.
        string expected = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(joined))).ToLowerInvariant();

        Assert.Equal(expected, HashUtil.digest(joined));
        // Pins the digest to a fixed value, so a change in encoding or case fails even where the
        // line above moves with it.
        Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", HashUtil.digest("abc"));
    }

    [Fact]
    public void LogFileReaderStartsAnEntryAtEachTimestampAndJoinsTheLinesAfterIt()
    {
        string path = Path.Combine(Path.GetTempPath(), "log-" + Guid.NewGuid().ToString("N") + ".txt");
        // A line with a number before "]" starts an entry; lines before the first such line form
        // their own entry, and a "]" without a number joins the entry above.
        File.WriteAllLines(path, new[]
        {
            "header without time",
            "12.5] [LOG] first",
            "  at Stack.Line()",
            "13.25] [ERR] second",
            "] [no time] joins the second",
        });
        try
        {
            var reader = new LogFileReader();
            Assert.True(reader.Load(path));

            Assert.Equal(3, reader.LogCount);
            Assert.Equal("header without time", reader.GetLogFirstLine(0));
            Assert.Equal("12.5] [LOG] first", reader.GetLogFirstLine(1));
            // Every line of an entry, the last included, ends with Environment.NewLine.
            Assert.Equal("12.5] [LOG] first" + Environment.NewLine + "  at Stack.Line()" + Environment.NewLine, reader.GetLogAllLine(1));
            Assert.Contains("joins the second", reader.GetLogAllLine(2));
            // An index past the last entry gives an empty string rather than throwing.
            Assert.Equal(string.Empty, reader.GetLogFirstLine(3));
        }
        finally
        {
            // Deleted even when an assert fails.
            File.Delete(path);
        }
    }

    [Fact]
    public void LogFileReaderReportsAMissingFile()
    {
        Assert.False(new LogFileReader().Load(Path.Combine(Path.GetTempPath(), "missing-" + Guid.NewGuid().ToString("N"))));
    }
}
