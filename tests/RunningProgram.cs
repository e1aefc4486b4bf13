using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Xunit;

namespace WindowsFormsApp1.Tests
{
    /// <summary>
    /// The program started as a user does, under xvfb-run, beside a back end on 127.0.0.1:9923 that
    /// answers each message with the message itself. Its standard input is the stand-in phone box's line.
    /// </summary>
    sealed class RunningProgram : IDisposable
    {
        static readonly TimeSpan Patience = TimeSpan.FromSeconds(30);
        /// <summary>
        /// The app's folder is taken from the AssemblyMetadata entry keyed "AppFolder".
        /// </summary>
        public static readonly string AppFolder = typeof(RunningProgram).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "AppFolder").Value;
        /// <summary>
        /// TcpClientServer connects here.
        /// </summary>
        readonly TcpListener backEnd = new TcpListener(IPAddress.Loopback, 9923);
        readonly BlockingCollection<string> messages = new BlockingCollection<string>();
        readonly BlockingCollection<string> output = new BlockingCollection<string>();
        readonly Process xvfbRun;

        public RunningProgram(string winmmInput = null)
        {
            backEnd.Start();
            // Runs in the background so that a blocked accept cannot keep the test host alive. It
            // ends when Stop makes the accept throw.
            new System.Threading.Thread(AnswerBackEnd) { IsBackground = true }.Start();
            var start = new ProcessStartInfo("xvfb-run", "-a mono WindowsFormsApp1.exe")
            {
                WorkingDirectory = AppFolder,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            if (winmmInput != null)
                start.Environment["WINMM_INPUT"] = winmmInput;
            xvfbRun = Process.Start(start);
            xvfbRun.OutputDataReceived += (sender, line) => { if (line.Data != null) output.Add(line.Data); };
            xvfbRun.BeginOutputReadLine();
            // The start message comes first, so the constructor fails unless the program is up
            // within Patience.
            Assert.Equal("{\"type\":\"start\",\"start\":\"true\"}", NextMessage());
        }

        void AnswerBackEnd()
        {
            try
            {
                while (true)
                    using (var client = backEnd.AcceptTcpClient())
                    {
                        var bytes = new byte[4096];
                        // Each connection is taken as one message of up to 4096 bytes, read once
                        // and echoed back.
                        int length = client.GetStream().Read(bytes, 0, bytes.Length);
                        messages.Add(Encoding.UTF8.GetString(bytes, 0, length));
                        client.GetStream().Write(bytes, 0, length);
                    }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
            }
        }

        public string NextMessage()
        {
            Assert.True(messages.TryTake(out var message, Patience), "no message reached the back end");
            return message;
        }

        public void WaitForOutput(string text)
        {
            // One deadline covers the whole wait. Lines that do not match are dropped.
            var until = DateTime.Now + Patience;
            string line;
            do
                Assert.True(output.TryTake(out line, until - DateTime.Now), "the program did not print " + text);
            while (!line.Contains(text));
        }

        public void PhoneLine(string line)
        {
            xvfbRun.StandardInput.WriteLine(line);
            xvfbRun.StandardInput.Flush();
        }

        /// <summary>
        /// Sends a command to port 9922 and waits until the program has handled it and shut the connection;
        /// a command that fails leaves the connection open, so that no wait is asked for.
        /// </summary>
        public void Send(string command, bool waitUntilHandled = true)
        {
            // ReadByte returns once the program closes the connection. ReceiveTimeout bounds this
            // to Patience.
            using (var client = new TcpClient("127.0.0.1", 9922) { ReceiveTimeout = (int)Patience.TotalMilliseconds })
            {
                var bytes = Encoding.UTF8.GetBytes(command);
                client.GetStream().Write(bytes, 0, bytes.Length);
                if (waitUntilHandled)
                    client.GetStream().ReadByte();
            }
        }

        /// <summary>Clicks the screen at x, y once the form shows, with the program's own display.</summary>
        public void Click(int x, int y)
        {
            var click = new ProcessStartInfo("xdotool", $"search --sync --onlyvisible --name \"USB Audio Device\" mousemove {x} {y} click 1");
            // xdotool must use the X server and credentials that xvfb-run gave the program, so it
            // reads them from the program's environment.
            foreach (var variable in File.ReadAllText($"/proc/{ProgramId()}/environ").Split('\0').Where(v => v.StartsWith("DISPLAY=") || v.StartsWith("XAUTHORITY=")))
                click.Environment[variable.Substring(0, variable.IndexOf('='))] = variable.Substring(variable.IndexOf('=') + 1);
            Assert.True(Process.Start(click).WaitForExit((int)Patience.TotalMilliseconds), "the form is not shown");
        }

        /// <summary>The mono process that xvfb-run started: its child that has a display.</summary>
        int ProgramId()
        {
            foreach (var folder in Directory.GetDirectories("/proc"))
                try
                {
                    var stat = File.ReadAllText(folder + "/stat");
                    // After the last ')', which ends the command name even if that name holds
                    // spaces or parentheses, come the state and then the parent id.
                    if (stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1] == xvfbRun.Id.ToString()
                        && ("\0" + File.ReadAllText(folder + "/environ")).Contains("\0DISPLAY="))
                        return int.Parse(Path.GetFileName(folder));
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                }
            throw new InvalidOperationException("the program is not running");
        }

        /// <summary>The program never exits by itself: ends it, so that xvfb-run ends its X server, then the rest of the tree.</summary>
        public void Dispose()
        {
            try
            {
                // Throws if the program is gone, and the finally still cleans up.
                Process.GetProcessById(ProgramId()).Kill();
            }
            finally
            {
                // xvfb-run gets ten seconds to end its X server before the whole tree is killed.
                if (!xvfbRun.WaitForExit(10000))
                    xvfbRun.Kill(true);
                backEnd.Stop();
            }
        }
    }
}
