/*
 * Records pointer strokes as screen points and draws them as LineRenderers in front of
 * strokeCamera. Each press starts a stroke, and each release hands the points to the
 * GestureLibrary recognizer on a worker thread and then clears the stroke. Results come back on
 * the main thread through OnGestureRecognition. The class also converts recognizer result names
 * and level spawn strings into GestureTypes, and creates the gesture icons and per-enemy gesture
 * UI.
 */
using UnityEngine;
using System.Collections.Generic;
using GestureRecognizer;
using System.Threading;
using UnityToolbag;

namespace MiniGames.PhantomPhrenzy
{
	[System.Serializable]
	public class OnGestureRecognizeEvent : UnityEngine.Events.UnityEvent<Gesture, Result> { }

	public class GestureManager : MonoBehaviour
	{
		[Space(4)]

		public GestureLibrary library;

		#region Stroke Rendering

        [Header("Stroke Rendering")]
		public Camera strokeCamera;
		public Material lineMaterial;
	   
        public float distanceBetweenPoints = 10f;
		public float startThickness = 0.5f;
		public float endThickness = 0.05f;
		public float strokeCameraDepth = 25f;

		public Color startColor = Color.red;
		public Color endColor = Color.white;

		#endregion

		#region Gesture Icons

        [Header("Gesture Icons")]
		[EnumList(typeof(GestureTypes))]
		public GestureIcon[] gestureIcons = new GestureIcon[1];
		public GestureIcon gestureIconPrefab;

		public EnemyGestureUI enemyUIPrefab;
		public Canvas enemyUICanvas;

		#endregion

        [Header("Events")]
		public OnGestureRecognizeEvent OnGestureRecognition;

		private LineRenderer currentStrokeRenderer;

		/// <summary>
		/// Starts at -1 so the first stroke created gets ID 0.
		/// </summary>
		private int currentStrokeID = -1;
		private int vertexCount = 0;

		private Vector2 lastPoint = Vector2.zero;

		/// <summary>
		/// Points are stored in screen coordinates with y flipped. The LineRenderer instead
		/// receives world positions.
		/// </summary>
		private List<Point> points = new List<Point>();
		private List<GameObject> strokes = new List<GameObject>();

		private Gesture gesture;
		private bool isRecognized = false;
		private Vector3 screenPoint;

		private float _currentLineDistance;

		void Start()
		{
		}

		void OnDisable()
		{
			ClearGesture();
		}

		void Update()
		{
            // On release, Recognize takes a copy of the points before ClearGesture empties the
            // list, so clearing does not affect the queued recognition.
            if (Input.GetMouseButtonDown(0))
                CreateNewStroke(Input.mousePosition);
            else if (Input.GetMouseButtonUp(0))
            {
                Recognize();
                ClearGesture();
            }
            else if (Input.GetMouseButton(0))
                RegisterPoint(Input.mousePosition);
		}

		void CreateNewStroke(Vector2 point)
		{
			if (isRecognized)
				ClearGesture();

			// Resetting lastPoint does not affect the first point, which is always accepted
			// because the point list is empty at that moment.
			lastPoint = Vector2.zero;

			currentStrokeID++;
			vertexCount = 0;

			_currentLineDistance = 0f;

			// The stroke is parented to strokeCamera and placed on that camera's layer so it is
			// drawn by the stroke camera.
			var stroke = new GameObject();
			stroke.name = "Stroke " + currentStrokeID;
			stroke.transform.parent = strokeCamera.transform;
			stroke.layer = strokeCamera.gameObject.layer;

			currentStrokeRenderer = stroke.AddComponent<LineRenderer>();
			currentStrokeRenderer.positionCount = 0;
			
			currentStrokeRenderer.material = lineMaterial;
			
			currentStrokeRenderer.startColor = startColor;
			currentStrokeRenderer.endColor = endColor;

			currentStrokeRenderer.startWidth = startThickness;
			currentStrokeRenderer.endWidth = endThickness;

			strokes.Add(stroke);

			RegisterPoint(point);
		}

