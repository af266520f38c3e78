// Stand-in for UnityEngine.AnimationCurve: keys joined by straight lines, held flat before the first
// and after the last key; a curve without keys evaluates to 0.
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        float[] times = new float[0], values = new float[0];

        internal AnimationCurve() { }

        // The keys in time order (the layout loader builds curves with this).
        internal static AnimationCurve FromKeys(float[] times, float[] values)
        {
            var c = new AnimationCurve { times = (float[])times.Clone(), values = (float[])values.Clone() };
            Array.Sort(c.times, c.values);
            return c;
        }

        internal float Evaluate(float time)
        {
            int n = times.Length;
            if (n == 0) return 0f;
            if (time <= times[0]) return values[0];
            for (int i = 1; i < n; i++)
            {
                if (time <= times[i])
                {
                    float span = times[i] - times[i - 1];
                    return span <= 0f ? values[i] : values[i - 1] + (values[i] - values[i - 1]) * (time - times[i - 1]) / span;
                }
            }
            return values[n - 1];
        }
    }
}
