using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace WindowsFormsApp1.Tests
{
    /// <summary>
    /// Every test starts the program on the fixed ports 9922 and 9923, so tests in this collection
    /// run one at a time.
    /// </summary>
    [CollectionDefinition("ports 9922 and 9923", DisableParallelization = true)]
    public class FixedPorts
    {
    }

    [Collection("ports 9922 and 9923")]
    public class ProgramTests
    {
        /// <summary>
        /// The message that the form's test button sends.
        /// </summary>
        const string TestCall = "{\"type\":\"incall\",\"phone\":\"13800000000\"}";

        [Fact]
        public void StartUpListsTheCaptureDeviceAndTellsTheBackEnd()
        {
            using (var program = new RunningProgram())
            {
                program.WaitForOutput("usbaudiodevice");
                // Commands are taken at 127.0.0.1 alone, not at the machine's other addresses such as 127.0.0.2.
                Assert.Throws<SocketException>(() => new TcpClient("127.0.0.2", 9922).Dispose());
            }
        }

        [Fact]
        public void PhoneEventsReachTheBackEnd()
        {
            using (var program = new RunningProgram())
            {
                // Each phone-box line is a code and, for an incoming call, the number. Hang-up
                // reports 13800000000, not the number that called.
                program.PhoneLine("43 13912345678");
                Assert.Equal("{\"type\":\"incall\",\"phone\":\"13912345678\"}", program.NextMessage());
                program.PhoneLine("44");
                Assert.Equal("{\"type\":\"answer\",\"state\":\"true\"}", program.NextMessage());
                program.PhoneLine("45");
                Assert.Equal("{\"type\":\"hangup\",\"phone\":\"13800000000\"}", program.NextMessage());
            }
        }

        [Fact]
        public void CommandsControlThePhone()
        {
            using (var program = new RunningProgram())
            {
                program.Send("type:call#phone:10086");
                program.WaitForOutput("SmartPhoneBox: Dial 10086");
                program.Send("type:answer");
                program.WaitForOutput("SmartPhoneBox: Answer");
                program.Send("type:hangup");
                program.WaitForOutput("SmartPhoneBox: HangUp");
            }
        }

        [Fact]
        public void AMalformedCommandIsReportedAndTheNextStillWorks()
        {
            using (var program = new RunningProgram())
            {
                // A failed command leaves the connection open, so waiting for it to close would
                // only hit the timeout.
                program.Send("hello", waitUntilHandled: false);
                program.WaitForOutput("-------ex!");
                program.Send("type:hangup");
                program.WaitForOutput("SmartPhoneBox: HangUp");
            }
        }

        [Fact]
        public void ARecordingStartedAndEndedIsSavedAtTheNameSet()
        {
            RecordForASecond("call.wav", "type:recordEnd", "call.wav");
        }

        [Fact]
        public void RecordWithAnotherStateStopsAndADashInTheNameIsSavedAsAColon()
        {
            RecordForASecond("call-1.wav", "type:record#state:stop", "call:1.wav");
        }

        static void RecordForASecond(string nameSent, string stop, string nameSaved)
        {
            var folder = NewFolder();
            using (var program = new RunningProgram(Tone(folder)))
            {
                program.Send("type:changeRecordFileName#fileName:" + Path.Combine(folder, nameSent));
                program.Send("type:record#state:start");
                // One second gives well over the 8000 bytes (half a second at 16000 bytes per
                // second) that AssertRecordsTheTone requires.
                Thread.Sleep(1000);
                program.Send(stop);
            }
            // Checked after Dispose has killed the program, so the file must already be saved when
            // the stop command is handled.
            AssertRecordsTheTone(folder, nameSaved);
        }

        [Fact]
        public void TheFormsControlsHangUpToggleRecordingAndSendTheTestCall()
        {
            var folder = NewFolder();
            using (var program = new RunningProgram(Tone(folder)))
            {
                // Where the controls show: on a bare X server, Mono puts the form's client area at 22, 22.
                program.Send("type:recordEnd"); // while nothing is recording
                program.Click(55, 156); // 录音, with no name set: saved at the form's own name
                Thread.Sleep(1000);
                program.Click(55, 156);
                program.Click(84, 117); // 数据测试发送, handled once the recording is saved
                Assert.Equal(TestCall, program.NextMessage());
                program.Send("type:changeRecordFileName#fileName:" + Path.Combine(folder, "form.wav"));
                program.Send("type:record#state:start");
                Thread.Sleep(1000);
                program.Click(55, 156); // 录音 stops the recording started on 9922
                program.Click(84, 87); // 挂断
                program.WaitForOutput("SmartPhoneBox: HangUp");
            }
            // On Linux, "D:\testRecord.wav" is a single file name in the app folder, with the
            // colon and backslash inside it.
            File.Move(Path.Combine(RunningProgram.AppFolder, "D:\\testRecord.wav"), Path.Combine(folder, "testRecord.wav"));
            AssertRecordsTheTone(folder, "testRecord.wav", "form.wav");
        }

        static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>Three seconds of a 440 Hz tone, as 8 kHz 16-bit mono PCM: the stand-in microphone's input.</summary>
        static string Tone(string folder)
        {
            var file = Path.Combine(folder, "tone.wav");
            using (var writer = new BinaryWriter(File.Create(file)))
            {
                writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                // RIFF size is the 36 header bytes after this field plus 48000 data bytes.
                writer.Write(36 + 48000);
                writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(8000);
                // Byte rate is 8000 samples a second times 2 bytes.
                writer.Write(16000);
                writer.Write((short)2);
                writer.Write((short)16);
                writer.Write(Encoding.ASCII.GetBytes("data"));
                // 24000 samples of 2 bytes each is 48000 bytes, which is three seconds.
                writer.Write(48000);
                for (int i = 0; i < 24000; i++)
                    writer.Write((short)(8000 * Math.Sin(2 * Math.PI * 440 * i / 8000)));
            }
            return file;
        }

        static void AssertRecordsTheTone(string folder, params string[] names)
        {
            // Skips the 44-byte header that Tone writes.
            var tone = File.ReadAllBytes(Path.Combine(folder, "tone.wav")).Skip(44).ToArray();
            foreach (var name in names)
            {
                var saved = File.ReadAllBytes(Path.Combine(folder, name));
                // The saved header may differ in length, so the samples start 8 bytes (chunk id
                // and size) after "data".
                var recorded = saved.Skip(Encoding.ASCII.GetString(saved).IndexOf("data") + 8).ToArray();
                // The recording must be at least half a second long and no longer than the tone,
                // and it must match the tone from its first sample.
                Assert.InRange(recorded.Length, 8000, tone.Length);
                Assert.Equal(tone.Take(recorded.Length), recorded);
            }
            // Reached only when every assert passes.
            Directory.Delete(folder, true);
        }
    }
}
