/*
 * Checks how one trace entry is parsed from a temporary file. The leading comment line is skipped,
 * the bracketed fields are split into properties, and the lines that start with '>' are joined to
 * the header into the entry's details.
 */
namespace Ralviro.Crm.Tools.Tests
{
    using System.IO;

    using Xunit;

    public class CrmLogEntryCollectionTests
    {
        [Fact]
        public void ReadsTheEntrysPartsAndTheLinesAfterIt_AnOddUserOrLevelIsKeptAsText()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(
                path,
                "# CRM Tracing Version 2.0\r\n" +
                "[2006-08-21 10:31:02.6] Process: w3wp |Thread:  3996 |Category: Platform |User: SYSTEM |Level: Critical | BusinessProcessObject.ExecuteInternal\r\n" +
                ">Crm Exception: Message: Invalid argument\r\n" +
                ">   at Foo.Bar()\r\n");

            CrmLogEntryCollection log = new CrmLogEntryCollection(path);
            // The file is gone once the constructor returns, so the collection must have read
            // everything there.
            File.Delete(path);

            Assert.Equal(1, log.Count);
            CrmLogEntry entry = log.Filter(CrmLogLevel.Verbose, null)[0];
            Assert.Equal("2006-08-21 10:31:02.6", entry.Time);
            Assert.Equal("w3wp", entry.ProcessName);
            Assert.Equal(3996, entry.ThreadId);
            Assert.Equal("Platform", entry.Category);
            // SYSTEM is no Guid, so the user id reads as null.
            Assert.Null(entry.UserId);
            // The level text is kept as written, while LogLevel falls back to Verbose.
            Assert.Equal("Critical", entry.LogLevelText);
            Assert.Equal(CrmLogLevel.Verbose, entry.LogLevel);
            Assert.Equal("BusinessProcessObject.ExecuteInternal", entry.ExecutedMethod);
            Assert.Equal(
                "[2006-08-21 10:31:02.6] Process: w3wp |Thread:  3996 |Category: Platform |User: SYSTEM |Level: Critical | BusinessProcessObject.ExecuteInternal\r\n" +
                ">Crm Exception: Message: Invalid argument\r\n" +
                ">   at Foo.Bar()",
                entry.Details);
        }
    }
}
