/*
 * Checks the job-header handling on its own: the passcode encoder's length and padding, and the
 * byte search Locate. It also covers splicing login lines and a document name into a PJL header,
 * reading the document name from a spool stream, and localized text lookup. Job is a small PJL
 * header that SendJobTests also sends as its print job.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using PrintClient.lib;
using PrintService;
using WindowEnvironment;
using Xunit;

// The tests share the config folder, the UI culture and port 9100, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrintClient.Tests
{
    public class PrintJobTests
    {
        public const string Job =
            "\u001b%-12345X@PJL JOB\n" +
            "@PJL SET JOBATTR=\"@DAID=\"\n" +
            "@PJL SET JOBATTR=\"@ACNA=Old Name\"\n" +
            "@PJL ENTER LANGUAGE=PCL\n" +
            "page data";

        [Theory]
        [InlineData("123456", "")]
        [InlineData("12345", "=")]
        [InlineData("1234", "==")]
        [InlineData("0987654321", "==")]
        public void FXPasswordServiceRoundTripsEachPaddingCase(string passcode, string padding)
        {
            var service = new FXPasswordService();

            string cipher = service.Encode(passcode);

            // The cipher has 4 characters per started group of 3 digits. 5 digits give (5 + 2) / 3
            // * 4 = 8 characters, ending in one '='. 10 digits give 16, ending in '=='.
            Assert.Equal((passcode.Length + 2) / 3 * 4, cipher.Length);
            Assert.Equal(padding, cipher.Substring(cipher.TrimEnd('=').Length));
            // Trailing NUL characters from Decode are trimmed before comparing.
            Assert.Equal(passcode, service.Decode(cipher).TrimEnd('\0'));
        }

        [Fact]
        public void FXPasswordServiceRejectsNonDigitsAndBadCipherLength()
        {
            var service = new FXPasswordService();

            // xUnit's Throws needs the exact type, so both failures must be plain Exception.
            Assert.Throws<Exception>(() => service.Encode("12a4"));
            Assert.Throws<Exception>(() => service.Decode("QRSTUV"));
        }

        [Fact]
        public void LocateFindsOverlappingMatchesAndNothingInEmptyOrShortInput()
        {
            byte[] data = { 7, 1, 1, 1, 7 };

            // Matches may overlap: {1, 1} is found at indexes 1 and 2 of 7, 1, 1, 1, 7.
            Assert.Equal(new[] { 1, 2 }, data.Locate(new byte[] { 1, 1 }));
            Assert.Empty(data.Locate(new byte[0]));
            Assert.Empty(new byte[] { 1 }.Locate(new byte[] { 1, 1 }));
        }

        [Fact]
        public void SpliceInsertsLoginAfterMarkerAndReplacesDocumentName()
        {
            // No stream is given, since the splice methods are handed the buffer directly.
            var workFlow = new PrintClientWorkFlow("alice", "1234", "New Name", null, "127.0.0.1", null);
            bool foundLogin, foundName;

            byte[] withLogin = workFlow.AddUsernamePasswordToBuffer(Encoding.ASCII.GetBytes(Job), "alice", "ENC", out foundLogin);
            byte[] withName = workFlow.ReplaceDocumentNameBuffer(withLogin, "New Name", out foundName);

            Assert.True(foundLogin);
            Assert.True(foundName);
            Assert.Equal(Job
                .Replace("@DAID=\"\n", "@DAID=\"\n@PJL SET JOBATTR=\"@ACID=alice\"\n@PJL SET JOBATTR=\"@ACEP=ENC\"\n")
                .Replace("Old Name", "New Name"), Encoding.ASCII.GetString(withName));
        }

        [Fact]
        public void SpliceLeavesHeaderWithoutMarkerUnchanged()
        {
            var workFlow = new PrintClientWorkFlow("alice", "1234", "New Name", null, "127.0.0.1", null);
            byte[] header = Encoding.ASCII.GetBytes("@PJL JOB\n@PJL ENTER LANGUAGE=PCL\n");
            bool foundLogin, foundName;

            // Same checks that the very array passed in comes back, not a copy.
            Assert.Same(header, workFlow.AddUsernamePasswordToBuffer(header, "alice", "ENC", out foundLogin));
            Assert.Same(header, workFlow.ReplaceDocumentNameBuffer(header, "New Name", out foundName));
            Assert.False(foundLogin);
            Assert.False(foundName);
        }

        [Fact]
        public void DocumentNameComesFromTheJobWhateverTheStreamPosition()
        {
            var spool = new MemoryStream(Encoding.ASCII.GetBytes(Job));
            // Reading must rewind the stream itself, since it is left at its end here.
            spool.Seek(0, SeekOrigin.End);

            Assert.Equal("Old Name", PrinterHelper.GetDocumentNameFromSpool(spool));
            Assert.Equal("", PrinterHelper.GetDocumentNameFromSpool(new MemoryStream(Encoding.ASCII.GetBytes("@PJL JOB\n"))));
        }

        [Fact]
        public void LocalizeFollowsTheUICulture()
        {
            CultureInfo before = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                Assert.Equal("Error", LocalizeHelper.Localize("Error"));
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-HK");
                Assert.Equal("錯誤", LocalizeHelper.Localize("Error"));
                // An unknown key gives null, not the key itself.
                Assert.Null(LocalizeHelper.Localize("NoSuchKey"));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = before;
            }
        }
    }
}
