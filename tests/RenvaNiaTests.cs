/*
 * Checks the smaller helpers one at a time. It covers the envelope serialization that every pipe
 * message goes through (a typed payload inside a PrimaryProtocol) and what a reader gets for
 * fields the writer never sent. It also covers AssistTools' MD5, time conversion and per-name
 * throttling, plus LogHelper writing to its named file and the git probe. Each test builds its own
 * objects, except the log name and the installed git, which come from outside.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GalnoRel;
using RenvaNia;

namespace Tests
{
    public class RenvaNiaTests
    {
        [Fact]
        public void PipeEnvelopeCarriesRefreshDesignFieldForField()
        {
            // The edge values are a negative int, a non-ASCII path, a 300-character string, an
            // empty string and a 13-digit millisecond time.
            var sent = new RefreshDesignProtocol
            {
                iReserve = -5, strPath = "C:\\设计\\d1", author = "a", email = "e@x", sName = new string('n', 300),
                sDesc = "", sEffectName = "web", iEffectType = 70000, sConfigFile = "c.cfg", sThumbFile = "t.png",
                lCreatTime = 1700000000123, sEffectExPath = "x", sDesignRatio = "16:9", bSavePlugin = true,
                sGroup = "g", iEnergyLevel = 0,
            };
            var envelope = new PrimaryProtocol
            {
                iUrl = (int)PrimaryPackType.RefreshDesign,
                sSecPck = sent.GetType().ToString(),
                vData = Wup.WupHelper.RespToBytes(sent).ToList(),
            };

            // Runs two round trips: the payload bytes sit inside the envelope, and the envelope
            // itself is serialized and read back.
            var gotEnvelope = Wup.WupHelper.ByteToResp<PrimaryProtocol>(Wup.WupHelper.RespToBytes(envelope));
            var got = Wup.WupHelper.ByteToResp<RefreshDesignProtocol>(gotEnvelope.vData.ToArray());

            Assert.Equal(PrimaryPackType.RefreshDesign, (PrimaryPackType)gotEnvelope.iUrl);
            Assert.Equal("GalnoRel.RefreshDesignProtocol", gotEnvelope.sSecPck);
            // Compares every public property through reflection, so a field added to the type is
            // checked without editing the test.
            foreach (var p in typeof(RefreshDesignProtocol).GetProperties())
                Assert.Equal(p.GetValue(sent), p.GetValue(got));
        }

        [Fact]
        public void LeftOutFieldsKeepTheirDefaults()
        {
            // SwitchProtocol shares tags 0/1 with RefreshDesignProtocol and sends nothing else.
            var bytes = Wup.WupHelper.RespToBytes(new SwitchProtocol { iReserve = 2, strPath = "p" });
            var got = Wup.WupHelper.ByteToResp<RefreshDesignProtocol>(bytes);
            Assert.Equal(2, got.iReserve);
            Assert.Equal("p", got.strPath);
            // Fields missing from the bytes keep the reader's defaults, and the test expects
            // iEnergyLevel to default to 3.
            Assert.Equal(3, got.iEnergyLevel);
            Assert.False(got.bSavePlugin);
            Assert.Equal("", got.sGroup);
            // An envelope read from a ReserveProtocol's bytes has no vData tag, so the list stays
            // null rather than empty.
            Assert.Null(Wup.WupHelper.ByteToResp<PrimaryProtocol>(Wup.WupHelper.RespToBytes(new ReserveProtocol())).vData);
        }

        [Fact]
        public void Md5OfStringAndFile()
        {
            var tools = new AssistTools();
            // The string hash is expected in lowercase hex.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", tools.GetStringMd5("abc"));
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "abc");
            // The file hash of the same content is expected in uppercase hex. Once the file is
            // deleted, it is expected as an empty string.
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", tools.GetFileMd5(file));
            File.Delete(file);
            Assert.Equal("", tools.GetFileMd5(file));
        }

        [Fact]
        public void Md5OfAFileThatCannotBeOpenedForWriting()
        {
            // The running program's own executable can be read but not opened for writing.
            string exe = Environment.ProcessPath;
            // Convert.ToHexString gives uppercase hex, which matches GetFileMd5's casing.
            string expected = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(File.ReadAllBytes(exe)));
            Assert.Equal(expected, new AssistTools().GetFileMd5(exe));
        }

        [Fact]
        public void TimeConvertsBothWays()
        {
            var tools = new AssistTools();
            // The value is built as local time, so the round trip at millisecond precision shows
            // that both conversions treat DateTime as local.
            var dt = DateTimeOffset.FromUnixTimeMilliseconds(1700000000123).LocalDateTime;
            Assert.Equal(1700000000123, tools.ConvertDateTimeToLong(dt));
            Assert.Equal(dt, tools.ConvertLongToDateTime(1700000000123));
        }

        [Fact]
        public void CheckOperateIntervalThrottlesPerName()
        {
            var tools = new AssistTools();
            // Seconds of margin on both sides of the sleep, for a busy machine.
            Assert.True(tools.CheckOperateInterval("a", 2000));
            Assert.False(tools.CheckOperateInterval("a", 2000));
            Assert.True(tools.CheckOperateInterval("b", 2000));
            Thread.Sleep(4000);
            // After 4000 ms, which is past the 2000 ms window, "a" passes again, and that pass
            // starts a new window.
            Assert.True(tools.CheckOperateInterval("a", 2000));
            Assert.False(tools.CheckOperateInterval("a", 2000));
        }

        [Fact]
        public void LoggingReachesTheLogFile()
        {
            string name = "RenvaNiaTests" + Guid.NewGuid().ToString("N");
            // The unique name gives a fresh file. The first line can then only be the error logged
            // just after.
            LogHelper.SetLogName(name);
            LogHelper.LogError("disk full");
            LogHelper.LogInfo("started");
            string text = File.ReadAllText(ColkFx.Log.LogUtils.GetLogFile(name));
            Assert.Contains("[ERROR]", text.Split('\n')[0]);
            Assert.Contains("disk full", text);
            Assert.Contains("started", text);
        }

        [Fact]
        public async Task GitProbeFindsGit()
        {
            // Passes only on a machine where git can be found.
            Assert.True(await GitHelp.CheckGitExist());
        }
    }
}
