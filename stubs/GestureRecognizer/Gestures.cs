// Stand-in for the GestureRecognizer stroke-recognition library, not the library itself.
// A drawn gesture is a cloud of points (each tagged with its stroke). The library compares it with
// each of its gestures after resampling both to the same number of points, scaling them to a unit
// box and moving them to the origin; the gesture at the smallest cloud-matching distance wins.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GestureRecognizer
{
    [Serializable]
    public class Point
    {
        public int StrokeID;
        public Vector2 Position;

        public Point(int strokeId, float x, float y)
        {
            StrokeID = strokeId;
            Position = new Vector2(x, y);
        }
    }

    [Serializable]
    public class Gesture
    {
        internal const int SampleCount = 32;

        public string Name;
        /// <summary>The points as drawn.</summary>
        public Point[] OriginalPoints;

        private Point[] _normalized;

        public Gesture(Point[] points, string name)
        {
            Name = name;
            OriginalPoints = points ?? new Point[0];
        }

        /// <summary>Resampled, scaled and centred copy used for matching.</summary>
        internal Point[] Normalized
        {
            get
            {
                if (_normalized == null) _normalized = CloudMatcher.Normalize(OriginalPoints, SampleCount);
                return _normalized;
            }
        }
    }

    public class Result
    {
        /// <summary>Name of the best matching gesture; empty when the library has none.</summary>
        public string Name;
        /// <summary>1 for a perfect match, falling towards 0 as the distance grows.</summary>
        public float Score;
        /// <summary>Cloud-matching distance to the best gesture.</summary>
        public float Distance;

        public Result(string name, float distance)
        {
            Name = name;
            Distance = distance;
            Score = float.IsInfinity(distance) ? 0f : 1f / (1f + distance);
        }
    }

    [Serializable]
    public class GestureLibrary
    {
        public List<Gesture> Gestures = new List<Gesture>();

        /// <summary>Finds the library's gesture closest to the drawn one.</summary>
        public Result Recognize(Gesture gesture)
        {
            string best = string.Empty;
            float bestDistance = float.PositiveInfinity;
            Point[] candidate = gesture.Normalized;
            foreach (Gesture g in Gestures)
            {
                float d = CloudMatcher.GreedyMatch(candidate, g.Normalized);
                if (d < bestDistance)
                {
                    bestDistance = d;
                    best = g.Name;
                }
            }
            return new Result(best, bestDistance);
        }
    }

    public static class Utility
    {
        /// <summary>The world position at depth in front of cam under the given screen point.</summary>
        public static Vector3 WorldCoordinateForGesturePoint(Vector2 point, Camera cam, float depth)
        {
            return cam.ScreenToWorldPoint(new Vector3(point.x, point.y, depth));
        }
    }

    /// <summary>Point-cloud matching of two normalised gestures of equal size.</summary>
    internal static class CloudMatcher
    {
        internal static Point[] Normalize(Point[] points, int n)
        {
            Point[] p = Resample(points, n);
            // Scale to a unit box, keeping the shape's proportions.
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            foreach (Point q in p)
            {
                minX = Math.Min(minX, q.Position.x); maxX = Math.Max(maxX, q.Position.x);
                minY = Math.Min(minY, q.Position.y); maxY = Math.Max(maxY, q.Position.y);
            }
            float size = Math.Max(maxX - minX, maxY - minY);
            if (size <= 0f) size = 1f;
            float cx = 0f, cy = 0f;
            var scaled = new Point[p.Length];
            for (int i = 0; i < p.Length; i++)
            {
                scaled[i] = new Point(p[i].StrokeID, (p[i].Position.x - minX) / size, (p[i].Position.y - minY) / size);
                cx += scaled[i].Position.x; cy += scaled[i].Position.y;
            }
            cx /= p.Length; cy /= p.Length;
            for (int i = 0; i < scaled.Length; i++)
                scaled[i].Position = new Vector2(scaled[i].Position.x - cx, scaled[i].Position.y - cy);
            return scaled;
        }

        /// <summary>n points spread evenly along the strokes (no step jumps between two strokes).</summary>
        private static Point[] Resample(Point[] points, int n)
        {
            if (points.Length == 0) points = new[] { new Point(0, 0f, 0f) };
            var src = new List<Point>();
            foreach (Point q in points) src.Add(new Point(q.StrokeID, q.Position.x, q.Position.y));
            float length = 0f;
            for (int i = 1; i < src.Count; i++)
                if (src[i].StrokeID == src[i - 1].StrokeID) length += Vector2.Distance(src[i - 1].Position, src[i].Position);
            var result = new List<Point> { src[0] };
            if (length > 0f)
            {
                float interval = length / (n - 1);
                float walked = 0f;
                for (int i = 1; i < src.Count && result.Count < n; i++)
                {
                    if (src[i].StrokeID != src[i - 1].StrokeID) continue;
                    float d = Vector2.Distance(src[i - 1].Position, src[i].Position);
                    if (walked + d >= interval && d > 0f)
                    {
                        float t = (interval - walked) / d;
                        Vector2 pos = Vector2.Lerp(src[i - 1].Position, src[i].Position, t);
                        var q = new Point(src[i].StrokeID, pos.x, pos.y);
                        result.Add(q);
                        src.Insert(i, q);
                        walked = 0f;
                    }
                    else walked += d;
                }
            }
            Point last = src[src.Count - 1];
            while (result.Count < n) result.Add(new Point(last.StrokeID, last.Position.x, last.Position.y));
            return result.ToArray();
        }

        /// <summary>Smallest weighted matching distance over several starting points, both ways.</summary>
        internal static float GreedyMatch(Point[] a, Point[] b)
        {
            int n = a.Length;
            int step = Math.Max(1, (int)Math.Floor(Math.Pow(n, 0.5)));
            float min = float.PositiveInfinity;
            for (int i = 0; i < n; i += step)
            {
                min = Math.Min(min, CloudDistance(a, b, i));
                min = Math.Min(min, CloudDistance(b, a, i));
            }
            return min;
        }

        private static float CloudDistance(Point[] a, Point[] b, int start)
        {
            int n = a.Length;
            var matched = new bool[n];
            float sum = 0f;
            int i = start;
            do
            {
                int index = -1;
                float min = float.PositiveInfinity;
                for (int j = 0; j < n; j++)
                {
                    if (matched[j]) continue;
                    float d = Vector2.Distance(a[i].Position, b[j].Position);
                    if (d < min) { min = d; index = j; }
                }
                matched[index] = true;
                float weight = 1f - ((i - start + n) % n) / (float)n;
                sum += weight * min;
                i = (i + 1) % n;
            } while (i != start);
            return sum;
        }
    }
}