		void RegisterPoint(Vector2 point)
		{
			// Flips y from the bottom-left origin of Input.mousePosition to a top-left origin. On
			// a 1080-pixel-high screen, y 100 becomes 980.
			screenPoint = new Vector3(point.x, Screen.height - point.y);

			float _lineDistance = 0f;
			bool doPoint = false;
			if (points.Count == 0)
			{
				doPoint = true;
			}
			else
			{
				// Distance is measured in raw screen pixels from the last accepted point. With
				// distanceBetweenPoints 10, a move of 6 px is dropped and the next sample at 12 px
				// is accepted.
				_lineDistance = Vector2.Distance(point, lastPoint);
				if (_lineDistance > distanceBetweenPoints)
				{
					doPoint = true;
				}
			}

			if (doPoint)
			{
				// Only accepted segments add to the length, so _currentLineDistance approximates
				// the path length that Recognize compares against the minimum swipe distance.
				_currentLineDistance += _lineDistance;
				points.Add(new Point(currentStrokeID, screenPoint.x, screenPoint.y));

				lastPoint = point;

				// The position count grows by one per accepted point, and the new vertex is
				// written into the last slot.
				currentStrokeRenderer.positionCount = ++vertexCount;
				currentStrokeRenderer.SetPosition(vertexCount - 1, Utility.WorldCoordinateForGesturePoint(point, strokeCamera, strokeCameraDepth));
			}
		}

		void Recognize()
		{
			// Strokes with fewer than 3 points, or shorter than minimumSwipeDistance, are dropped
			// without raising any event.
			if (points.Count > 2 &&
				_currentLineDistance >= MiniGameBase<PhrenzyGame, PhrenzyData>.data.minimumSwipeDistance)
			{
				var gesture = CreateGesture();

				// Recognition runs on a thread-pool thread so the frame is not blocked.
				// Dispatcher.InvokeAsync brings the result back to the main thread, where the
				// listeners and Unity APIs can be used.
				ThreadPool.QueueUserWorkItem(x =>
				{
					var result = library.Recognize(gesture);
					Dispatcher.InvokeAsync(() =>
					{
						if (OnGestureRecognition != null)
							OnGestureRecognition.Invoke(gesture, result);

						// Set after the listeners run. CreateNewStroke then clears any leftover
						// gesture before starting a fresh one.
						isRecognized = true;
					});
				});
			}
		}

		Gesture CreateGesture()
		{
			return new Gesture(points.ToArray(), string.Empty);
		}

		/// <summary>
		/// Also called from OnDisable, so stroke objects do not outlive the component being
		/// enabled.
		/// </summary>
		public void ClearGesture()
		{
			vertexCount = 0;
			currentStrokeID = -1;

			points.Clear();
			for (int i = strokes.Count - 1; i >= 0; i--)
				Destroy(strokes[i]);

			strokes.Clear();

			isRecognized = false;
		}

		/// <summary>
		/// Matches the result name case-insensitively. Any unknown name falls back to Horizontal.
		/// </summary>
		public GestureTypes GetTypeFromResult(Result inResult)
		{
			GestureTypes type = GestureTypes.Horizontal;
			string resultName = inResult.Name.ToLowerInvariant();

			if (resultName == "horizontal")
			{
				type = GestureTypes.Horizontal;
			}
			else if (resultName == "vertical")
			{
				type = GestureTypes.Vertical;
			}
			else if (resultName == "circle")
			{
				type = GestureTypes.Cirlce;
			}
			else if (resultName == "uparrow")
			{
				type = GestureTypes.ArrowUp;
			}
			else if (resultName == "downarrow")
			{
				type = GestureTypes.ArrowDown;
			}
			else if (resultName == "leftarrow")
			{
				type = GestureTypes.ArrowLeft;
			}
			else if (resultName == "rightarrow")
			{
				type = GestureTypes.ArrowRight;
			}
			else if (resultName == "infinity")
			{
				type = GestureTypes.Infinity;
			}
			else if (resultName == "heart")
			{
				type = GestureTypes.Heart;
			}

			return type;
		}

