// Stand-in for the game engine: its value types and small static helpers, with only the members
// that src/ and example/ call.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Record equality is exact on each float, unlike Unity's Vector3 ==, which treats vectors
    /// closer than about 1e-5 as equal.
    /// </summary>
    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static float Distance(Vector3 a, Vector3 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));

        /// <summary>t is clamped to 0..1, and t = 1 gives exactly b.</summary>
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return t == 1f ? b : new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
    }

    public record struct Vector2(float x, float y)
    {
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => Vector3.Lerp(a, b, t);
    }

    public record struct Vector3Int(int x, int y, int z)
    {
        public static Vector3Int operator +(Vector3Int a, Vector3Int b) => new Vector3Int(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public record struct Color(float r, float g, float b, float a);

    /// <summary>Only the angle about the axis is kept; nothing is drawn with it.</summary>
    public record struct Quaternion(float angle, Vector3 axis)
    {
        public static Quaternion identity => default;
        public static Quaternion AngleAxis(float angle, Vector3 axis) => new Quaternion(angle, axis);
    }

    public struct Bounds
    {
        public Vector3 min;
        public Vector3 max;
    }

    public struct BoundsInt
    {
        public Vector3Int position;
        public Vector3Int size;
    }

    public struct Ray
    {
        public Vector3 origin;
    }

    public static class Mathf
    {
        public const float Rad2Deg = 180f / MathF.PI;
        public static float Abs(float f) => MathF.Abs(f);
        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed) => generator = new System.Random(seed);

        /// <summary>Both ends can come out.</summary>
        public static float Range(float min, float max) => min + (max - min) * (generator.Next((1 << 24) + 1) / (float)(1 << 24));

        /// <summary>The upper end never comes out.</summary>
        public static int Range(int min, int max) => max <= min ? min : generator.Next(min, max);
    }

    public static class Time
    {
        /// <summary>
        /// Always a fixed 1/60 s here, while Unity measures deltaTime from each real frame.
        /// </summary>
        public static float deltaTime => 1f / 60f;
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    }

    public static class Input
    {
        /// <summary>Host call: the host puts the mouse here (screen and world are one to one).</summary>
        public static Vector3 mousePosition { get; set; }
    }

    public static class Application
    {
        public static event Action quitting;
        /// <summary>
        /// Only raises quitting and nothing stops running, while Unity's Quit closes the player.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }
}
