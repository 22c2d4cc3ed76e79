// Stand-in for the Godot engine: audio streams and players with a simulated clock (no sound device), and the bus layout.
using System;
using System.Collections.Generic;
using System.Text;

namespace Godot
{
    public class AudioStream : Resource
    {
        /// <summary>How long the stream plays, in seconds (read from the file's header; 0 if unknown).</summary>
        internal double LengthSec;

        internal static AudioStream FromFile(string ext, byte[] bytes) => new()
        {
            LengthSec = ext switch { ".wav" => WavLength(bytes), ".ogg" => OggLength(bytes), _ => 0 },
        };

        private static double WavLength(byte[] b)
        {
            if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF") return 0;
            int byteRate = 0, pos = 12;
            while (pos + 8 <= b.Length)
            {
                string id = Encoding.ASCII.GetString(b, pos, 4);
                int size = BitConverter.ToInt32(b, pos + 4);
                if (id == "fmt " && pos + 20 <= b.Length) byteRate = BitConverter.ToInt32(b, pos + 16);
                if (id == "data") return byteRate > 0 ? (double)Math.Min(size, b.Length - pos - 8) / byteRate : 0;
                pos += 8 + size + (size & 1);
            }
            return 0;
        }

        private static double OggLength(byte[] b)
        {
            // The Vorbis identification header holds the sample rate; the last page's granule position the sample count.
            int rate = 0;
            for (int i = 0; i + 16 < b.Length && i < 4096; i++)
                if (b[i] == 1 && Encoding.ASCII.GetString(b, i + 1, 6) == "vorbis") { rate = BitConverter.ToInt32(b, i + 12); break; }
            for (int i = b.Length - 14; i >= 0; i--)
                if (b[i] == 'O' && b[i + 1] == 'g' && b[i + 2] == 'g' && b[i + 3] == 'S')
                    return rate > 0 ? BitConverter.ToInt64(b, i + 6) / (double)rate : 0;
            return 0;
        }
    }

    public class AudioStreamPlayer : Node
    {
        public new class SignalName : Node.SignalName
        {
            public static readonly StringName Finished = "finished";
        }

        public event Action Finished;
        private double _position;

        public AudioStream Stream { get; set; }
        public float VolumeDb { get; set; }
        public StringName Bus { get; set; } = "Master";
        public bool Playing { get; private set; }

        public void Play(float fromPosition = 0f)
        {
            if (Stream == null) return;
            _position = fromPosition;
            Playing = true;
        }

        public void Stop() { Playing = false; _position = 0; }
        public float GetPlaybackPosition() => (float)_position;

        /// <summary>The simulated clock: the position advances with game time until the stream's end.</summary>
        internal override void InternalProcess(double delta)
        {
            if (!Playing || Stream == null) return;
            _position += delta;
            if (_position < Stream.LengthSec) return;
            Playing = false;
            _position = 0;
            Finished?.Invoke();
            EmitSignal(SignalName.Finished);
        }
    }

    public static class AudioServer
    {
        private sealed class Bus { public string Name; public string Send = ""; }
        private static readonly List<Bus> _buses = new() { new Bus { Name = "Master" } };

        public static int BusCount => _buses.Count;
        public static int GetBusIndex(StringName busName) => _buses.FindIndex(b => b.Name == busName);
        public static void AddBus(int atPosition = -1)
        {
            var bus = new Bus { Name = "New Bus", Send = "Master" };
            if (atPosition < 0 || atPosition >= _buses.Count) _buses.Add(bus); else _buses.Insert(atPosition, bus);
        }
        public static void SetBusName(int busIdx, string name) { if (Valid(busIdx)) _buses[busIdx].Name = name; }
        public static void SetBusSend(int busIdx, StringName send) { if (Valid(busIdx)) _buses[busIdx].Send = send; }
        private static bool Valid(int i) => i >= 0 && i < _buses.Count;
    }

    /// <summary>The engine's HTTP client class (the game names the type only).</summary>
    public class HttpClient : RefCounted { }
}
