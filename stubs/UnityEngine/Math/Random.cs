// Stands in for Unity's Random (seedable, one shared generator).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random(0); // a fixed start, so that a run is reproducible
        static int _seed;
        public static int seed { get => _seed; set => InitState(value); }
        public static void InitState(int s) { _seed = s; rng = new System.Random(s); }

        public static float value => (float)rng.NextDouble();
        /// <summary>
        /// NextDouble stays below 1, so max comes only if the float cast rounds up; Unity's float
        /// Range includes max.
        /// </summary>
        public static float Range(float min, float max) => min + (max - min) * (float)rng.NextDouble();
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f), a = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(1f - z * z);
                return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z);
            }
        }
        public static Vector3 insideUnitSphere => onUnitSphere * Mathf.Pow(value, 1f / 3f);
        public static Vector2 insideUnitCircle
        {
            get { float a = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(value); return new Vector2(r * Mathf.Cos(a), r * Mathf.Sin(a)); }
        }
        public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));
    }
}
