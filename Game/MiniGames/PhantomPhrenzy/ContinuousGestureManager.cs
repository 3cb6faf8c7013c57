/*
 * Turns mouse drags into gestures. While the button is held, screen points are collected and drawn
 * as LineRenderer strokes under strokeCamera. On release, the points are matched against
 * continuous-gesture templates on a worker thread, and the result is raised through
 * OnContinuousGestureRecognition. Templates come from the inspector list or, if that is empty at
 * Start, from the GestureLibrary. Helpers map a result's template id to a GestureTypes value, and
 * that value to its icon.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;
using GestureRecognizer;
using UnityToolbag;

namespace MiniGames.PhantomPhrenzy
{
    [System.Serializable]
    public class OnContinuousGestureRecognizeEvent : UnityEvent<ContinuousGestureRecognizer.Result> { }

    public class ContinuousGestureManager : MonoBehaviour {

        [Space(4)]
        public GestureLibrary library;
        /// <summary>
        /// Used as is when non-empty at Start, so a list built by ProcessGestureLibrary takes the
        /// place of the plain library conversion.
        /// </summary>
        public List <ContinuousGestureRecognizer.Template> Templates;
        [Header("Stroke Rendering")]
        public Camera strokeCamera;
        public Material lineMaterial;
        public float distanceBetweenPoints = 10f;
        public float startThickness = 0.5f;
        public float endThickness = 0.05f;

        public Color startColor = Color.red;
        public Color endColor = Color.white;
        [Header("Gesture Icons")]
        [EnumListAttribute(typeof(GestureTypes), 0.35f)]
        public GestureIcon[] gestureIcons = new GestureIcon[1];


        [Header("Events")]
        public OnContinuousGestureRecognizeEvent OnContinuousGestureRecognition;

        private ContinuousGestureRecognizer _recognizer;

        /// <summary>
        /// Incremented per stroke and reset to -1 on clear, so stroke names restart at Stroke 0.
        /// </summary>
        private int currentStrokeID = -1;

        LineRenderer currentStrokeRenderer;
        int vertexCount = 0;
        Vector2 lastPoint = Vector2.zero;
        /// <summary>
        /// Gesture points in top-left-origin screen space, gathered across strokes until Recognize
        /// copies and clears them.
        /// </summary>
        List<Vector2> points = new List<Vector2>();
        List<GameObject> strokes = new List<GameObject>();

        Gesture gesture;
        ContinuousGestureRecognizer.Result latestResult;
        bool isRecognized = false;
        Vector3 screenPoint;
		// Use this for initialization
		void Start () {
			if(Templates == null || Templates.Count == 0)
            {
                Templates = generateTemplatesFromLibrary(library);
            }
            _recognizer = new ContinuousGestureRecognizer(Templates, 5);
        }
        private void Update()
        {
            // Press and release frames have their own branches, so RegisterPoint runs only on the
            // frames in between; CreateNewStroke adds the press point itself.
            if(Input.GetMouseButtonDown(0))
            {
                CreateNewStroke(Input.mousePosition);
            }
            else if(Input.GetMouseButtonUp(0))
            {
                // Each release starts recognition and then destroys the drawn strokes at once; the
                // result arrives later.
                Recognize();
                ClearGesture();
            }
            else if(Input.GetMouseButton(0))
            {
                RegisterPoint(Input.mousePosition);
            }
        }

        void CreateNewStroke(Vector2 point)
        {
            // Clears strokes left from a finished recognition before starting a new one.
            if(isRecognized)
            {
                ClearGesture();
            }
            // With lastPoint at zero, the first point is added unless it lies within
            // distanceBetweenPoints of the screen origin; for example, a press at (5, 5) is
            // skipped with the default of 10.
            lastPoint = Vector2.zero;
            currentStrokeID++;
            vertexCount = 0;
            GameObject go = new GameObject();
            go.name = "Stroke " + currentStrokeID;
            go.transform.parent = strokeCamera.transform;
            go.layer = strokeCamera.gameObject.layer;
            currentStrokeRenderer = (LineRenderer)go.AddComponent(typeof(LineRenderer));
            currentStrokeRenderer.positionCount = 0;
            currentStrokeRenderer.material = lineMaterial;
            currentStrokeRenderer.startColor = startColor;
            currentStrokeRenderer.endColor = endColor;
            currentStrokeRenderer.startWidth = startThickness;
            currentStrokeRenderer.endWidth = endThickness;
            strokes.Add(go);
            RegisterPoint(point);
        }
 
        void RegisterPoint(Vector2 point)
        {
            // Stored points flip y so the origin is at the top left, while the spacing check and
            // the world-space line vertex both use the raw mouse position, with 10 passed as the
            // last argument.
            screenPoint = new Vector3(point.x, Screen.height - point.y);
            if(Vector2.Distance(point, lastPoint) > distanceBetweenPoints)
            {
                points.Add(new Vector2(screenPoint.x,screenPoint.y));
                lastPoint = point;
                currentStrokeRenderer.positionCount = ++vertexCount;
                currentStrokeRenderer.SetPosition(vertexCount-1, GestureRecognizer.Utility.WorldCoordinateForGesturePoint(point, strokeCamera, 10));
            }
        }
        private void Recognize()
        {
            Debug.Log("Processing Gesture!");
            // Recognition runs off the main thread on a copy of the points, which are cleared at
            // once; the event and setting isRecognized are passed back to the main thread through
            // Dispatcher.
            List<Vector2> gesturePoints = new List<Vector2>(points);
            points.Clear();
            ThreadPool.QueueUserWorkItem(x => {
                // Only the first entry of the returned list is used.
                latestResult = _recognizer.recognize(gesturePoints)[0];
                Dispatcher.InvokeAsync(() =>
                {
                    if (OnContinuousGestureRecognition != null && latestResult != null)
                        OnContinuousGestureRecognition.Invoke(latestResult);
                    isRecognized = true;
                    latestResult = null;
                    Debug.Log("Finished Processing Gesture!");
                });

            });
        }
        /// <summary>
        /// Destroys every stroke object and resets stroke numbering; the point list is left for
        /// Recognize to clear.
        /// </summary>
        public void ClearGesture()
        {
            vertexCount = 0;
            currentStrokeID = -1;
            for(int i = strokes.Count -1; i >= 0; i--)
            {
                Destroy(strokes[i]);
            }
            strokes.Clear();
            isRecognized = false;
        }

        /// <summary>
        /// Compares the template id without regard to case; any unlisted id falls back to
        /// Horizontal. Reversed templates share their gesture's name, so they map to the same type.
        /// </summary>
        public GestureTypes GetTypeFromResult(ContinuousGestureRecognizer.Result inResult)
        {
            GestureTypes result = GestureTypes.Horizontal;

            string gestureName = inResult.template.id.ToLowerInvariant();

            if (gestureName == "horizontal")
                result = GestureTypes.Horizontal;
            else if (gestureName == "vertical")
                result = GestureTypes.Vertical;
            else if (gestureName == "circle")
                result = GestureTypes.Cirlce;
            else if (gestureName == "uparrow")
                result = GestureTypes.ArrowUp;
            else if (gestureName == "downarrow")
                result = GestureTypes.ArrowDown;
            else if (gestureName == "leftarrow")
                result = GestureTypes.ArrowLeft;
            else if (gestureName == "rightarrow")
                result = GestureTypes.ArrowRight;
            else if (gestureName == "infinity")
                result = GestureTypes.Infinity;
            else if (gestureName == "heart")
                result = GestureTypes.Heart;

            return result;
        }

        public GestureIcon GetSpriteFromGestureType(GestureTypes inType)
        {
            // The attribute on gestureIcons ties its entries to GestureTypes values, and
            // EnumValueToIndex gives the array index for one value.
            int enumIndex = EnumListAttribute.EnumValueToIndex(inType);
            return gestureIcons[enumIndex];
        }
        
        #region Debug Stuff
        /// <summary>
        /// This adds all the gestures in the library reversed as well to the templates
        /// There's very little defense against incorrect or duplicated processing of the templates
        /// </summary>
        [ContextMenu("Process Gesture Library")]        
        public void ProcessGestureLibrary()
        {
            // Overwrites Templates with each gesture twice, once reversed; if the list is still
            // non-empty at Start, the recognizer uses it instead of regenerating.
            Templates = generateTemplatesFromLibrary(library, true);
        }
        
        /// <summary>
        /// Copies each gesture's original point positions, in order, into a template named after
        /// the gesture. With inReverse, each gesture also gets a second same-named template with
        /// the points reversed, so strokes drawn either way give one name; 9 gestures then give 18
        /// templates.
        /// </summary>
        private List<ContinuousGestureRecognizer.Template> generateTemplatesFromLibrary(GestureLibrary inLibrary, bool inReverse = false)
        {
            List<ContinuousGestureRecognizer.Template> outResults = new List<ContinuousGestureRecognizer.Template>();
            // turn all the gestures from the library into continuous gestures
            for (int i = 0; i < inLibrary.Gestures.Count; i++)
            {
                List<Vector2> rawPoints = new List<Vector2>();
                // put each of the gestures into a stroke
                for (int n = 0; n < inLibrary.Gestures[i].OriginalPoints.Length; n++)
                {
                    rawPoints.Add(inLibrary.Gestures[i].OriginalPoints[n].Position);
                }
                outResults.Add(new ContinuousGestureRecognizer.Template(inLibrary.Gestures[i].Name, rawPoints));

                if (inReverse)
                {
                    rawPoints = new List<Vector2>();

                    for (int n = inLibrary.Gestures[i].OriginalPoints.Length - 1; n >= 0; n--)
                    {
                        rawPoints.Add(inLibrary.Gestures[i].OriginalPoints[n].Position);
                    }
                    outResults.Add(new ContinuousGestureRecognizer.Template(inLibrary.Gestures[i].Name, rawPoints));
                }
            }

            return outResults;
        }
        #endregion
    }
}
