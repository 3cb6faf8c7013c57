/*
 * Builds a flowing water ribbon that follows a route through grid tiles and redraws it as a mesh
 * every frame. StartPath, ResetToStart and AddTileToPath fill three parallel point lists: the
 * centre, plus _path1 and _path2 for the sides. They start with a shoreline lead-in and then add
 * entry, centre and exit points per tile. Update walks _pathTime along these lists, moving this
 * object and the leftPath and rightPath markers and steering the water front particles. LateUpdate
 * drops evenly spaced trail points behind those markers, and UpdateMesh turns the side points into
 * a textured strip. Start must run first, since it creates the lists and mesh that ClearTrail and
 * LateUpdate use.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.Overflow
{
    /// <summary>
    /// The MeshFilter receives the runtime mesh created in Start, and the MeshRenderer draws it.
    /// </summary>
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    public class OverflowWaterTrail : MonoBehaviour
    {
        /// <summary>
        /// Marker moved along _path1 by Update; its position feeds _trailPointsLeft and so the
        /// even-indexed vertices of the strip.
        /// </summary>
        public Transform leftPath;
        /// <summary>
        /// Marker moved along _path2 by Update; its position feeds _trailPointsRight and so the
        /// odd-indexed vertices.
        /// </summary>
        public Transform rightPath;
        /// <summary>
        /// Optional particle effect at the head of the water; Update starts and stops it, switches
        /// its object on and off and sets its start speed.
        /// </summary>
        public ParticleSystem waterFrontFX;

        /// <summary>
        /// U coordinate of the _path1 edge; the _path2 edge uses this plus uvTrailWidth.
        /// </summary>
        public float uvTrailOffsetX = 0;
        /// <summary>
        /// Distance between the two side paths; each side sits half of it from the centre.
        /// </summary>
        public float trailWidth;

        public float bridgeDropHeight = 0.025f;

        /// <summary>
        /// Path points advanced per second: _pathTime grows by trailSpeed times the frame time, and
        /// each whole unit moves the head one point along _path.
        /// </summary>
        public float trailSpeed;

        /// <summary>
        /// World length of one tile; route points are spaced half of it apart, and it also sets the
        /// trail segment width.
        /// </summary>
        public float tileLength = 1;
        public Vector3 trailStartOffset;

        public bool doWaterFront;
        /// <summary>
        /// Read over 0..1 in UpdateMesh to lower young trail points; the drop is scaled by one
        /// minus the curve value.
        /// </summary>
        public AnimationCurve waterFront;

        public bool doWave;
        /// <summary>
        /// Sampled with a looping time to raise or lower both trail edges by 0.05 times the curve
        /// value.
        /// </summary>
        public AnimationCurve wave;

        public float uvTrailWidth = 1;
        /// <summary>
        /// World length covered by one full V repeat of the texture along the trail.
        /// </summary>
        public float uvTrailLength = 1;

        /// <summary>
        /// Trail points per tile length; also sets how many points at the tail fade in alpha (one
        /// and a half tiles' worth).
        /// </summary>
        public int segmentsPerTile = 16;

        /// <summary>
        /// Fixed spacing between committed trail points, tileLength / segmentsPerTile; for 1 and 16
        /// that is 0.0625.
        /// </summary>
        float _segmentWidth = 0;

        /// <summary>
        /// Centre line of the trail. The last entry is the live head that LateUpdate rewrites each
        /// frame; earlier entries are committed points spaced _segmentWidth apart.
        /// </summary>
        List<Vector3> _trailPoints;

        /// <summary>
        /// Side trail points kept index-parallel with _trailPoints; each pair becomes the two
        /// vertices of one cross-section of the strip.
        /// </summary>
        List<Vector3> _trailPointsLeft;
        List<Vector3> _trailPointsRight;
        /// <summary>
        /// _pathTime recorded for each trail point, parallel to _trailPoints.
        /// </summary>
        List<float> _trailUVs;

        /// <summary>
        /// Per-point age pair; both halves grow by half the frame time in Update, and UpdateMesh
        /// reads x for the wave and water-front shaping. It holds one fewer entry than
        /// _trailPoints, so the head point has none.
        /// </summary>
        List<Vector2> _trailPointHeights;

        /// <summary>
        /// Tiles in route order; tile k owns path index 4+2k (centre) and 5+2k (exit), with index 3
        /// as the first tile's entry edge.
        /// </summary>
        List<OverflowTile> _pathTiles;

        /// <summary>
        /// Centre route points; _path1 and _path2 hold the matching side points at the same
        /// indices, and all three lists grow together. Indices 0 to 2 are the shoreline lead-in.
        /// </summary>
        List<Vector3> _path;
        List<Vector3> _path1;
        List<Vector3> _path2;

        /// <summary>
        /// Index of the path point the head is moving away from; it moves on whenever _pathTime
        /// crosses a whole number.
        /// </summary>
        int _currentPathIndex;

        /// <summary>
        /// Buffers grow in steps of this many vertices, which is room for 384 trail points per
        /// step.
        /// </summary>
        const int vertexCountIncrement = 768;
        /// <summary>
        /// Multiplier for the next buffer size; 1 means no buffer has been allocated yet.
        /// </summary>
        int vertexBufferIncrements = 1;

        Mesh _mesh;

        /// <summary>
        /// Route progress in path-point units: the integer part tracks _currentPathIndex and the
        /// fraction is the blend toward the next point.
        /// </summary>
        float _pathTime;

        /// <summary>
        /// Last committed centre point; LateUpdate measures the head's distance from it to decide
        /// when to commit more points.
        /// </summary>
        Vector3 _lastTrailPoint;

        /// <summary>
        /// Mesh buffers reused between frames, with two vertices and six triangle indices per trail
        /// point; GrowMesh replaces them when the trail outgrows them.
        /// </summary>
        Vector3[] _vertices;
        int[] _triangles;
        Vector3[] _normals;
        Vector2[] _uvs;
        Color32[] _colors;

        /// <summary>
        /// Set by Update when the head is on the raised part of a cross tile; UpdateMesh uses it to
        /// decide the fallen-to-bottom shaping.
        /// </summary>
        bool _waterFrontOnBridge;
        /// <summary>
        /// Whether the front effect was shown last frame, so Play is called only on the change from
        /// hidden to shown.
        /// </summary>
        bool _lastShowWaterFront;

        /// <summary>
        /// While positive, Update counts it down and holds the head in place instead of advancing.
        /// </summary>
        float _bridgeWaitTime = -1;

        /// <summary>
        /// Trail indices that UpdateMesh and SetTrailPoints compare against; a negative value turns
        /// off the checks that use them, and each reset here sets -1.
        /// </summary>
        int _bridgeTrailStartIndex = -1;
        int _bridgeTrailEndIndex = -1;

        /// <summary>
        /// Height-time pair given to each new entry of _trailPointHeights; ClearTrail sets it to
        /// zero so new points start young.
        /// </summary>
        Vector2 _startingTrailHeightTime;

        public int CurrentPathIndex
        {
            get { return _currentPathIndex; }
        }

        /// <summary>
        /// Tile under the head, floor((index - 3) / 2): index 2 gives -1 (lead-in), 3 and 4 give 0,
        /// and 5 and 6 give 1, matching the entry-centre-exit layout of _path.
        /// </summary>
        public int CurrentTileIndex
        {
            get { return Mathf.FloorToInt((float)(_currentPathIndex - 3) / 2); }
        }

        /// <summary>
        /// True once the head is on or past the final path point, which is when Update stops
        /// advancing.
        /// </summary>
        public bool AtEndOfPath
        {
            get { return _currentPathIndex >= _path.Count - 1; }
        }

        /// <summary>
        /// Runs before the first frame: sets the segment width, creates the lists and a dynamic
        /// mesh, gives the mesh to the MeshFilter and seeds the trail through ClearTrail, which
        /// needs both to exist.
        /// </summary>
        void Start()
        {
            _segmentWidth = tileLength / segmentsPerTile;

            _trailPoints = new List<Vector3>();

            _trailPointsLeft = new List<Vector3>();
            _trailPointsRight = new List<Vector3>();
            _trailUVs = new List<float>();

            _trailPointHeights = new List<Vector2>();

            _mesh = new Mesh();
            // MarkDynamic hints that the mesh is rewritten often, as UpdateMesh does every frame.
            _mesh.MarkDynamic();

            var meshFilter = GetComponent<MeshFilter>();
            if (meshFilter)
            {
                meshFilter.mesh = _mesh;
            }

            ClearTrail();
        }

        /// <summary>
        /// Same formula as CurrentTileIndex but with integer division, which rounds toward zero, so
        /// path index 2 gives 0 here rather than -1.
        /// </summary>
        int GetTileIndexFromPathIndex(int inPathIndex)
        {
            var tileIndex = (inPathIndex - 3) / 2;
            return tileIndex;
        }

        void Update()
        {
            // Moves and steers only while a route exists and the head has not reached its last
            // point; otherwise the else branch below sets the front effect's speed.
            if (_path != null && _currentPathIndex < _path.Count - 1)
            {
                if (_bridgeWaitTime > 0)
                {
                    _bridgeWaitTime -= Time.deltaTime;
                }
                else
                {
                    // Example: trailSpeed 2 at 60 frames per second adds about 0.033 per frame, so
                    // a path point is passed every 15 frames.
                    float speed = Time.deltaTime * trailSpeed;

                    _pathTime += speed;
                    // Compares the integer part before and after the step; 2.98 to 3.01 changes 2
                    // to 3 and moves the index on. A step larger than one unit still advances only
                    // one index.
                    if (Mathf.FloorToInt(_pathTime - speed) != Mathf.FloorToInt(_pathTime))
                    {
                        _currentPathIndex++;
                    }

                    // Returning here skips the rest of Update for this frame, including the front
                    // effect and the height aging.
                    if (_currentPathIndex >= _path.Count -1)
                        return;

                    var nextPathIndex = _currentPathIndex + 1;
                    // The fraction of _pathTime is the blend between the two points; 3.25 blends a
                    // quarter of the way.
                    var lerp = Mathf.Repeat(_pathTime, 1);

                    var pos = Vector3.Lerp(_path[_currentPathIndex], _path[nextPathIndex], lerp);
                    // LookAt runs before the move, so the object faces its new position from its
                    // old one.
                    transform.LookAt(pos);
                    transform.position = pos;

                    // The side markers use the same index and blend, which keeps them level with
                    // the centre at each cross-section.
                    var pos1 = Vector3.Lerp(_path1[_currentPathIndex], _path1[nextPathIndex], lerp);
                    leftPath.position = pos1;

                    var pos2 = Vector3.Lerp(_path2[_currentPathIndex], _path2[nextPathIndex], lerp);
                    rightPath.position = pos2;
                }

                // The water front is shown at full speed unless the tile rules below change it.
                var tileIndex = CurrentTileIndex;

                var nextTileIndex = GetTileIndexFromPathIndex(CurrentPathIndex + 1);

                bool showWaterFront = true;
                float newSpeed = 1;
                _waterFrontOnBridge = false;

                // On a cross tile, _path1 heights are compared with 0.12, the amount
                // CalculatePathPointsForLocation lowers a crossing by. Heading into a low point
                // hides the front. Leaving one keeps it hidden until the head climbs above 0.075,
                // and then it runs at quarter speed.
                if (tileIndex >= 0 && _pathTiles[tileIndex].type == OverflowTile.TileType.Cross)
                {                                        
                    if (_path1[CurrentPathIndex + 1].y < 0.12f)
                    {
                        showWaterFront = false;
                    }
                    else if (_path1[CurrentPathIndex].y < 0.12f)
                    {
                        if (transform.position.y < 0.075f)
                        {
                            showWaterFront = false;
                        }
                        else
                        {
                            newSpeed = .25f;
                        }
                    }
                    
                    // A current side point at or above 0.12 counts as being on the raised part,
                    // and it slows the front to 0.75.
                    if (_path1[CurrentPathIndex].y >= 0.12f)
                    {
                        if (_path1[CurrentPathIndex].y >= 0.12f)
                        {
                            _waterFrontOnBridge = true;
                            newSpeed = 0.75f;
                        }
                    }
                }

                // On other tiles, the front slows as the head nears a following cross tile or the
                // last path segment; the && binds before the ||.
                if (tileIndex >= 0 && _pathTiles[tileIndex].type != OverflowTile.TileType.Cross)
                {
                    if (nextTileIndex < _pathTiles.Count - 1 && _pathTiles[nextTileIndex].type == OverflowTile.TileType.Cross ||
                        _currentPathIndex == _path.Count - 2)
                    {
                        var dist = Vector3.Distance(transform.position, _path[CurrentPathIndex + 1]);
                        // Speed falls with distance to the next point: with tileLength 1, 0.5 away
                        // gives 1.25 clamped to 1, 0.25 gives 0.75, and arrival gives 0.25.
                        newSpeed = Mathf.Clamp01((dist / (tileLength * 0.5f)) + 0.25f);
                    }
                }

                if (waterFrontFX)
                {
                    // Play is called only on the change from hidden to shown; hiding stops the
                    // effect if it is playing or was shown last frame.
                    if (showWaterFront && !_lastShowWaterFront)
                    {
                        waterFrontFX.Play();
                    }
                    else if (!showWaterFront)
                    {
                        if (waterFrontFX.isPlaying || _lastShowWaterFront)
                        {
                            waterFrontFX.Stop();
                        }
                    }

                    // startSpeed hands back a MinMaxCurve value, so it is changed and then
                    // assigned back through the module.
                    var main = waterFrontFX.main;
                    var startSpeed = main.startSpeed;
                    startSpeed.constant = newSpeed;
                    main.startSpeed = startSpeed;

                    _lastShowWaterFront = showWaterFront;
                }
            }
            else if (waterFrontFX)
            {
                // With no route, or at its end, the front particles get a small negative start
                // speed.
                var main = waterFrontFX.main;
                var startSpeed = main.startSpeed;
                startSpeed.constant = -0.2f;
                main.startSpeed = startSpeed;
            }

            if (waterFrontFX)
            {
                // The effect object is active only after the head passes the first two lead-in
                // points, and SetActive is called only when that state changes.
                var showFrontFX = _path != null && _currentPathIndex > 1;
                if ((showFrontFX && !waterFrontFX.gameObject.activeSelf) ||
                    (!showFrontFX && waterFrontFX.gameObject.activeSelf))
                {
                    waterFrontFX.gameObject.SetActive(showFrontFX);
                }
            }

            // Ages every height entry by half the frame time, so an entry's x reaches 0.25 after
            // half a second and the looping wave repeats every two seconds.
            for (int i = 0; i < _trailPointHeights.Count; i++)
            {
                var point = _trailPointHeights[i];
                point.x += Time.deltaTime / 2;
                point.y += Time.deltaTime / 2;
                _trailPointHeights[i] = point;
            }
        }

        void LateUpdate()
        {            
            // The last entry of each trail list is the live head; ClearTrail keeps at least two
            // entries, so this index is valid.
            var trailIndex = _trailPoints.Count - 1;

            var lastPoint = _trailPoints[trailIndex];
            lastPoint = transform.position; //use the current position
            _trailPoints[trailIndex] = lastPoint;

            var lastPointL = _trailPointsLeft[trailIndex];
            lastPointL = leftPath.transform.position;
            _trailPointsLeft[trailIndex] = lastPointL;

            var lastPointR = _trailPointsRight[trailIndex];
            lastPointR = rightPath.transform.position;
            _trailPointsRight[trailIndex] = lastPointR;

            var trailUV = _trailUVs[trailIndex];
            trailUV = _pathTime;
            _trailUVs[trailIndex] = trailUV;

            // Distance is measured from the last committed point, not from the previous frame's
            // head.
            float dist = Vector3.Distance(lastPoint, _lastTrailPoint);

            // One commit per full segment width: with width 0.0625 and 0.15 covered, two points
            // are committed and the remaining 0.025 waits for later frames.
            while (dist >= _segmentWidth)
            {
                SetTrailPoints();

                dist -= _segmentWidth;
            }

            UpdateMesh(); //update mesh
        }

        /// <summary>
        /// Commits the live head as a fixed point exactly one segment width from the previous
        /// committed point, along the head's direction. It then appends a fresh live head at the
        /// current position to the centre, both sides, the UV list and the height list. Called
        /// repeatedly in one frame, each commit lands one width further on.
        /// </summary>
        void SetTrailPoints()
        {
            //previous point
            var trailIndex = _trailPoints.Count - 1;

            // Snapping the live point onto the segment keeps centre points evenly spaced whatever
            // the frame rate.
            var dir = _trailPoints[trailIndex] - _lastTrailPoint;
            var pos = _lastTrailPoint + (dir.normalized * _segmentWidth);
            _trailPoints[trailIndex] = pos; //set the real position

            _trailPoints.Add(transform.position);

            float leftStepScale = 1;
            float rightStepScale = 1;
            // Side steps are scaled by the side segment's length over the centre's half-tile
            // spacing, so the shorter edge of a turn takes shorter steps. Example: a 0.25 side
            // segment with tileLength 1 gives scale 0.5 and a 0.03125 step.
            if (CurrentPathIndex < _path.Count - 1)
            {
                leftStepScale = Vector3.Distance(_path1[CurrentPathIndex], _path1[CurrentPathIndex + 1]) / (tileLength * 0.5f);
                rightStepScale = Vector3.Distance(_path2[CurrentPathIndex], _path2[CurrentPathIndex + 1]) / (tileLength * 0.5f);
            }

            // Sides step from their own previous committed point (index - 1) rather than from
            // _lastTrailPoint; ClearTrail's two seed entries make index - 1 valid on the first
            // commit.
            dir = _trailPointsLeft[trailIndex] - _trailPointsLeft[trailIndex - 1];
            var posL = _trailPointsLeft[trailIndex - 1] + (dir.normalized * (_segmentWidth * leftStepScale));
            _trailPointsLeft[trailIndex] = posL; //set the real position

            _trailPointsLeft.Add(leftPath.transform.position);

            dir = _trailPointsRight[trailIndex] - _trailPointsRight[trailIndex - 1];
            var posR = _trailPointsRight[trailIndex - 1] + (dir.normalized * (_segmentWidth * rightStepScale));
            _trailPointsRight[trailIndex] = posR; //set the real position
            
            _trailPointsRight.Add(rightPath.transform.position);

            _trailUVs.Add(_pathTime);

            // New height entries take _startingTrailHeightTime; this copies the newest entry into
            // it only when a bridge start index is set, no wait is running, and its x is still at
            // or below zero.
            if (_bridgeTrailStartIndex >= 0 && _bridgeWaitTime <= 0 && _startingTrailHeightTime.x <= 0)
            {
                _startingTrailHeightTime = _trailPointHeights[_trailPointHeights.Count - 1];
            }

            _trailPointHeights.Add(_startingTrailHeightTime);

            trailIndex++;

            // The centre point just committed becomes the reference for the next distance check.
            _lastTrailPoint = pos;
        }

        /// <summary>
        /// Empties the trail and seeds two identical entries at the object's position for the
        /// centre and each side, since LateUpdate and SetTrailPoints read the last and
        /// second-to-last entries. The side seeds sit half the trail width either side along x, and
        /// the markers are moved there too. Only one height entry is added, which keeps heights one
        /// shorter than the points.
        /// </summary>
        public void ClearTrail()
        {
            _mesh.Clear();

            // Allocates the buffers on the first call; later calls grow them only if they are too
            // small.
            GrowMesh();

            _trailPoints.Clear();

            _trailPointsLeft.Clear();
            _trailPointsRight.Clear();
            _trailUVs.Clear();

            _trailPointHeights.Clear();

            _lastTrailPoint = transform.position;
            _trailPoints.Add(_lastTrailPoint);
            _trailPoints.Add(_lastTrailPoint);

            var pointL = _lastTrailPoint;
            pointL.x += trailWidth * 0.5f;
            leftPath.transform.position = pointL;

            var pointR = _lastTrailPoint;
            pointR.x -= trailWidth * 0.5f;
            rightPath.transform.position = pointR;

            _trailPointsLeft.Add(pointL);
            _trailPointsLeft.Add(pointL);

            _trailPointsRight.Add(pointR);
            _trailPointsRight.Add(pointR);

            _trailUVs.Add(0);
            _trailUVs.Add(0);

            _startingTrailHeightTime = Vector2.zero;
            _trailPointHeights.Add(_startingTrailHeightTime);
        }

        /// <summary>
        /// Allocates the mesh arrays at 768 vertices on the first call. When the trail needs more
        /// vertices than the array holds, it replaces them with the next multiple: 1536, then 2304,
        /// and so on. Colours start white with full alpha, and UpdateMesh lowers the alpha at the
        /// tail.
        /// </summary>
        void GrowMesh()
        {
            int desiredVertexCount = -1;
            // The first test short-circuits, so _vertices is not read before it exists.
            if (vertexBufferIncrements == 1 || _vertices.Length < (_trailPoints.Count * 2))
            {
                desiredVertexCount = vertexCountIncrement * vertexBufferIncrements;
                vertexBufferIncrements++;
            }

            if (desiredVertexCount > 0)
            {
                _vertices = new Vector3[desiredVertexCount];
                // Three indices per vertex equals six per trail point, which is one quad per
                // point.
                _triangles = new int[desiredVertexCount * 3];
                _normals = new Vector3[desiredVertexCount];
                _uvs = new Vector2[desiredVertexCount];

                _colors = new Color32[desiredVertexCount];

                for (int i = 0; i < _colors.Length; i++)
                {
                    _colors[i] = Color.white;
                }
            }
        }

        /// <summary>
        /// Sets the height of the final point in all three route lists together so they stay level;
        /// the route must hold at least one point.
        /// </summary>
        public void SetLastPathPointY(float inY)
        {
            var lastIndex = _path.Count - 1;

            var point = _path[lastIndex];
            point.y = inY;
            _path[lastIndex] = point;

            point = _path1[lastIndex];
            point.y = inY;
            _path1[lastIndex] = point;

            point = _path2[lastIndex];
            point.y = inY;
            _path2[lastIndex] = point;
        }

        /// <summary>
        /// Discards any route and rebuilds only the three lead-in points from the shoreline start,
        /// without moving this object, then clears the trail. Tiles can then be appended one at a
        /// time with AddTileToPath.
        /// </summary>
        public void ResetToStart()
        {
            var instance = OverflowGameManager.instance;

            _currentPathIndex = 0;
            _pathTime = 0;

            _pathTiles = new List<OverflowTile>();
            _path = new List<Vector3>();
            _path1 = new List<Vector3>();
            _path2 = new List<Vector3>();

            _waterFrontOnBridge = false;

            _bridgeWaitTime = -1;
            _bridgeTrailStartIndex = -1;
            _bridgeTrailEndIndex = -1;

            var breakLocation = instance.shorelineManager.GetShoreLineStartPos();
            var pathLocation = breakLocation;
            // Side points sit half the trail width either side of the start along x: _path1 at
            // +half, and _path2 a full width back from it.
            pathLocation.x += trailWidth * 0.5f;

            var pathLocation2 = pathLocation;
            pathLocation2.x -= trailWidth;

            _path.Add(breakLocation);
            _path1.Add(pathLocation);
            _path2.Add(pathLocation2);

            // The lead-in goes from the shoreline height to the object's height in two half-tile
            // steps toward -z. Example: start y 0, object y 0.1 and tileLength 1 give points at y
            // 0, 0.05 and 0.1, with z offsets 0, -0.5 and -1.
            var heightDif = transform.position.y - breakLocation.y;

            var offset = new Vector3(0, heightDif / 2, -tileLength * 0.5f);
            _path.Add(breakLocation + offset);
            _path1.Add(pathLocation + offset);
            _path2.Add(pathLocation2 + offset);

            // Doubling the offset puts the third point a full tile from the start, at the object's
            // own height.
            offset += offset;
            _path.Add(breakLocation + offset);
            _path1.Add(pathLocation + offset);
            _path2.Add(pathLocation2 + offset);

            ClearTrail();
        }

        /// <summary>
        /// Appends one tile's points to the route, using the last appended tile as its predecessor
        /// and inNextTile (possibly null) to shape its exit. The first tile also adds its entry
        /// edge, and a goal tile adds only its centre. Points already added for earlier tiles are
        /// not recomputed, so their exits keep the shape from the next tile they were given.
        /// </summary>
        public void AddTileToPath(OverflowTile inTile, OverflowTile inNextTile)
        {
            var instance = OverflowGameManager.instance;
            var grid = instance.grid;

            var tilePath = new List<Vector3>();
            var tilePath1 = new List<Vector3>();
            var tilePath2 = new List<Vector3>();

            OverflowTile lastTile = _pathTiles.Count > 0 ? _pathTiles[_pathTiles.Count - 1] : null;
            CalculatePathPointsForLocation(inTile, lastTile, inNextTile, tilePath, tilePath1, tilePath2);

            if (_pathTiles.Count == 0)
            {
                _path.Add(tilePath[0]);
                _path1.Add(tilePath1[0]);
                _path2.Add(tilePath2[0]);
            }

            // Both branches add the centre; only non-goal tiles add the exit edge.
            if (grid.IsGoalTile(inTile))
            {
                _path.Add(tilePath[1]);
                _path1.Add(tilePath1[1]);
                _path2.Add(tilePath2[1]);
            }
            else
            {
                _path.Add(tilePath[1]);
                _path1.Add(tilePath1[1]);
                _path2.Add(tilePath2[1]);

                _path.Add(tilePath[2]);
                _path1.Add(tilePath1[2]);
                _path2.Add(tilePath2[2]);
            }

            _pathTiles.Add(inTile);
        }

        /// <summary>
        /// Rebuilds the whole route from a tile list: the same shoreline lead-in as ResetToStart,
        /// then each tile's points with neighbours taken from the list. It then moves the object to
        /// the start and clears the trail. The list is held by reference, so later AddTileToPath
        /// calls append to it.
        /// </summary>
        public void StartPath(List<OverflowTile> inPathTiles)
        {
            _currentPathIndex = 0;
            _pathTime = 0;

            _pathTiles = inPathTiles;
            _path = new List<Vector3>();
            _path1 = new List<Vector3>();
            _path2 = new List<Vector3>();

            _waterFrontOnBridge = false;

            _bridgeWaitTime = -1;
            _bridgeTrailStartIndex = -1;
            _bridgeTrailEndIndex = -1;

            var instance = OverflowGameManager.instance;
            var grid = instance.grid;

            var tilePath = new List<Vector3>();
            var tilePath1 = new List<Vector3>();
            var tilePath2 = new List<Vector3>();

            var breakLocation = instance.shorelineManager.GetShoreLineStartPos();
            var pathLocation = breakLocation;
            pathLocation.x += trailWidth * 0.5f;

            var pathLocation2 = pathLocation;
            pathLocation2.x -= trailWidth;

            _path.Add(breakLocation);
            _path1.Add(pathLocation);
            _path2.Add(pathLocation2);

            // heightDif and the tile point heights use the object's y from before it is moved to
            // _path[0] below.
            var heightDif = transform.position.y - breakLocation.y;

            var offset = new Vector3(0, heightDif / 2, -tileLength * 0.5f);
            _path.Add(breakLocation + offset);
            _path1.Add(pathLocation + offset);
            _path2.Add(pathLocation2 + offset);

            offset += offset;
            _path.Add(breakLocation + offset);
            _path1.Add(pathLocation + offset);
            _path2.Add(pathLocation2 + offset);

            // Resulting layout: indices 0 to 2 are the lead-in and 3 is the first tile's entry,
            // followed by a centre and an exit per tile; a goal tile adds its centre only.
            for (int i = 0; i < _pathTiles.Count; i++)
            {
                CalculatePathPointsForLocation(i, tilePath, tilePath1, tilePath2);                

                if (i == 0)
                {
                    _path.Add(tilePath[0]);
                    _path1.Add(tilePath1[0]);
                    _path2.Add(tilePath2[0]);
                }

                if (grid.IsGoalTile(_pathTiles[i]))
                {
                    _path.Add(tilePath[1]);
                    _path1.Add(tilePath1[1]);
                    _path2.Add(tilePath2[1]);
                }
                else
                {
                    _path.Add(tilePath[1]);
                    _path1.Add(tilePath1[1]);
                    _path2.Add(tilePath2[1]);

                    _path.Add(tilePath[2]);
                    _path1.Add(tilePath1[2]);
                    _path2.Add(tilePath2[2]);
                }
            }

            // Placing the head at the shoreline start lets ClearTrail seed the trail there.
            if (_path.Count > 0)
            {                                
                var newPos = _path[0];
                transform.position = newPos;
            }            

            ClearTrail();
        }

        /// <summary>
        /// Looks up the tile's neighbours in _pathTiles, passing null at either end of the list.
        /// </summary>
        void CalculatePathPointsForLocation(int inPathIndex, List<Vector3> outMidTrail, List<Vector3> outLeftTrail, List<Vector3> outRightTrail)
        {
            var tile = _pathTiles[inPathIndex];
            var prevTile = inPathIndex > 0 ? _pathTiles[inPathIndex - 1] : null;
            var nextTile = inPathIndex < _pathTiles.Count - 1 ? _pathTiles[inPathIndex + 1] : null;
            CalculatePathPointsForLocation(tile, prevTile, nextTile, outMidTrail, outLeftTrail, outRightTrail);
        }

        /// <summary>
        /// Fills each output list with three points for the tile: the entry edge shared with the
        /// previous tile, the tile centre, and the exit edge toward the next tile. All three are at
        /// the object's current height unless a case below changes it. Grid rows grow toward +z and
        /// columns toward +x here. A missing previous tile means entry from row + 1; a missing next
        /// tile means carrying on straight or, on a turn, an exit picked from the tile's rotation.
        /// </summary>
        void CalculatePathPointsForLocation(OverflowTile inTile, OverflowTile inPrevTile, OverflowTile inNextTile, List<Vector3> outMidTrail, List<Vector3> outLeftTrail, List<Vector3> outRightTrail)
        {
            // The outputs are cleared first so callers can reuse the same lists for every tile.
            outMidTrail.Clear();
            outLeftTrail.Clear();
            outRightTrail.Clear();

            var instance = OverflowGameManager.instance;
            var grid = instance.grid;

            var tileLocation = new OverflowGrid.Location(0, 0);
            var tilePrevLocation = new OverflowGrid.Location(0, 0);
            var tileNextLocation = new OverflowGrid.Location(0, 0);

            Vector3 pos = Vector3.zero;
            Vector3 prevPos = Vector3.zero;
            Vector3 nextPos = Vector3.zero;
                        
            float trailY = transform.position.y;
            float halfTile = tileLength * 0.5f;
            float halfWidth = trailWidth * 0.5f;

            grid.GetTileLocation(inTile, out tileLocation.row, out tileLocation.col);
            pos = inTile.gameObject.transform.position;
            pos.y = trailY;

            if (inPrevTile != null)
            {
                grid.GetTileLocation(inPrevTile, out tilePrevLocation.row, out tilePrevLocation.col);
                prevPos = inPrevTile.gameObject.transform.position;
                prevPos.y = trailY;
            }
            else
            {
                // Without a previous tile, entry is assumed from row + 1, the +z side.
                tilePrevLocation.col = tileLocation.col;
                tilePrevLocation.row = tileLocation.row + 1;
            }

            if (inNextTile != null)
            {
                grid.GetTileLocation(inNextTile, out tileNextLocation.row, out tileNextLocation.col);
                nextPos = inNextTile.gameObject.transform.position;
                nextPos.y = trailY;
            }
            else
            {
                // Without a next tile, the next location defaults to the tile's own; if no case
                // below changes it, the exit point falls into the same-column branch and lands
                // half a tile toward +z.
                tileNextLocation.row = tileLocation.row;
                tileNextLocation.col = tileLocation.col;

                if (inTile.type == OverflowTile.TileType.Straight || inTile.type == OverflowTile.TileType.Cross || grid.IsGoalTile(inTile))
                {
                    //find current relative path, then keep going in same direction
                    if (tilePrevLocation.col == tileLocation.col)//same column - vertical
                    {
                        tileNextLocation.row += (tileLocation.row - tilePrevLocation.row);
                    }
                    else if (tilePrevLocation.row == tileLocation.row)//same row - horizontal
                    {
                        tileNextLocation.col += (tileLocation.col - tilePrevLocation.col);
                    }
                }
                else if (inTile.type == OverflowTile.TileType.Turn)
                {
                    // Rounding lets small float errors still match 0, 90, 180 or 270; any other
                    // value leaves the next location unchanged.
                    int roundY = Mathf.RoundToInt(inTile.TileEulerAngles.y);

                    if (tilePrevLocation.col == tileLocation.col) //in same column
                    {
                        if (tilePrevLocation.row < tileLocation.row) //we are approaching from the top
                        {
                            if (roundY == 0)
                            {
                                tileNextLocation.col = tileLocation.col + 1; //hard turn to right
                            }
                            else if (roundY == 90)
                            {
                                tileNextLocation.col = tileLocation.col - 1; //soft turn to left
                            }
                        }
                        else //approaching from the bottom
                        {
                            if (roundY == 180)
                            {
                                //hard turn to left
                                tileNextLocation.col = tileLocation.col - 1;
                            }
                            else if (roundY == 270)
                            {
                                //soft turn to right
                                tileNextLocation.col = tileLocation.col + 1;
                            }
                        }
                    }
                    else if (tilePrevLocation.row == tileLocation.row) // in same row
                    {
                        if (tilePrevLocation.col < tileLocation.col) //approaching from left
                        {
                            if (roundY == 90)
                            {
                                tileNextLocation.row = tileLocation.row - 1; //hard turn to down
                            }
                            else if (roundY == 180)
                            {
                                tileNextLocation.row = tileLocation.row + 1; //soft turn to up
                            }
                        }
                        else //approaching from right
                        {
                            if (roundY == 0)
                            {
                                tileNextLocation.row = tileLocation.row - 1;
                            }
                            else if (roundY == 270)
                            {
                                tileNextLocation.row = tileLocation.row + 1;
                            }
                        }
                    }
                }
            }

            Vector3 posOffset = pos; // we have to add an offset here, based on the two adjacent points
            var posOffset1 = pos;
            var posOffset2 = pos;

            // For centre side points, a turn places them on a diagonal at half width along both
            // axes, with 0/180 and 90/270 using opposite diagonals.
            int tileRoundedRotation = Mathf.RoundToInt(inTile.TileEulerAngles.y);
            bool flipTrailOrder = false;
            if (inTile.type == OverflowTile.TileType.Turn)
            {
                // calc points
                if (tileRoundedRotation == 0 || tileRoundedRotation == 180) //hard turn
                {
                    posOffset1.x -= halfWidth;
                    posOffset1.z += halfWidth;

                    posOffset2.x += halfWidth;
                    posOffset2.z -= halfWidth;
                }
                else if (tileRoundedRotation == 90 || tileRoundedRotation == 270) // soft turn
                {
                    posOffset1.x -= halfWidth;
                    posOffset1.z -= halfWidth;

                    posOffset2.x += halfWidth;
                    posOffset2.z += halfWidth;
                }

                //check direction
                bool isHardTurnDir = true;
                // isHardTurnDir compares where the water came from with where it goes; previous
                // and next differing in the same sense on both axes (per the checks below) marks
                // the other turn direction.
                if (tileLocation.col == tileNextLocation.col)
                {
                    if ((tilePrevLocation.col < tileNextLocation.col && tilePrevLocation.row < tileNextLocation.row) ||
                        (tilePrevLocation.col > tileNextLocation.col && tilePrevLocation.row > tileNextLocation.row))//soft turn
                    {
                        isHardTurnDir = false;
                    }
                }
                else if (tileLocation.row == tileNextLocation.row)
                {
                    if ((tilePrevLocation.col > tileNextLocation.col && tilePrevLocation.row < tileNextLocation.row) ||
                        (tilePrevLocation.col < tileNextLocation.col && tilePrevLocation.row > tileNextLocation.row))
                    {
                        isHardTurnDir = false;
                    }
                }

                // flipTrailOrder swaps the two centre side points unless direction and rotation
                // pair up as listed, so _path1's centre point stays on the same side as its edge
                // points.
                flipTrailOrder = !(isHardTurnDir && (tileRoundedRotation == 0 || tileRoundedRotation == 270) ||
                    !isHardTurnDir && (tileRoundedRotation == 90 || tileRoundedRotation == 180));
            }
            else if (inTile.type == OverflowTile.TileType.Straight || inTile.type == OverflowTile.TileType.Cross || grid.IsGoalTile(inTile))
            {
                float offsetModForStraight = 0;
                float offsetModForStraight2 = 0;

                // Goal tile: all three centre points are set to height 0.065, and the sides are
                // pulled in by a quarter of half the width.
                if (grid.IsGoalTile(inTile))
                {
                    offsetModForStraight = 0;
                    offsetModForStraight2 = halfWidth * 0.25f;
                    posOffset1.y = 0.065f;
                    posOffset2.y = 0.065f;
                    posOffset.y = 0.065f;
                }

                if (inTile.type == OverflowTile.TileType.Cross)
                {
                    // A cross tile crossed along the axis its rotation selects has its centre
                    // dropped by 0.12, which Update later detects through _path1 heights.
                    if ((tilePrevLocation.col == tileNextLocation.col && (tileRoundedRotation == 0 || tileRoundedRotation == 180)) ||
                        (tilePrevLocation.row == tileNextLocation.row && (tileRoundedRotation == 90 || tileRoundedRotation == 270)))
                    {
                        posOffset.y -= 0.12f;
                        posOffset1.y -= 0.12f;
                        posOffset2.y -= 0.12f;
                    }
                }
                
                // Straight runs offset the sides across the travel axis; travelling toward lower
                // rows or columns sets flipTrailOrder to swap them.
                if (tilePrevLocation.col == tileNextLocation.col) //vertical
                {
                    posOffset1.x -= halfWidth - offsetModForStraight2;
                    posOffset2.x += halfWidth - offsetModForStraight2;

                    if (tilePrevLocation.row > tileNextLocation.row)
                    {
                        flipTrailOrder = true;
                        offsetModForStraight *= -1;
                    }

                    posOffset1.z += offsetModForStraight;
                    posOffset2.z += offsetModForStraight;

                    posOffset.z += offsetModForStraight;
                }
                else if (tilePrevLocation.row == tileNextLocation.row) //horizontal
                {
                    posOffset1.z += halfWidth - offsetModForStraight2;
                    posOffset2.z -= halfWidth - offsetModForStraight2;

                    if (tilePrevLocation.col > tileNextLocation.col)
                    {
                        flipTrailOrder = true;
                        offsetModForStraight *= -1;
                    }            

                    posOffset1.x += offsetModForStraight;
                    posOffset2.x += offsetModForStraight;

                    posOffset.x += offsetModForStraight;
                }
            }

            if (flipTrailOrder)
            {
                var tempOff = posOffset2;
                posOffset2 = posOffset1;
                posOffset1 = tempOff;
            }

            Vector3 posOffsetPrev = pos;
            Vector3 posOffsetPrev1 = pos;
            Vector3 posOffsetPrev2 = pos;
            // The entry edge is half a tile from the centre toward the previous tile, with the
            // sides half a width across. offsetZ flips both signs for the opposite approach, so
            // each side list keeps its side relative to travel. Example: a previous tile at row +
            // 1 gives offsetZ -1, putting the entry at z + halfTile and _path1's entry at x +
            // halfWidth.
            if (inPrevTile != null)
            {
                if (tilePrevLocation.col == tileLocation.col) // in same column, line up vertically, get offset pos
                {
                    float offsetZ = 1;

                    if (tilePrevLocation.row > tileLocation.row)
                    {
                        offsetZ *= -1;
                    }

                    posOffsetPrev.z -= (halfTile * offsetZ);

                    posOffsetPrev1.x -= (halfWidth * offsetZ);
                    posOffsetPrev1.z -= (halfTile * offsetZ);

                    posOffsetPrev2.x += (halfWidth * offsetZ);
                    posOffsetPrev2.z -= (halfTile * offsetZ);

                }
                else if (tilePrevLocation.row == tileLocation.row) // in same row, line up horizontally, get offset pos
                {
                    float offsetZ = 1;

                    if (tilePrevLocation.col > tileLocation.col)
                    {
                        offsetZ *= -1;
                    }

                    posOffsetPrev.x -= (halfTile * offsetZ);
                    posOffsetPrev1.x -= (halfTile * offsetZ);
                    posOffsetPrev1.z += (halfWidth * offsetZ);

                    posOffsetPrev2.x -= (halfTile * offsetZ);
                    posOffsetPrev2.z -= (halfWidth * offsetZ);
                }
            }
            else
            {
                // No previous tile gives the same layout as entering from row + 1.
                posOffsetPrev.z += halfTile;
                posOffsetPrev1.x += halfWidth;
                posOffsetPrev1.z += halfTile;
                posOffsetPrev2.x -= halfWidth;
                posOffsetPrev2.z += halfTile;
            }

            Vector3 posOffsetNext = pos;
            Vector3 posOffsetNext1 = pos;
            Vector3 posOffsetNext2 = pos;
            // The exit edge mirrors the entry, half a tile toward the next location. Example: next
            // at row + 1 keeps offsetZ 1, giving z + halfTile with _path1 at x - halfWidth.
            if (tileLocation.col == tileNextLocation.col) // in same column, line up vertically, get offset pos
            {
                float offsetZ = 1;
                if (tileLocation.row > tileNextLocation.row)
                {
                    offsetZ *= -1;
                }

                posOffsetNext.z += (halfTile * offsetZ);

                posOffsetNext1.x -= (halfWidth * offsetZ);
                posOffsetNext1.z += (halfTile * offsetZ);

                posOffsetNext2.x += (halfWidth * offsetZ);
                posOffsetNext2.z += (halfTile * offsetZ);
            }
            else if (tileLocation.row == tileNextLocation.row) // in same row, line up horizontally, get offset pos
            {
                float offsetZ = 1;
                if (tileLocation.col > tileNextLocation.col)
                {
                    offsetZ *= -1;
                }

                posOffsetNext.x += (halfTile * offsetZ);
                posOffsetNext1.x += (halfTile * offsetZ);
                posOffsetNext1.z += (halfWidth * offsetZ);

                posOffsetNext2.x += (halfTile * offsetZ);
                posOffsetNext2.z -= (halfWidth * offsetZ);
            }

            //field
            outMidTrail.Add(posOffsetPrev);
            outLeftTrail.Add(posOffsetPrev1);
            outRightTrail.Add(posOffsetPrev2);

            //tile
            outMidTrail.Add(posOffset);
            outLeftTrail.Add(posOffset1);
            outRightTrail.Add(posOffset2);

            //extra tile
            outMidTrail.Add(posOffsetNext);
            outLeftTrail.Add(posOffsetNext1);
            outRightTrail.Add(posOffsetNext2);
        }

        /// <summary>
        /// Rebuilds the whole strip each frame in the object's local space, since the object itself
        /// moves. Each trail point gives a pair of vertices from the two side lists, shaped by the
        /// wave and water-front curves. V runs along the trail, and alpha fades in over the oldest
        /// points.
        /// </summary>
        void UpdateMesh()
        {
            _mesh.Clear();

            GrowMesh();

            float spacing = 0; // we can controll spacing here or scroll shader for movement
            for (int i = 0; i < _trailPoints.Count; i++)
            {
                Vector3 p;
                if (i == 0)
                {
                    p = _trailPoints[i];
                }
                else
                {
                    p = _trailPoints[i - 1];
                }

                Vector3 n;
                if (i == _trailPoints.Count - 1)
                {
                    n = _trailPoints[i];
                }
                else
                {
                    n = _trailPoints[i + 1];
                }

                p = transform.InverseTransformPoint(p);
                n = transform.InverseTransformPoint(n);

                var dir = transform.up;

                var point2 = transform.InverseTransformPoint(_trailPointsRight[i]);
                var point1 = transform.InverseTransformPoint(_trailPointsLeft[i]);

                // fallenToBottom is true when the head is on the raised part with no wait running,
                // or off it while a wait runs; it keeps the wave non-negative and changes the
                // water-front depth.
                bool fallenToBottom = (((_waterFrontOnBridge && _bridgeWaitTime <= 0) || (!_waterFrontOnBridge && _bridgeWaitTime > 0)));

                // Only committed points have a height entry, so the live head (the last index)
                // takes the else branch.
                if (i < _trailPointHeights.Count)
                {
                    var heightTime = _trailPointHeights[i].x;

                    float prevPointY1 = point1.y;
                    float prevPointY2 = point2.y;

                    if (doWave)
                    {
                        // Wave example: height time 1.3 samples the curve at 0.3, and a curve
                        // value of -0.4 lowers both edges by 0.02.
                        var ymod = 0.05f * wave.Evaluate(Mathf.Repeat(heightTime, 1));

                        if (fallenToBottom)
                        {
                            ymod = Mathf.Max(ymod, 0);
                        }

                        point1.y += ymod;
                        point2.y += ymod;
                    }

                    // Points younger than 0.25 height time (half a second of aging) are pulled
                    // down, and the curve is read at four times the age so it spans 0..1 over that
                    // window. Example: age 0.1 reads the curve at 0.4, and a value of 0.6 lowers
                    // the edges by 0.125 × 0.4 = 0.05.
                    if (doWaterFront && heightTime <= 0.25f)
                    {
                        var waterFrontMod = 0.125f;
                        if (fallenToBottom)
                        {
                            if ((_bridgeTrailStartIndex >= 0 && i >= _bridgeTrailStartIndex) ||
                                _bridgeTrailStartIndex < 0)
                            {
                                waterFrontMod = 0.07f;
                            }
                        }
                        else
                        {
                            if (_bridgeTrailEndIndex >= 0 && i == _bridgeTrailEndIndex - 2)
                            {
                                waterFrontMod = 0.01f;
                            }
                        }

                        float waterFrontY = 1 - (waterFront.Evaluate(heightTime * 4));

                        point1.y -= (waterFrontMod * waterFrontY);
                        point2.y -= (waterFrontMod * waterFrontY);
                    }

                    // Where the _path1 trail point is at world x 0.125 or below, the wave and
                    // front shaping may lower the edges but never raise them.
                    if (_trailPointsLeft[i].x <= 0.125f)
                    {
                        point1.y = Mathf.Min(point1.y, prevPointY1);
                        point2.y = Mathf.Min(point2.y, prevPointY2);
                    }
                }
                else
                {
                    // The head is lowered by twice the object's height, or by 0.07 when
                    // fallenToBottom.
                    if (doWaterFront)
                    {
                        var ymod = transform.position.y * 2;

                        if (fallenToBottom)
                        {
                            ymod = 0.07f;
                        }

                        point1.y -= ymod;
                        point2.y -= ymod;
                    }
                }
                // vertices
                int arrayIndex = i * 2;
                _vertices[arrayIndex] = point1;
                _vertices[arrayIndex + 1] = point2;

                // normals
                _normals[arrayIndex] = dir;
                _normals[arrayIndex + 1] = dir;

                // uv
                _uvs[arrayIndex] = new Vector2(uvTrailOffsetX, spacing);
                _uvs[arrayIndex + 1] = new Vector2(uvTrailOffsetX + uvTrailWidth, spacing);

                // V starts at 0 and drops by _segmentWidth / uvTrailLength per point; with 0.0625
                // and 1 it reaches -1 after 16 points.
                spacing -= _segmentWidth / uvTrailLength;

                // Alpha fades in over the first one and a half tiles of points. With 16 per tile,
                // halfWay is 24 and point 12 gets alpha 128; keeping i below halfWay keeps the
                // value under 256. Later points keep the 255 set in GrowMesh.
                int halfWay = segmentsPerTile + (segmentsPerTile / 2);
                if (i < halfWay)
                {
                    int alpha = Mathf.FloorToInt(((float)i / halfWay) * 256);
                    _colors[arrayIndex].a = (byte)alpha;
                    _colors[arrayIndex + 1].a = (byte)alpha;
                }

                // triangles
                if (i > 0)
                {
                    // This builds the quad between points i-1 and i. Even indices are _path1-side
                    // vertices and odd ones are _path2-side, giving triangles (prev1, cur1, cur2)
                    // and (cur2, prev2, prev1). Their six indices start at (i - 1) × 6.
                    int vertStart = (i - 1) * 2;

                    int t = vertStart * 3;

                    _triangles[t] = arrayIndex - 2;
                    _triangles[t + 1] = arrayIndex;
                    _triangles[t + 2] = arrayIndex + 1;

                    _triangles[t + 3] = arrayIndex + 1;
                    _triangles[t + 4] = arrayIndex - 1;
                    _triangles[t + 5] = arrayIndex - 2;
                }
            }

            // since the buffer length will often exceed the actual number of points we need to keep clearing
            // the array index ahead of where we're going to draw to next
            for (int i = _trailPoints.Count * 2; i < _vertices.Length; i++)
            {
                _vertices[i] = Vector3.zero;
            }
            for (int i = _trailPoints.Count * 6; i < _triangles.Length; i++)
            {
                // Zeroed indices form degenerate triangles on vertex 0, which draw nothing.
                _triangles[i] = 0;
            }

            // Vertices are assigned before triangles, so after Clear the index check sees the full
            // vertex array.
            _mesh.vertices = _vertices;
            _mesh.normals = _normals;
            _mesh.uv = _uvs;
            _mesh.triangles = _triangles;
            _mesh.colors32 = _colors;
        }

        public bool drawDebugGizmos = false;

        /// <summary>
        /// Editor helper that draws the trail points, markers and route points as wire spheres when
        /// enabled; it does nothing before Start has created the lists.
        /// </summary>
        void OnDrawGizmos()
        {
            if (!drawDebugGizmos)
                return;

            if (_trailPoints == null)
                return;

            Gizmos.color = Color.white;
            foreach (var point in _trailPoints)
            {
                Gizmos.DrawWireSphere(point, _segmentWidth * 0.25f);
            }

            foreach (var point in _trailPointsLeft)
            {
                Gizmos.DrawWireSphere(point, _segmentWidth * 0.2f);
            }

            foreach (var point in _trailPointsRight)
            {
                Gizmos.DrawWireSphere(point, _segmentWidth * 0.2f);
            }

            Gizmos.DrawWireSphere(transform.position, _segmentWidth * 0.25f);

            Gizmos.color = Color.blue;
            if (leftPath)
                Gizmos.DrawWireSphere(leftPath.position, _segmentWidth * 0.25f);

            Gizmos.color = Color.green;
            if (rightPath)
                Gizmos.DrawWireSphere(rightPath.position, _segmentWidth * 0.25f);

            if (_path != null)
            {
                Gizmos.color = Color.yellow;
                foreach (var point in _path)
                {
                    Gizmos.DrawWireSphere(point, _segmentWidth * 0.25f);
                }
            }

            if (_path1 != null)
            {
                Gizmos.color = Color.blue;
                foreach (var point in _path1)
                {
                    Gizmos.DrawWireSphere(point, _segmentWidth * 0.25f);
                }
            }

            if (_path2 != null)
            {
                Gizmos.color = Color.green;
                foreach (var point in _path2)
                {
                    Gizmos.DrawWireSphere(point, _segmentWidth * 0.25f);
                }
            }
        }

        /// <summary>
        /// Restarts the front effect from empty: particles are cleared and stopped, the object is
        /// switched off and on, and Play is called. Resetting _lastShowWaterFront lets the next
        /// Update call Play again when the front should show. Update may still switch the object
        /// off while the head is on the first lead-in points.
        /// </summary>
        public void ResetWaterFrontFX()
        {
            _lastShowWaterFront = false;

            if (waterFrontFX)
            {
                waterFrontFX.Clear();
                waterFrontFX.Stop();

                waterFrontFX.gameObject.SetActive(false);
                waterFrontFX.gameObject.SetActive(true);
                waterFrontFX.Play();
            }
        }
    }
}
