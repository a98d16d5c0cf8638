// A plain stand-in for the Unity engine, written from the game's calls (see README): values,
// input, random numbers, saved prefs, screen and quality settings. Not the engine's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", x, y, z);
    }

    public struct Quaternion
    {
    }

    public struct Color
    {
        public float r, g, b, a;
        public static readonly Color white = new Color(1, 1, 1), cyan = new Color(0, 1, 1), magenta = new Color(1, 0, 1);

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        /// <summary>
        /// Prints rgb with up to two decimals and no alpha in this stub, whereas Unity's Color
        /// prints RGBA with all four channels.
        /// </summary>
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "rgb({0:0.##}, {1:0.##}, {2:0.##})", r, g, b);
    }

    public struct LayerMask
    {
        public int value;
    }

    public enum KeyCode
    {
        Space,
        E,
        Escape
    }

    /// <summary>Answers for the current frame from what the host fed in.</summary>
    public static class Input
    {
        public static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        public static readonly bool[] held = new bool[3];
        static readonly bool[] was = new bool[3];

        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => held[button] && !was[button];
        public static bool GetMouseButtonUp(int button) => !held[button] && was[button];

        internal static void EndFrame()
        {
            pressed.Clear();
            held.CopyTo(was, 0);
        }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed) => random = new System.Random(seed);
        /// <summary>
        /// NextDouble never returns 1, so this value stays below 1, unlike Unity's Random.value,
        /// which can return 1.
        /// </summary>
        public static float value => (float)random.NextDouble();
        /// <summary>The maximum is excluded.</summary>
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    /// <summary>Kept in a file, so values survive from one run to the next; 0 for a key never set.</summary>
    public static class PlayerPrefs
    {
        public static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "EndlessRunner", "prefs.txt");

        static Dictionary<string, string> Read()
        {
            return File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
        }

        static void Write(string key, string value)
        {
            // Every set rewrites the whole file at once in this stub, whereas Unity keeps changes
            // in memory until Save is called or the application quits.
            Dictionary<string, string> all = Read();
            all[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllLines(path, all.Select(p => p.Key + "\t" + p.Value));
        }

        static string Get(string key) => Read().TryGetValue(key, out string v) ? v : "0";
        public static float GetFloat(string key) => float.Parse(Get(key), CultureInfo.InvariantCulture);
        public static int GetInt(string key) => int.Parse(Get(key), CultureInfo.InvariantCulture);
        public static void SetFloat(string key, float value) => Write(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetInt(string key, int value) => Write(key, value.ToString(CultureInfo.InvariantCulture));
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
    }

    public static class Screen
    {
        /// <summary>A few display modes, one size at two refresh rates.</summary>
        public static readonly Resolution[] resolutions =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 144 }
        };
        public static Resolution currentResolution = resolutions[2];
        public static bool fullScreen = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // Takes the last listed mode of that size, so 1920 x 1080 comes back at 144 Hz. A size
            // not in the list throws in this stub, while Unity accepts any size.
            currentResolution = resolutions.Last(r => r.width == width && r.height == height);
            fullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        static int level = 2;

        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => level = index;
    }

    public static class Application
    {
        /// <summary>Set by Quit: the host ends.</summary>
        public static bool quitRequested;

        public static void Quit() => quitRequested = true;
    }
}