		public GestureIcon GetSpriteFromGestureType(GestureTypes inType)
		{
			int type = EnumListAttribute.EnumValueToIndex<GestureTypes>(inType);
			return gestureIcons[type];
		}

		/// <summary>
		/// This Pareses a string and returns an array of GestureTypes. The string represents a progression of gestures, and is 
		/// split into sections by commas. This method will pick one of the phrases at random and report the gestures needed to complete
		/// it. Gestures are all represented with text characters:
		/// 
		/// | = Vertical Line
		/// - = Horizontal Line
		/// O = Circle
		/// ∞ = Infinity
		/// ^ = Arrow / Caret - Up
		/// V = Arrow / Caret - Down
		/// &lt; = Arrow / Caret - Left
		/// &gt; = Arrow / Caret - Right
		/// 
		/// ? = Grab a random gesture from this Enemy's gesture list.
		/// * = There is a chance for this gesture, grab a rnadom gesture from this Enemy's gesture list. 1/2 chance default.
		/// 
		/// E.x. "|-,L-?"
		/// Enemy_type_1 would have this set for its inGestureString. 
		/// Enemy_type_1 could play back either two gestures, a vertical line followed by a horizontal line, or it could play a
		/// horizontal line followed by a random gesture from its gesture list.
		/// </summary>
		/// <param name="inString">In string.</param>
		/// <param name="inEnemy">In enemy.</param>
		public List<GestureTypes> ParseString(string inString, Enemy inEnemy)
		{
			var gestures = new List<GestureTypes>();

			// One comma-separated phrase is chosen uniformly at random. An empty phrase, such as
			// the part after a trailing comma, yields an empty list.
			string[] bits = inString.Split(new char[] { ',' });
			string phraseToParse = bits[Random.Range(0, bits.Length)];

			// Characters not handled below, including spaces, are ignored.
			for (int i = 0; i < phraseToParse.Length; i++)
			{
				char c = phraseToParse[i];
				switch (c)
				{
					case '|':
						gestures.Add(GestureTypes.Vertical);
						break;
					case '-':
						gestures.Add(GestureTypes.Horizontal);
						break;
					// The digit zero and both cases of O all map to a circle, and the digit 8 is
					// accepted for infinity.
					case '0':
					case 'O':
					case 'o':
						gestures.Add(GestureTypes.Cirlce);
						break;
					case '^':
					case 'ʌ':
					case 'Λ':
						gestures.Add(GestureTypes.ArrowUp);
						break;
					case 'V':
					case 'v':
						gestures.Add(GestureTypes.ArrowDown);
						break;
					case '<':
						gestures.Add(GestureTypes.ArrowLeft);
						break;
					case '>':
						gestures.Add(GestureTypes.ArrowRight);
						break;
					case '8':
					case '∞':
						gestures.Add(GestureTypes.Infinity);
						break;
					// Both '?' and '*' need an enemy to draw from. With a null inEnemy they add
					// nothing, and '*' adds a gesture only when Random.value exceeds 0.5.
					case '?':
						// simple new gesture
						if (inEnemy != null)
						{
							gestures.Add(GetRandomFromEnemy(inEnemy));
						}
						break;
					case '*':
						// chance to get a new gesture
						if (inEnemy != null && Random.value > 0.5f)
						{
							gestures.Add(GetRandomFromEnemy(inEnemy));
						}
						break;
					default:
						break;
				}
			}

			return gestures;
		}

		GestureTypes GetRandomFromEnemy(Enemy inEnemy)
		{
			// inEnemy.gestures must be non-empty, because Random.Range with an int upper bound
			// excludes that bound.
			GestureTypes type = inEnemy.gestures[Random.Range(0, inEnemy.gestures.Length)];
			return type;
		}

		public EnemyGestureUI CreateEnemyGestureUI(Enemy inEnemy)
		{
			EnemyGestureUI ui = Instantiate<EnemyGestureUI>(enemyUIPrefab);
			// Passing false keeps the prefab's local layout under the canvas instead of preserving
			// its world position.
			ui.transform.SetParent(enemyUICanvas.transform, false);
			ui.enemy = inEnemy;
			return ui;
		}
	}
}
