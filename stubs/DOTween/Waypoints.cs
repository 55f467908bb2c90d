// Stand-in for DOTween's punch, shake and path plugins (the library is not here): offsets or points visited one after
// another, and the eased fraction mapped onto them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    internal static class Waypoints
    {
        static readonly System.Random Rng = new System.Random();

        // The point at fraction t (clamped to 0..1) along points visited in equal time steps.
        public static Vector3 Along(Vector3[] points, float t)
        {
            if (t <= 0f) return points[0];
            if (t >= 1f) return points[points.Length - 1];
            float f = t * (points.Length - 1);
            int i = (int)f;
            return TweenValues.Lerp(points[i], points[i + 1], f - i);
        }

        // DOTween's punch: from rest to the punch, back past rest (scaled by elasticity), and so on, weaker each time,
        // vibrato times a second, ending at rest.
        public static Vector3[] Punch(Vector3 punch, float duration, int vibrato, float elasticity)
        {
            int steps = Math.Max(2, (int)(vibrato * duration));
            var points = new Vector3[steps + 1];
            points[0] = Vector3.zero;
            for (int i = 1; i < steps; i++)
            {
                float strength = 1f - (float)(i - 1) / steps;
                points[i] = i % 2 == 1 ? punch * strength : punch * (-strength * elasticity);
            }
            points[steps] = Vector3.zero;
            return points;
        }

        // DOTween's shake: offsets of the given strength in the plane, vibrato a second; each turns about 180 degrees
        // from the last, give or take randomness degrees. With fadeOut they weaken to nothing; the last is rest.
        public static Vector3[] Shake(float strength, float duration, int vibrato, float randomness, bool fadeOut)
        {
            int steps = Math.Max(2, (int)(vibrato * duration));
            var points = new Vector3[steps + 1];
            points[0] = Vector3.zero;
            double angle = Rng.NextDouble() * 360.0;
            for (int i = 1; i < steps; i++)
            {
                if (i > 1) angle += 180.0 + (Rng.NextDouble() * 2.0 - 1.0) * randomness;
                float s = fadeOut ? strength * (1f - (float)(i - 1) / steps) : strength;
                double rad = angle * Math.PI / 180.0;
                points[i] = new Vector3((float)Math.Cos(rad) * s, (float)Math.Sin(rad) * s, 0f);
            }
            points[steps] = Vector3.zero;
            return points;
        }

        // A Catmull-Rom curve from start through the waypoints, walked at even speed: each segment's length is
        // measured with `resolution` samples.
        public static Func<float, Vector3> CatmullRom(Vector3 start, Vector3[] waypoints, int resolution)
        {
            var p = new List<Vector3> { start };
            p.AddRange(waypoints);
            int segments = p.Count - 1;
            if (segments < 1) return _ => start;
            Vector3 Control(int i) =>
                i < 0 ? p[0] + (p[0] - p[1]) :
                i >= p.Count ? p[p.Count - 1] + (p[p.Count - 1] - p[p.Count - 2]) : p[i];
            Vector3 Point(int seg, float u)
            {
                Vector3 p0 = Control(seg - 1), p1 = p[seg], p2 = p[seg + 1], p3 = Control(seg + 2);
                float u2 = u * u, u3 = u2 * u;
                return 0.5f * ((2f * p1) + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
            }
            int samples = Math.Max(1, resolution);
            var lengths = new float[segments];
            float total = 0f;
            for (int s = 0; s < segments; s++)
            {
                var prev = p[s];
                for (int k = 1; k <= samples; k++)
                {
                    var q = Point(s, (float)k / samples);
                    lengths[s] += (q - prev).magnitude;
                    prev = q;
                }
                total += lengths[s];
            }
            return t =>
            {
                if (t <= 0f) return p[0];
                if (t >= 1f || total <= 0f) return p[p.Count - 1];
                float d = t * total;
                for (int s = 0; s < segments; s++)
                {
                    if (d <= lengths[s] || s == segments - 1)
                        return Point(s, lengths[s] > 0f ? Math.Min(1f, d / lengths[s]) : 1f);
                    d -= lengths[s];
                }
                return p[p.Count - 1];
            };
        }
    }
}
