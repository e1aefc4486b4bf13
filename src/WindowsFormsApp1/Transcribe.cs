using System;
using System.IO;
using System.Collections.Generic;
using NAudio.Wave;
using System.Linq;

namespace WindowsFormsApp1
{
    class Transcribe
    {
        public static bool state = false;
        public static WaveInEvent wavIn;
        private static List<byte> audioList = new List<byte>();//导出wav

        public static String FILENAME = "";
        public void Start(String fileName)
        {
            Console.WriteLine(state.ToString() + "----T1");
            if (!state)
            {//start
                if (wavIn != null)
                {
                    wavIn.StopRecording();
                    wavIn.Dispose();
                }
                string currentPath = Environment.CurrentDirectory;
                string centerPath = Path.Combine(currentPath, "Audio");
                System.IO.Directory.CreateDirectory(centerPath);
                string outputFilename = Path.Combine(centerPath, "recorded.wav");
                wavIn = new WaveInEvent();
                wavIn.DeviceNumber = 0;
                Console.WriteLine(0);
                WaveFileWriter writer = new WaveFileWriter(outputFilename, wavIn.WaveFormat);
                wavIn.DataAvailable += (s, a) =>
                {
                    audioList.AddRange(a.Buffer.Take(a.BytesRecorded));//wav
                    writer.Write(a.Buffer, 0, a.BytesRecorded);
                };
                wavIn.RecordingStopped += (s, a) =>
                {
                    writer?.Dispose();
                    writer = null;
                };
                wavIn.StartRecording();
                state = true;
            }
            else if (wavIn == null)
            {//nothing is recording
                state = false;
            }
            else
            {
                using (WaveFileWriter writer = new WaveFileWriter(FILENAME == "" ? fileName : FILENAME, wavIn.WaveFormat))
                {
                    writer.Write(audioList.ToArray(), 0, audioList.Count);
                }
                audioList.Clear();
                wavIn.StopRecording();
                wavIn.Dispose();
                state = false;
                wavIn = null;
            }
        }

    }
}
