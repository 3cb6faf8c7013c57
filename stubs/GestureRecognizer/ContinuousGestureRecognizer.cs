// Stand-in for the GestureRecognizer library's continuous recognizer, not the library itself.
// Each template and the drawn stroke are scaled into a 1000-unit box around their centre and
// resampled so that neighbouring points lie samplePointDistance apart along the template; the stroke
// is compared point by point with each template and the distances are turned into probabilities that
// add up to 1, best first.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GestureRecognizer
{
    /// <summary>
    /// Each recognize call normalises the stroke once and every template afresh, then resamples
    /// both to the template's point count, ceil(path length / samplePointDistance) + 1 and at least
    /// 2, so a template 2000 units long at distance 100 gives 21 points. Mean distances become
    /// Gaussian weights with sigma 100; when every weight underflows to 0, each result gets
    /// 1/count. Null or empty point lists normalise to one point at the origin.
    /// </summary>
    public class ContinuousGestureRecognizer
    {
        private const float NormalizedSpace = 1000f;

        [Serializable]
        public class Template
        {
            public string id;
            public List<Vector2> points;

            public Template(string id, List<Vector2> points)
            {
                this.id = id;
                this.points = points;
            }
        }

        public class Result
        {
            public Template template;
            public double prob;
            /// <summary>Mean point distance to the template, in the 1000-unit space.</summary>
            public double distance;
        }

        private readonly List<Template> _templates;
        private readonly int _samplePointDistance;

        public ContinuousGestureRecognizer(List<Template> templates, int samplePointDistance)
        {
            _templates = templates ?? new List<Template>();
            _samplePointDistance = Math.Max(1, samplePointDistance);
        }

        /// <summary>One result per template, most probable first.</summary>
        public List<Result> recognize(List<Vector2> input)
        {
            var results = new List<Result>();
            List<Vector2> stroke = Normalize(input);
            foreach (Template t in _templates)
            {
                List<Vector2> shape = Normalize(t.points);
                int count = Math.Max(2, (int)Math.Ceiling(PathLength(shape) / _samplePointDistance) + 1);
                List<Vector2> a = Resample(shape, count);
                List<Vector2> b = Resample(stroke, count);
                double sum = 0;
                for (int i = 0; i < count; i++) sum += Vector2.Distance(a[i], b[i]);
                results.Add(new Result { template = t, distance = sum / count });
            }
            // Distances become weights exp(-(d/sigma)^2 / 2), normalised to sum to 1.
            const double sigma = NormalizedSpace * 0.1;
            double total = 0;
            foreach (Result r in results)
            {
                r.prob = Math.Exp(-0.5 * (r.distance / sigma) * (r.distance / sigma));
                total += r.prob;
            }
            foreach (Result r in results) r.prob = total > 0 ? r.prob / total : 1.0 / results.Count;
            results.Sort((x, y) => y.prob.CompareTo(x.prob));
            return results;
        }

        private static List<Vector2> Normalize(List<Vector2> points)
        {
            var result = new List<Vector2>();
            if (points == null || points.Count == 0) { result.Add(Vector2.zero); return result; }
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            float cx = 0f, cy = 0f;
            foreach (Vector2 p in points)
            {
                minX = Math.Min(minX, p.x); maxX = Math.Max(maxX, p.x);
                minY = Math.Min(minY, p.y); maxY = Math.Max(maxY, p.y);
                cx += p.x; cy += p.y;
            }
            cx /= points.Count; cy /= points.Count;
            float size = Math.Max(maxX - minX, maxY - minY);
            float scale = size > 0f ? NormalizedSpace / size : 1f;
            foreach (Vector2 p in points) result.Add(new Vector2((p.x - cx) * scale, (p.y - cy) * scale));
            return result;
        }

        private static float PathLength(List<Vector2> points)
        {
            float length = 0f;
            for (int i = 1; i < points.Count; i++) length += Vector2.Distance(points[i - 1], points[i]);
            return length;
        }

        /// <summary>count points spread evenly along the path.</summary>
        private static List<Vector2> Resample(List<Vector2> points, int count)
        {
            var result = new List<Vector2>(count);
            float length = PathLength(points);
            if (points.Count < 2 || length <= 0f)
            {
                for (int i = 0; i < count; i++) result.Add(points[0]);
                return result;
            }
            float interval = length / (count - 1);
            result.Add(points[0]);
            int seg = 1;
            float segStart = 0f; // path length at points[seg - 1]
            for (int k = 1; k < count - 1; k++)
            {
                float target = k * interval;
                while (seg < points.Count - 1 && segStart + Vector2.Distance(points[seg - 1], points[seg]) < target)
                {
                    segStart += Vector2.Distance(points[seg - 1], points[seg]);
                    seg++;
                }
                float d = Vector2.Distance(points[seg - 1], points[seg]);
                float t = d > 0f ? Mathf.Clamp01((target - segStart) / d) : 0f;
                result.Add(Vector2.Lerp(points[seg - 1], points[seg], t));
            }
            result.Add(points[points.Count - 1]);
            return result;
        }
    }
}
