// Stand-in for UnityEngine.Random, Color and Rect.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }
        /// <summary>An int from min up to but not including max (min if max is not above it).</summary>
        public static int Range(int min, int max) { return max > min ? rng.Next(min, max) : min; }
        /// <summary>A float from min to max, both included.</summary>
        public static float Range(float min, float max) { return min + (max - min) * rng.Next(0, 0x1000001) / 0x1000000; }
    }

    public struct Color
    {
        public static Color white { get { return new Color(); } }
    }

    public struct Rect
    {
        public float x, y;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; }
    }
}
