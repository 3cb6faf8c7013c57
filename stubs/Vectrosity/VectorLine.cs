// Stand-in for the Vectrosity line-drawing library's VectorLine, not the library itself.
// A line keeps its own object (with a RectTransform, placed on a canvas or in the 3D scene), its
// point list (the caller's list, so later edits to it are seen), texture, width, colour, type and
// joins. It draws nothing: Draw and Draw3D only note how many points the line held when drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public class VectorLine
    {
        private static Camera _camera3D;

        private readonly GameObject _go;
        private readonly List<Vector2> _points2D;
        private readonly List<Vector3> _points3D;
        private float _width;

        public Texture texture;
        public LineType lineType;
        public Joins joins;
        public Color color = Color.white;

        /// <summary>Number of points at the last Draw or Draw3D.</summary>
        public int drawnPointCount { get; private set; }

        public VectorLine(string name, List<Vector2> points, Texture texture, float width, LineType lineType)
            : this(name, points, texture, width, lineType, Joins.None) { }

        public VectorLine(string name, List<Vector2> points, Texture texture, float width, LineType lineType, Joins joins)
            : this(name, texture, width, lineType, joins)
        {
            _points2D = points;
        }

        public VectorLine(string name, List<Vector3> points, Texture texture, float width, LineType lineType, Joins joins)
            : this(name, texture, width, lineType, joins)
        {
            _points3D = points;
        }

        private VectorLine(string name, Texture texture, float width, LineType lineType, Joins joins)
        {
            _go = new GameObject(name, typeof(RectTransform));
            this.texture = texture;
            _width = width;
            this.lineType = lineType;
            this.joins = joins;
        }

        public RectTransform rectTransform { get { return (RectTransform)_go.transform; } }

        public bool active
        {
            get { return _go.activeSelf; }
            set { _go.SetActive(value); }
        }

        public int layer
        {
            get { return _go.layer; }
            set { _go.layer = value; }
        }

        public void SetWidth(float width) { _width = width; }

        /// <summary>Moves the line onto the canvas (keeping its local placement).</summary>
        public void SetCanvas(Canvas canvas)
        {
            _go.transform.SetParent(canvas != null ? canvas.transform : null, false);
        }

        /// <summary>The camera that 3D lines are drawn for.</summary>
        public static void SetCamera3D(Camera camera) { _camera3D = camera; }

        public void Draw()
        {
            if (!active) return;
            drawnPointCount = _points2D != null ? _points2D.Count : (_points3D != null ? _points3D.Count : 0);
        }

        public void Draw3D()
        {
            if (!active || _camera3D == null) return;
            drawnPointCount = _points3D != null ? _points3D.Count : (_points2D != null ? _points2D.Count : 0);
        }

        /// <summary>Destroys the line's object and clears the caller's reference.</summary>
        public static void Destroy(ref VectorLine line)
        {
            if (line == null) return;
            Object.Destroy(line._go);
            line = null;
        }
    }
}
