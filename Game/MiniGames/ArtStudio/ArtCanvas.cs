/*
 * Runs a paint canvas whose strokes are drawn by fullCanvasCamera into a render texture that
 * surfaceTarget displays. Paint input goes OnPaintStart, then OnPaintMove, then OnPaintEnd, and
 * drives one pooled ArtStroke per brush type. A collapse reads that render texture into one of two
 * base textures, which take turns, so the other keeps the prior state for a one-step Undo. Fill
 * and smudge work on a Color32 copy of the current base texture instead of the render texture.
 * Zoom and pan move either fullCanvasCamera or surfaceCamera, depending on zoomOnCanvas, with
 * elastic resistance past the limits and DOTween tweens back inside on release. Start must run
 * before any input, since it builds the textures, render targets and stroke pool.
 */
using DG.Tweening;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace MiniGames.ArtStudio
{
	/// <summary>
	/// Start and the input handlers dereference the cameras, renderers and brush list without null
	/// checks; only colorPicker, surfaceBackground and imageRandomColor are tested before use.
	/// </summary>
	public class ArtCanvas : MonoBehaviour
	{
		public Renderer surfaceTarget;
		public Camera surfaceCamera;
		/// <summary>
		/// Requested canvas size in pixels. Start lowers it to the screen height when it is taller,
		/// keeping the aspect ratio and rounding the width up to an even number.
		/// </summary>
		public Vector2 canvasSize;
		public Camera fullCanvasCamera;
		public Camera thumbnailCamera;
		/// <summary>
		/// The thumbnail width is derived from this height and the canvas aspect ratio.
		/// </summary>
		public int thumbnailHeight;
		public Camera submissionCamera;
		public int submissionHeight;
		public Transform strokeContainer;
		public GameObject surfaceBackground;

		public int maxStrokesPerAction;
		public int maxUndoActions;
		public int maxActions;

		public Renderer canvasBase;
		public Renderer canvasBase2;

		public UnityEngine.UI.Image imageRandomColor;
		public ColorPickerUI colorPicker;

		/// <summary>
		/// These are the soft zoom limits. Touch zoom may overshoot them by zoomBoundaryElasticity
		/// before being tweened back.
		/// </summary>
		const float zoomBoundaryMin = 1f;
		const float zoomBoundaryMax = 10f;

		/// <summary>
		/// Toggled by Undo. While it is true, DoFill and SmudgePickUp rebuild the pixel cache,
		/// because the visible base texture has been swapped.
		/// </summary>
		public bool DidUndo {get;set;}
		public int Width {get; private set;}
		public int Height {get; private set;}
		/// <summary>
		/// Current camera size divided by its start size, which is 1 / zoom, refreshed on every
		/// ZoomCamera call.
		/// </summary>
		public float CanvasScale {get; private set;}
		/// <summary>
		/// Factor by which Start shrank the canvas height. Brush size is multiplied by it so
		/// strokes keep their size relative to the canvas.
		/// </summary>
		public float CanvasResizeScale {get; private set;}

		/// <summary>
		/// Once a free-drawing stroke has used this many brush instances, MovePaintStroke flattens
		/// it into the base texture.
		/// </summary>
		public int maxFreeMoveBrushCount = 2500;

		[Header("Current Brush Settings")]
		public BrushType currentBrushType;
		public StrokeShape currentBrushShape;
		[Range(0.01f, 0.5f)]
		public float currentBrushSize;
		public BrushSize currentBrushSizeType;
		public Color currentBrushColor;

		[Header("Input")]
		public bool inputDisabled;

		[Header("Zoom")]
		[Range (1f, 10f)]
		public float zoom = 1f;
		public float mouseScrollSpeed = 1f;
		public float touchScrollSpeed = 100f;
		public float minSecondTouchDelay = 0.25f;
		public float maxSecondTouchDelay = 0.5f;
		public float maxSecondTouchMovement = 0.25f;

		/// <summary>
		/// Elasticity is the fraction of the limit that may be overshot. Resistance divides the
		/// slowdown factor computed near the limit.
		/// </summary>
		public float zoomBoundaryElasticity = 0.3f;
		public float zoomBoundaryResistance = 1f;
		public float panBoundaryElasticity = 0.3f;
		public float panBoundaryResistance = 1f;
		public float zoomBoundaryTweenDuration = 0.33f;
		public Ease zoomBoundaryEaseType = Ease.OutSine;

		[Header("Debug/Testing")]
		public bool collapseOnStrokeEnd;

		public ArtBrush currentBrush;
		[EnumList(typeof(BrushType), 0.35f)]
		public List<ArtBrush> brushes;
		[Range(0.01f, 1f)]
		public float fillTolerance = 0.1f;

		[Header("Canvas Events")]
		public StrokeFinishedEvent onStrokeFinished;
		public UnityEngine.Events.UnityEvent onStrokeStarted;
		public UnityEngine.Events.UnityEvent onDisabledInputHandled;

		/// <summary>
		/// Canvas width divided by height; the canvas quads are scaled to this on X.
		/// </summary>
		float _screenAspect;
		/// <summary>
		/// Half extents of the canvas quads in local units: half the aspect on X and 0.5 on Y.
		/// </summary>
		Vector2 _canvasExtents;
		RenderTexture _thumbRT;
		RenderTexture _submissionRT;
		RenderTexture _fullCanvasRT;
		/// <summary>
		/// Two base textures selected by _baseCanvasIndex. The unselected one holds the state that
		/// Undo swaps back to.
		/// </summary>
		Texture2D[] _baseCanvasTexture;
		int _baseCanvasIndex;
		Material _surfaceTargetMat;
		Material _canvasBaseMat;
		Material _canvasBaseMat2;
		ArtStroke _currentStroke;
		float _startSurfaceCameraSize;
		float _startCanvasCameraSize;
		float _targetZoom;
		/// <summary>
		/// Chooses which camera zoom and pan act on: fullCanvasCamera when true, surfaceCamera when
		/// false.
		/// </summary>
		public bool zoomOnCanvas = true;
		Vector3 _currentColorPickerPos;
		Vector3 _zoomCenter;
		Vector3 _zoomCenterOnSurface;
		/// <summary>
		/// Pixel copy of the current base texture used by fill and smudge. It is null until
		/// CacheCanvas fills it.
		/// </summary>
		Color32[] _cachedCanvas;
		Vector3 _surfaceZoomOffset;
		/// <summary>
		/// Factor from 0 to 1 that slows zoom as it moves past a limit. Each HandleZoomInput call
		/// recomputes it for the next call.
		/// </summary>
		float _zoomResistance = 1f;
		/// <summary>
		/// Same as the zoom factor, but for panning; HandlePanning computes it and applies it on
		/// its next call.
		/// </summary>
		float _panResistance = 1f;
		Vector3 _lastPanPosInEditor = Vector3.zero;
		Tweener _zoomBoundaryTween;
		Tweener _panBoundaryTween;
		/// <summary>
		/// Pan limits from the last HandlePanning call, which HandleSoftBoundary clamps the camera
		/// back into.
		/// </summary>
		Vector2 _currentBoundaryExtents;
		/// <summary>
		/// One stroke per entry of brushes, indexed like brushes through the BrushType
		/// enum-to-index mapping.
		/// </summary>
		List<ArtStroke> _cachedStrokes;

		/// <summary>
		/// XOR with 1 flips between indices 0 and 1, so current and previous always refer to
		/// different textures.
		/// </summary>
		public Texture2D currentCanvasTexture { get { return _baseCanvasTexture[_baseCanvasIndex]; } }
		public Texture2D previousCanvasTexture { get { return _baseCanvasTexture[_baseCanvasIndex ^ 1]; } }

		/// <summary>
		/// Created during Start, when the thumbnail coroutine runs up to its first yield.
		/// </summary>
		public RenderTexture currentCanvasThumbnail { get { return _thumbRT; } }

		void Start()
		{
		    // Example: a 2048x1536 canvas on a 1080-pixel-high screen becomes 1440x1080 (1080 ×
		    // 1.333), and CanvasResizeScale becomes 1080 / 1536 ≈ 0.70. An odd rounded width is
		    // bumped up by one.
		    if (Mathf.RoundToInt(canvasSize.y) > Screen.height) {
		        float prevHeight = canvasSize.y;
		        float aspectRatio = canvasSize.x / canvasSize.y;
		        canvasSize.y = Screen.height;
		        int settingsWidth = Mathf.RoundToInt(Screen.height * aspectRatio);
		        if (settingsWidth % 2 != 0) settingsWidth++;
		        canvasSize.x = settingsWidth;
		        CanvasResizeScale = canvasSize.y / prevHeight;
		    } else {
		        CanvasResizeScale = 1f;
		    }

			Width = Mathf.RoundToInt (canvasSize.x);
			Height = Mathf.RoundToInt (canvasSize.y);
			_screenAspect = canvasSize.x / canvasSize.y;
			_canvasExtents = new Vector2 (_screenAspect * .5f, .5f);
			// The quads are one unit high and scaled by the aspect ratio, which is why local
			// coordinates from -0.5 to 0.5 span the canvas elsewhere in the class.
			surfaceTarget.transform.localScale = new Vector3 (_screenAspect, 1f, 1f);
			canvasBase.transform.localScale = new Vector3 (_screenAspect, 1f, 1f);
			canvasBase2.transform.localScale = new Vector3 (_screenAspect, 1f, 1f);

			// Starting camera offset and sizes are recorded here; all later zoom maths divides
			// these start sizes by zoom.
			_surfaceZoomOffset = surfaceCamera.transform.localPosition;
			_startSurfaceCameraSize = surfaceCamera.orthographicSize;
			_startCanvasCameraSize = fullCanvasCamera.orthographicSize;
			CalculateZoomValues ();

			// Setup surface
			_surfaceTargetMat = surfaceTarget.material;
			_canvasBaseMat = canvasBase.material;
			_canvasBaseMat2 = canvasBase2.material;

			// fullCanvasCamera renders strokes into this texture, and surfaceTarget shows it.
			// Point filtering keeps pixels crisp when zoomed.
			_fullCanvasRT = new RenderTexture (Width, Height, 24, RenderTextureFormat.ARGB32);
			_fullCanvasRT.filterMode = FilterMode.Point;
			fullCanvasCamera.targetTexture = _fullCanvasRT;
			_surfaceTargetMat.mainTexture = _fullCanvasRT;

			_baseCanvasTexture = new Texture2D[2];
			_baseCanvasTexture [0] = new Texture2D (Width, Height, TextureFormat.RGB24, false);
			_baseCanvasTexture [0].filterMode = FilterMode.Point;
			_baseCanvasTexture [1] = new Texture2D (Width, Height, TextureFormat.RGB24, false);
			_baseCanvasTexture [1].filterMode = FilterMode.Point;
			// Binds the two base textures to canvasBase and canvasBase2 before ClearCanvas fills
			// them.
			SwapBaseCanvasTexture (0);
			DidUndo = false;
			ClearCanvas ();
			// Syncing the target with zoom stops the first zoom input from jumping.
			_targetZoom = zoom;

			if (colorPicker) {
				currentBrushColor = colorPicker.CurrentColor;
				_currentColorPickerPos = colorPicker.CurrentColorPickerPos;
				colorPicker.onColorPicked.AddListener (OnColorPicked);
			}

			StartCoroutine (InitializeThumbnailCameraThenDisable ());

			// The pool is built last; it needs brushes and the brush data from
			// PaintingGameManager.
			SetupStrokeCache ();
		}

		void OnDestroy()
		{
			if (colorPicker) {
				// This clears every runtime listener on the picker event, not only OnColorPicked.
				colorPicker.onColorPicked.RemoveAllListeners ();
			}
		}

		void Update ()
		{
			HandleZoomInputInEditor ();
			// Runs every frame. When zoom has not changed, ZoomCamera's step ratio is 0, so the
			// camera does not move.
			CalculateZoomValues ();

			// Handle my extra surface background quad
			if (surfaceBackground) {
				// The background is sized to the camera view height (twice the orthographic size),
				// but never below one unit.
				float newHeight = Mathf.Max (.5f, surfaceCamera.orthographicSize) * 2f;
				Vector3 bgScale = surfaceBackground.transform.localScale;
				bgScale.y = newHeight;
				surfaceBackground.transform.localScale = bgScale;
			}

			if (imageRandomColor) {
				imageRandomColor.color = currentBrushColor;
			}
		}

	    /*
	     * Function that handles zoom input for standalone and editor.
	     * 
	     */
		void HandleZoomInputInEditor ()
		{
			// Only the editor and standalone builds take mouse input here; touch zoom arrives
			// through OnZoomPan.
			if (CorePlatformUtils.IsEditor || CorePlatformUtils.IsStandalone) {
				bool doPan = false;
				Vector3 panPos = _lastPanPosInEditor;

				// Pressing the middle mouse button anchors the pan start and zoom centres, and
				// resets both resistances.
				if (Input.GetMouseButtonDown(2)) {
					_lastPanPosInEditor = Input.mousePosition;
					_zoomCenter = ConvertTouchToWorldPos (Input.mousePosition, fullCanvasCamera, false);
					_zoomCenter.z = fullCanvasCamera.transform.position.z;
					_zoomCenterOnSurface = ConvertTouchToWorldPos (Input.mousePosition, surfaceCamera, false);
					_zoomCenterOnSurface.z = surfaceCamera.transform.position.z;
					_panResistance = 1f;
					_zoomResistance = 1f;
				}

				if (Input.GetMouseButton(2)) {  // if you are press the MMB down.
				
					float scroll = Input.GetAxis("Mouse ScrollWheel");

					// The scroll step scales with the current zoom so zooming feels even. Example:
					// at zoom 2 with speed 1, a scroll of 0.1 raises the target by 0.2, and zoom
					// moves toward it by at most deltaTime × 2 per frame. This path clamps hard,
					// with no elastic overshoot.
					float scrollRate = zoom;
					_targetZoom += scroll * mouseScrollSpeed * scrollRate;
					_targetZoom = Mathf.Clamp (_targetZoom, zoomBoundaryMin, zoomBoundaryMax);
					zoom = Mathf.MoveTowards (zoom, _targetZoom, Time.deltaTime * scrollRate * mouseScrollSpeed);

					panPos = Input.mousePosition;
					doPan = true;
				}

				// Releasing the button tweens the pan back inside its limits.
				if (Input.GetMouseButtonUp(2)) {
					HandleSoftBoundary ();
				}

				if (doPan) {
					HandlePanning (panPos, _lastPanPosInEditor);
					// The anchor is updated after panning, so each frame pans by the mouse
					// movement since the last frame.
					_lastPanPosInEditor = panPos;
				}
			}
		}

		void HandleZoomInput (ZoomPanInputInfo inZoomPanInput)
		{
			// A new gesture takes over from any tween that is still pulling zoom or pan back.
			if (_zoomBoundaryTween != null) {
				_zoomBoundaryTween.Kill ();
				_zoomBoundaryTween = null;
			}
			if (_panBoundaryTween != null) {
				_panBoundaryTween.Kill ();
				_panBoundaryTween = null;
			}

			// Ratio of this pinch distance to the last one. A last distance of 0 leaves the ratio
			// at 1, so zoom does not change.
			float touchDistanceRatio = 1f;
			if (inZoomPanInput.LastTouchDistance > 0f) {
				touchDistanceRatio = inZoomPanInput.TouchDistance / inZoomPanInput.LastTouchDistance;
			}
			// With the defaults, the elastic range is 0.7 to 13 (limits 1 and 10, elasticity 0.3).
			float minZoomClamp = zoomBoundaryMin - (zoomBoundaryMin * zoomBoundaryElasticity);
			float maxZoomClamp = zoomBoundaryMax + (zoomBoundaryMax * zoomBoundaryElasticity);
			_targetZoom = Mathf.Clamp (_targetZoom * touchDistanceRatio, minZoomClamp, maxZoomClamp);
			// Step speed scales with zoom and with the resistance from the previous call, so zoom
			// slows as it pushes past a limit.
			float newZoom = Mathf.MoveTowards (zoom, _targetZoom, Time.deltaTime * zoom * touchScrollSpeed * (_zoomResistance / zoomBoundaryResistance));
			zoom = Mathf.Lerp (zoom, newZoom, _zoomResistance / zoomBoundaryResistance);
			// Resistance is 1 inside the limits and falls to 0 at the elastic clamp. Example: zoom
			// 0.85 between 0.7 and 1 gives InverseLerp 0.5.
			_zoomResistance = 1f;
			if (zoom < zoomBoundaryMin) {
				_zoomResistance = Mathf.Min (_zoomResistance, Mathf.InverseLerp (minZoomClamp, zoomBoundaryMin, zoom));
			}
			else if (zoom > zoomBoundaryMax) {
				_zoomResistance = Mathf.Min (_zoomResistance, Mathf.InverseLerp (maxZoomClamp, zoomBoundaryMax, zoom));
			}

			// The pinch position becomes the point each camera zooms around in ZoomCamera.
			_zoomCenter = ConvertTouchToWorldPos (inZoomPanInput.PanPos, fullCanvasCamera, false);
			_zoomCenter.z = fullCanvasCamera.transform.position.z;
			_zoomCenterOnSurface = ConvertTouchToWorldPos (inZoomPanInput.PanPos, surfaceCamera, false);
			_zoomCenterOnSurface.z = surfaceCamera.transform.position.z;
		}

		void HandlePanning (Vector2 inPanPos, Vector2 inLastPanPos)
		{
			Camera focusCam = zoomOnCanvas ? fullCanvasCamera : surfaceCamera;
			// Both screen points are converted to the camera's local space, so the delta is
			// measured along the camera's own axes before it moves the camera.
			Vector3 curPos = focusCam.ScreenToWorldPoint (inPanPos);
			Vector3 lastPos = focusCam.ScreenToWorldPoint (inLastPanPos);
			curPos = focusCam.transform.InverseTransformPoint (curPos);
			lastPos = focusCam.transform.InverseTransformPoint (lastPos);
			focusCam.transform.position -= (curPos - lastPos) * _panResistance;

			Vector3 newPos = focusCam.transform.position;

			// The limits use a zoom of at least the minimum, so an elastic zoom below 1 gives no
			// negative pan range.
			float clampZoom = Mathf.Max (zoom, zoomBoundaryMin);
			float invZoom = 1f / zoom;
			// The surface camera's starting local offset shrinks with zoom, keeping the pan centre
			// in line with how the view was framed at zoom 1.
			Vector3 zoomOffset = zoomOnCanvas ? Vector3.zero : _surfaceZoomOffset * invZoom;
			zoomOffset.z = 0f;

			float typeStartCamSize = zoomOnCanvas ? _startCanvasCameraSize : _startSurfaceCameraSize;
			// Allowed travel is how much the half-height has shrunk, in canvas units. Example:
			// start size 0.5 at zoom 2 gives size 0.25 and a travel of 0.25 on Y and 0.25 × aspect
			// on X. At zoom 1 the travel is 0, so no pan is allowed.
			float camSize = typeStartCamSize / clampZoom;
			float camSizeDiff = (typeStartCamSize - camSize) * (_canvasExtents.y / typeStartCamSize);

			float boundX = camSizeDiff * _screenAspect;
			float boundY = camSizeDiff;

			Vector3 centerPos = zoomOnCanvas ? canvasBase.transform.position : surfaceTarget.transform.position;
			centerPos += zoomOffset;

			// The elastic margin past the limit shrinks with zoom. Example: 0.5 × 0.3 / 2 = 0.075
			// at zoom 2.
			float boundaryExtend = (_canvasExtents.y * panBoundaryElasticity) / clampZoom;
			// Resistance is 1 inside the limits and drops toward 0 across the margin. It is
			// divided by panBoundaryResistance and used on the next pan call.
			_panResistance = 1f;

			// Clamp X
			if (newPos.x < centerPos.x - boundX) {
				_panResistance = Mathf.Min (_panResistance, Mathf.InverseLerp (centerPos.x - boundX - boundaryExtend, centerPos.x - boundX, newPos.x) / panBoundaryResistance);
			}
			else if (newPos.x > centerPos.x + boundX) {
				_panResistance = Mathf.Min (_panResistance, Mathf.InverseLerp (centerPos.x + boundX + boundaryExtend, centerPos.x + boundX, newPos.x) / panBoundaryResistance);
			}
			// Clamp Y
			if (newPos.y < centerPos.y - boundY) {
				_panResistance = Mathf.Min (_panResistance, Mathf.InverseLerp (centerPos.y - boundY - boundaryExtend, centerPos.y - boundY, newPos.y) / panBoundaryResistance);
			}
			else if (newPos.y > centerPos.y + boundY) {
				_panResistance = Mathf.Min (_panResistance, Mathf.InverseLerp (centerPos.y + boundY + boundaryExtend, centerPos.y + boundY, newPos.y) / panBoundaryResistance);
			}

			// A hard clamp at the outer edge of the elastic margin.
			newPos.x = Mathf.Clamp (newPos.x, centerPos.x - boundX - boundaryExtend, centerPos.x + boundX + boundaryExtend);
			newPos.y = Mathf.Clamp (newPos.y, centerPos.y - boundY - boundaryExtend, centerPos.y + boundY + boundaryExtend);
			focusCam.transform.position = newPos;

			_currentBoundaryExtents = new Vector2 (boundX, boundY);
		}

		void CalculateZoomValues()
		{
			// Only one camera is zoomed at a time. Each camera zooms around its own centre,
			// because the two cameras frame different spaces.
			if (zoomOnCanvas) {
				ZoomCamera (fullCanvasCamera, zoom, _startCanvasCameraSize, _zoomCenter);
			} else {
				ZoomCamera (surfaceCamera, zoom, _startSurfaceCameraSize, _zoomCenterOnSurface);
			}
		}

		void ZoomCamera(Camera inCamera, float inZoom, float inStartCameraSize, Vector3 inZoomCenterPos)
		{
			// The step ratio is the size change relative to the old size. Moving the camera by
			// (position − centre) × ratio keeps the zoom centre at the same screen spot. Example:
			// size 0.5 to 0.25 gives a ratio of −0.5, and the camera moves halfway toward the
			// centre.
			float camSize = inStartCameraSize / inZoom;
			float camSizeDiff = camSize - inCamera.orthographicSize;
			float zoomCamStepRatio = (1f / inCamera.orthographicSize) * camSizeDiff;

			CanvasScale = camSize / inStartCameraSize;

			inCamera.orthographicSize = camSize;
			inCamera.transform.position += (inCamera.transform.position - inZoomCenterPos) * zoomCamStepRatio;
		}

		public void CollapseToBaseTexture(bool doSwap, bool doApply = true)
		{
			// With a swap, the texture being written becomes current while the other keeps the
			// last state, which Undo returns to. Without a swap, the current texture is simply
			// overwritten.
			if (doSwap) {
				SwapBaseCanvasTexture (_baseCanvasIndex ^ 1);
			}
			RenderTexture.active = _fullCanvasRT;
			currentCanvasTexture.ReadPixels (new Rect (0f, 0f, _fullCanvasRT.width, _fullCanvasRT.height), 0, 0);
			// DoFill skips Apply here because it overwrites the pixels with SetPixels32 and
			// applies afterwards.
			if (doApply) {
				currentCanvasTexture.Apply();
			}
			RenderTexture.active = null;
		}

		public void ClearCanvas()
		{
			// Both textures are whitened, so an Undo right after clearing still shows a blank
			// canvas. GetPixels32 only supplies an array of the right size.
			DidUndo = false;
			InvalidateCanvasCache ();
			Color32[] clearPixels = currentCanvasTexture.GetPixels32 ();
			Color32 whitePixel = Color.white;
			for (int i = 0; i < clearPixels.Length; i++) {
				clearPixels [i] = whitePixel;
			}
			currentCanvasTexture.SetPixels32 (clearPixels);
			currentCanvasTexture.Apply ();
			previousCanvasTexture.SetPixels32 (clearPixels);
			previousCanvasTexture.Apply ();
		}

		public void OnPaintStart (PaintInputInfo inPaintInput)
		{
			// Disabled input starts no stroke; it only raises onDisabledInputHandled.
			if (inputDisabled) {
				if (onDisabledInputHandled != null) {
					onDisabledInputHandled.Invoke ();
				}
				return;
			}

			// Loop over all the positions and find the first on-canvas touch to use for our stroke
			bool didTouchCanvas = false;
			// Positions are the touch samples buffered since the last event. Samples before the
			// first one inside the canvas quad (local −0.5 to 0.5) are skipped; that sample starts
			// the stroke, and every later sample extends it.
			for (int i = 0; i < inPaintInput.positions.Count; i++) {
				Vector3 worldPos = ConvertTouchToWorldPos (inPaintInput.positions [i], fullCanvasCamera, false);
				if (!didTouchCanvas) {
					Vector3 localPositionRelativeToCanvas = canvasBase.transform.InverseTransformPoint (worldPos);
					if (localPositionRelativeToCanvas.x < -0.5f || localPositionRelativeToCanvas.x > 0.5f || localPositionRelativeToCanvas.y < -0.5f || localPositionRelativeToCanvas.y > 0.5f) {
						continue;
					}
					StartPaintStroke (worldPos);
					didTouchCanvas = true;
				} else {
					MovePaintStroke (worldPos);
				}
			}

			PaintingGameAudio.StartPainting (currentBrushType);
		}

		void StartPaintStroke(Vector3 inWorldPos)
		{
			// Strokes come from the pool, so a stroke object is reused for every stroke of its
			// brush type.
			ArtStroke stroke = GetStroke (currentBrushType);
			// Shape strokes get the selected shape. Fill and eyedropper strokes skip the collapse
			// here. Smudge and free strokes flatten the canvas with a swap first, so the previous
			// texture holds the state before the stroke.
			if (stroke is ArtStrokeShape) {
				ArtStrokeShape shapeStroke = stroke as ArtStrokeShape;
				shapeStroke.shapeType = currentBrushShape;
			} else if (stroke is ArtStrokeFill || stroke is ArtStrokeEyeDropper) {
				// Skip collapse to base texture as these are apply-only-at-end strokes
			} else if (stroke is ArtStrokeSmudge) {
				ArtStrokeSmudge smudgeStroke = stroke as ArtStrokeSmudge;
				smudgeStroke.SetSmudgeSize (currentBrushSizeType, Height);
				CollapseToBaseTexture (true);
			}
			else {
				CollapseToBaseTexture (true);
			}
			// Brush size is a fraction of canvas height, scaled to match any shrink done in Start.
			stroke.BeginStroke (inWorldPos, 0, currentBrushColor, currentBrushSize * CanvasResizeScale, currentBrush);
			_currentStroke = stroke;
			_currentStroke.gameObject.SetActive (true);
		}

		void MovePaintStroke(Vector3 inWorldPos)
		{
			// No active stroke can happen when input was disabled or no start sample landed on the
			// canvas.
			if (_currentStroke == null) {
				return;
			}
			ArtStroke stroke = _currentStroke;
			bool isFillStroke = stroke is ArtStrokeFill;
			bool isEyeDropStroke = stroke is ArtStrokeEyeDropper;
			bool isFreeUseBrush = !(stroke is ArtStrokeSmudge) && !isFillStroke && !(stroke is ArtStrokeShape) && !isEyeDropStroke;
			// Free strokes are flattened without a swap when the brush budget is reached. Undo
			// still returns to the state before the stroke, and the stroke can recycle its
			// brushes.
			if (isFreeUseBrush) {
				if (stroke.UsedBrushCount >= maxFreeMoveBrushCount) {
					CollapseToBaseTexture (false);
					stroke.OnStrokeAppliedToCanvas ();
				}
			}
			// Fill and eyedropper ignore points outside the canvas quad.
			if (isFillStroke || isEyeDropStroke) {
				Vector3 localPositionRelativeToCanvas = canvasBase.transform.InverseTransformPoint (inWorldPos);
				if (localPositionRelativeToCanvas.x < -0.5f || localPositionRelativeToCanvas.x > 0.5f || localPositionRelativeToCanvas.y < -0.5f || localPositionRelativeToCanvas.y > 0.5f) {
					return;
				}
			}

			stroke.MoveStroke (inWorldPos);
		}

		public void OnPaintMove (PaintInputInfo inPaintInput)
		{
			for (int i = 0; i < inPaintInput.positions.Count; i++) {
				Vector3 worldPos = ConvertTouchToWorldPos (inPaintInput.positions [i], fullCanvasCamera, false);
				MovePaintStroke (worldPos);
			}
		}

		public void OnPaintEnd(PaintInputInfo inPaintInput)
		{
			if (_currentStroke == null) {
				return;
			}
			ArtStroke stroke = _currentStroke;

			// lastPosition is used as-is, already in world space, when no new sample arrived.
			// Otherwise the first sample is converted.
			Vector3 worldPos = inPaintInput.lastPosition;
			if (inPaintInput.positions.Count > 0) {
				worldPos = ConvertTouchToWorldPos (inPaintInput.positions [0], fullCanvasCamera, true);
			}
			
			// EndStroke reports whether the stroke counts. Only a stroke that counts fires
			// onStrokeFinished and may be flattened.
			bool wasValidStroke = stroke.EndStroke (worldPos);
			if (wasValidStroke) {
				if (onStrokeFinished != null) {
					onStrokeFinished.Invoke (currentBrushColor, _currentColorPickerPos);
				}
				if (collapseOnStrokeEnd) {
					// Shapes flatten with a swap and free strokes without one. Fill, eyedropper
					// and smudge write to the base texture themselves.
					if (stroke is ArtStrokeShape) {
						CollapseToBaseTexture (true);
					} else if (stroke is ArtStrokeFill || stroke is ArtStrokeEyeDropper || stroke is ArtStrokeSmudge) {
						// Skip collapse to base texture as these are apply-only-at-end strokes
					} else {
						CollapseToBaseTexture (false);
					}
				}

				// Fill and smudge keep the pixel cache up to date themselves. Every other stroke
				// that counts changes pixels behind the cache, so the cache is dropped.
				if (!(stroke is ArtStrokeFill) && !(stroke is ArtStrokeSmudge)) {
					InvalidateCanvasCache ();
				}
			}
			// The stroke is cleaned up and released whether or not it counted, so the pooled
			// object is idle for the next stroke.
			stroke.DespawnAllBrushes ();

			stroke.gameObject.SetActive (false);
			_currentStroke = null;

			PaintingGameAudio.StopPainting ();
		}

		public void OnZoomPan (ZoomPanInputInfo inZoomPanInput)
		{
			// Zoom runs before pan, so the pan limits are computed from this frame's zoom.
			HandleZoomInput (inZoomPanInput);
			HandlePanning (inZoomPanInput.PanPos, inZoomPanInput.LastPanPos);
		}

		public void OnZoomPanEnd (ZoomPanInputInfo inZoomPanInput)
		{
			HandleSoftBoundary ();
		}

	    /*
	     * Tween zoom and pan back inside their boundaries.
	     */
		void HandleSoftBoundary ()
		{
			// Tween zoom first
			if (zoom < zoomBoundaryMin) {
				// The setter also moves _targetZoom, so later input continues from the tweened
				// value instead of snapping back.
				_zoomBoundaryTween = DOTween.To (() => {
					return zoom;
				}, (float x) => {
					zoom = x;
					_targetZoom = x;
				}, zoomBoundaryMin, zoomBoundaryTweenDuration).SetEase (zoomBoundaryEaseType);
			}
			else if (zoom > zoomBoundaryMax) {
				_zoomBoundaryTween = DOTween.To (() => {
					return zoom;
				}, (float x) => {
					zoom = x;
					_targetZoom = x;
				}, zoomBoundaryMax, zoomBoundaryTweenDuration).SetEase (zoomBoundaryEaseType);
			}

			// Tween pan second
			Camera focusCam = zoomOnCanvas ? fullCanvasCamera : surfaceCamera;
			// The pan target is computed with zoom clamped into range, because the zoom tween is
			// heading there. It uses the limits from the last HandlePanning call.
			Vector3 centerPos = zoomOnCanvas ? canvasBase.transform.position : surfaceTarget.transform.position;
			float invZoom = 1f / Mathf.Clamp (zoom, zoomBoundaryMin, zoomBoundaryMax);
			Vector3 zoomOffset = zoomOnCanvas ? Vector3.zero : _surfaceZoomOffset * invZoom;
			zoomOffset.z = 0f;
			centerPos += zoomOffset;

			Vector3 newPos = focusCam.transform.position;
			newPos.x = Mathf.Clamp (newPos.x, centerPos.x - _currentBoundaryExtents.x, centerPos.x + _currentBoundaryExtents.x);
			newPos.y = Mathf.Clamp (newPos.y, centerPos.y - _currentBoundaryExtents.y, centerPos.y + _currentBoundaryExtents.y);
			// The tween is stored so the next HandleZoomInput can kill it.
			_panBoundaryTween = focusCam.transform.DOMove (newPos, zoomBoundaryTweenDuration).SetEase(zoomBoundaryEaseType);
		}

		public void OnColorPicked(Color inPickedColor)
		{
			currentBrushColor = inPickedColor;
		}

		Vector2 GetCanvasTexCoords(Vector3 inPosition)
		{
		    // Maps local −0.5 to 0.5 onto 0 to the texture size. Example: local x 0 on a 1440-wide
		    // texture gives 720.
		    Vector3 localPos = canvasBase.transform.InverseTransformPoint(inPosition);

			return new Vector2 (
				Mathf.Clamp01 (Mathf.InverseLerp (-.5f, .5f, localPos.x)) * currentCanvasTexture.width,
				Mathf.Clamp01 (Mathf.InverseLerp (-.5f, .5f, localPos.y)) * currentCanvasTexture.height
				);
		}

		public void DoFill(Vector3 inPosition, Color inColor)
		{
			// Undo swaps the visible texture, so a cache taken before it no longer matches, and
			// the cache is rebuilt.
			if (DidUndo || _cachedCanvas == null) {
				InvalidateCanvasCache ();
				CacheCanvas ();
			}

			// Swaps and reads the rendered canvas into the new current texture, leaving the
			// previous one for Undo. The fill is then computed on the cached pixels and written
			// over it.
			CollapseToBaseTexture (true, false);
			Vector2 pixelCoords = GetCanvasTexCoords (inPosition);
			TextureExtensions.FloodFillArea (_cachedCanvas, (int)pixelCoords.x, (int)pixelCoords.y, inColor, fillTolerance,
				currentCanvasTexture.width, currentCanvasTexture.height);
			currentCanvasTexture.SetPixels32 (_cachedCanvas);
			currentCanvasTexture.Apply ();
		}

		public void DoEyeDropper(Vector3 inPosition)
		{
			Vector2 pixelCoords = GetCanvasTexCoords (inPosition);
			// Samples the flattened base texture, not the live render texture.
			Color newColor = currentCanvasTexture.GetPixel ((int)pixelCoords.x, (int)pixelCoords.y);
			if (colorPicker) {
				colorPicker.SetColor (newColor, Vector3.zero);
			}
		}

		public void SmudgeInit()
		{
		}

		public void CacheCanvas()
		{
			// An existing cache is kept until InvalidateCanvasCache drops it.
			if (_cachedCanvas == null) {
				_cachedCanvas = currentCanvasTexture.GetPixels32 ();
			}
		}

		public void InvalidateCanvasCache()
		{
			// Does nothing when no cache exists, so repeated calls are cheap.
			if (_cachedCanvas != null) {
				_cachedCanvas = null;
				CoreSharedUtils.ClearAssets (true, false);
			}
		}

		public void SmudgePickUp(Vector3 inPosition, Color32[] inBrushPixels, int inBrushWidth, int inBrushHeight, Color32[] inBrushMask = null, bool doBlend = false, float blendAmount = 1f)
		{
			if (DidUndo || _cachedCanvas == null) {
				InvalidateCanvasCache ();
				CacheCanvas ();
			}

			// The brush buffer is anchored at its centre (half its width and height) on the
			// truncated pixel position, with no mask.
			Vector2 pixelCoords = ConvertWorldToPixelPos (inPosition);
			TextureExtensions.Blit (inBrushPixels, inBrushWidth, inBrushHeight, inBrushWidth / 2, inBrushHeight / 2, _cachedCanvas, currentCanvasTexture.width, currentCanvasTexture.height, (int)pixelCoords.x, (int)pixelCoords.y, null, doBlend, blendAmount);
		}

		public void SmudgePutDown(Vector3 inPosition, Color32[] inBrushTex, int inBrushWidth, int inBrushHeight, Color32[] inBrushMask, bool doApply = true, float inBlendStrength = 1f)
		{
			Vector2 pixelCoords = ConvertWorldToPixelPos (inPosition);
			TextureExtensions.Blit (_cachedCanvas, currentCanvasTexture.width, currentCanvasTexture.height, (int)pixelCoords.x, (int)pixelCoords.y, inBrushTex, inBrushWidth, inBrushHeight, inBrushWidth / 2, inBrushHeight / 2, inBrushMask, true, inBlendStrength);
			// Callers can pass doApply false to make several put-downs and upload the texture
			// once.
			if (doApply) {
				currentCanvasTexture.SetPixels32 (_cachedCanvas);
				currentCanvasTexture.Apply ();
			}
		}

		public Vector2 ConvertWorldToPixelPos(Vector3 inWorldPos)
		{
		    Vector3 localPos = canvasBase.transform.InverseTransformPoint(inWorldPos);

			// Same mapping as GetCanvasTexCoords, truncated to whole pixels.
			int pixelPosX = (int)(Mathf.Clamp01 (Mathf.InverseLerp (-.5f, .5f, localPos.x)) * currentCanvasTexture.width);
			int pixelPosY = (int)(Mathf.Clamp01 (Mathf.InverseLerp (-.5f, .5f, localPos.y)) * currentCanvasTexture.height);
			return new Vector2 (pixelPosX, pixelPosY);
		}

		public bool Undo()
		{
			// Only two textures exist, so Undo is one step. A second call swaps back, which works
			// as redo.
			DidUndo = !DidUndo;
			SwapBaseCanvasTexture (_baseCanvasIndex ^ 1);
			PaintingGameAudio.PlayButtonUndo (DidUndo);
			return DidUndo;
		}

		void SwapBaseCanvasTexture (int inCanvasIndex)
		{
			_baseCanvasIndex = inCanvasIndex;
			// canvasBase shows the current texture and canvasBase2 the previous one.
			_canvasBaseMat.mainTexture = currentCanvasTexture;
			_canvasBaseMat2.mainTexture = previousCanvasTexture;
		}

		void ClearStrokeStack(Stack<ArtStroke> inStrokeStack)
		{
			while (inStrokeStack.Count > 0) {
				ArtStroke stroke = inStrokeStack.Pop ();
				Destroy (stroke.gameObject);
			}
		}

		Vector3 ConvertTouchToWorldPos (MultiTouchInfo inTouch, bool clampToViewport = false, Camera inViewCam = null)
		{
			return ConvertTouchToWorldPos (inTouch.position, inViewCam, clampToViewport);
		}
		/// <summary>
		/// Casts from surfaceCamera onto the surfaceTarget plane and turns the hit into 0-to-1
		/// coordinates of the displayed render texture. These are mapped back through the view
		/// camera at a fixed depth in front of it, so touches on the shown surface land in the
		/// canvas camera's world. If the ray misses, canvasBase's position is returned.
		/// </summary>
		Vector3 ConvertTouchToWorldPos (Vector3 inScreenPos, Camera inViewCam, bool clampToViewport)
		{
			Vector3 worldPos = canvasBase.transform.position;
			Ray ray = surfaceCamera.ScreenPointToRay (inScreenPos);
			Plane xy = new Plane (Vector3.forward, surfaceTarget.transform.position);
			float distance;
			if (xy.Raycast (ray, out distance)) {
				Vector3 rayPoint = ray.GetPoint (distance);
				Vector3 localRayPoint = surfaceTarget.transform.InverseTransformPoint (rayPoint);
				// Determine if we're within the canvas render texture instead of where touching on surface
				localRayPoint.x += .5f;
				localRayPoint.y += .5f;
				localRayPoint.z = 4f;

				if (inViewCam == null) {
					inViewCam = zoomOnCanvas ? fullCanvasCamera : surfaceCamera;
				}
				worldPos = inViewCam.ViewportToWorldPoint (localRayPoint);
			}
			return worldPos;
		}

		public void SetBrush(BrushType inBrushType, StrokeShape inShapeType)
		{
			// brushes must be ordered to match the BrushType enum-to-index mapping.
			int brushIndex = EnumListAttribute.EnumValueToIndex<BrushType> (inBrushType);
			currentBrush = brushes [brushIndex];
		    currentBrushType = inBrushType;
		    currentBrushShape = inShapeType;
		}

		public void SetSize(BrushSize inBrushSize)
		{
		    currentBrushSizeType = inBrushSize;
		    int brushIndex = EnumListAttribute.EnumValueToIndex<BrushSize> (inBrushSize);
		    float brushPointSize = PaintingGameManager.data.brushPointSizes[brushIndex];
		    // Turns a pixel size into a fraction of canvas height. Example: 20 points on a
		    // 1080-high canvas gives about 0.0185.
		    currentBrushSize = 1f / (float)Height * brushPointSize;
		}

		public void RandomizeColor()
		{
			// Random hue with full saturation, value and alpha.
			currentBrushColor = UnityEngine.Random.ColorHSV (0f, 1f, 1f, 1f, 1f, 1f, 1f, 1f);
		}

		public void SetColor(string inColor)
		{
			Color newColor = currentBrushColor;
			// Any other name leaves the colour unchanged.
			if (inColor == "White") {
				newColor = Color.white;
			} else if (inColor == "Black") {
				newColor = Color.black;
			} else if (inColor == "Red") {
				newColor = Color.red;
			}
			currentBrushColor = newColor;
		}

		public void IncreaseBrushSize()
		{
			// Steps by 0.1 and stays within 0.1 to 1.
			currentBrushSize = Mathf.Clamp (currentBrushSize + .1f, .1f, 1f);
		}

		public void DecreaseBrushSize()
		{
			currentBrushSize = Mathf.Clamp (currentBrushSize - .1f, .1f, 1f);
		}

		IEnumerator InitializeThumbnailCameraThenDisable()
		{
			// Both cameras are enabled, and their render textures are sized from the canvas
			// aspect. Example: height 256 at aspect 1.333 gives width 341.
			thumbnailCamera.gameObject.SetActive (true);
			thumbnailCamera.enabled = true;
			submissionCamera.gameObject.SetActive (true);
			submissionCamera.enabled = true;
			int thumbWidth = Mathf.RoundToInt (thumbnailHeight * _screenAspect);
			int submissionWidth = Mathf.RoundToInt (submissionHeight * _screenAspect);
			_thumbRT = new RenderTexture (thumbWidth, thumbnailHeight, 24, RenderTextureFormat.ARGB32);
			_submissionRT = new RenderTexture (submissionWidth, submissionHeight, 24, RenderTextureFormat.ARGB32);
			thumbnailCamera.targetTexture = _thumbRT;
			submissionCamera.targetTexture = _submissionRT;
			// Waiting a frame and then for the end of the next frame lets each camera render at
			// least once before it is turned off.
			yield return null;
			yield return new WaitForEndOfFrame ();
			thumbnailCamera.enabled = false;
			submissionCamera.enabled = false;
		}

		public void EnableThumbnailCamera()
		{
			// Re-enabling the camera makes it render the thumbnail texture again.
			thumbnailCamera.enabled = true;
		}
		public void DisableThumbnailCamera()
		{
			thumbnailCamera.enabled = false;
		}

		void SetupStrokeCache()
		{
			_cachedStrokes = new List<ArtStroke> (brushes.Count);
			for (int i = 0; i < brushes.Count; i++) {
				// The stroke component type follows the brush type: the five shape types get
				// ArtStrokeShape with a matching shape, and fill, smudge and eyedropper get their
				// own types. Any other type gets a plain ArtStroke with no shape.
				BrushType type = EnumListAttribute.EnumIndexToValue<BrushType> (i, BrushType.PaintBrush);
				System.Type strokeType = typeof(ArtStroke);
				StrokeShape shapeType = StrokeShape.None;
				switch (type) {
					case BrushType.Line:
						shapeType = StrokeShape.Line;
						strokeType = typeof(ArtStrokeShape);
						break;
					case BrushType.Circle:
						shapeType = StrokeShape.Circle;
						strokeType = typeof(ArtStrokeShape);
						break;
					case BrushType.Square:
						shapeType = StrokeShape.Square;
						strokeType = typeof(ArtStrokeShape);
						break;
					case BrushType.Diamond:
						shapeType = StrokeShape.Diamond;
						strokeType = typeof(ArtStrokeShape);
						break;
					case BrushType.Triangle:
						shapeType = StrokeShape.Triangle;
						strokeType = typeof(ArtStrokeShape);
						break;
					case BrushType.Fill:
						strokeType = typeof(ArtStrokeFill);
						break;
					case BrushType.Smudge:
						strokeType = typeof(ArtStrokeSmudge);
						break;
					case BrushType.EyeDropper:
						strokeType = typeof(ArtStrokeEyeDropper);
						break;
				}

				// Strips the namespace so the object name is the bare type name followed by the
				// brush type.
				string objName = strokeType.ToString ();
				int lastDotIndex = objName.LastIndexOf ('.');
				if (lastDotIndex >= 0) {
					objName = objName.Substring (lastDotIndex + 1);
				}

				GameObject strokeObject = new GameObject (objName + " - " + type.ToString (), strokeType);
				strokeObject.transform.parent = strokeContainer;
				ArtStroke stroke = strokeObject.GetComponent<ArtStroke> ();
				stroke.brush = brushes [i];
				// The brush pool size comes from PaintingGameManager data.
				stroke.PreCacheBrushes (PaintingGameManager.data.maxFreeMoveBrushCount);
				if (shapeType != StrokeShape.None) {
					ArtStrokeShape shapeStroke = stroke as ArtStrokeShape;
					if (shapeStroke != null) {
						shapeStroke.shapeType = shapeType;
					}
				}

				_cachedStrokes.Add (stroke);
				// Pooled strokes stay inactive until StartPaintStroke turns them on.
				strokeObject.SetActive (false);
			}
		}
		ArtStroke GetStroke(BrushType inType)
		{
			ArtStroke result = null;
			// Each brush type has a single stroke object, so only one stroke of a type can be in
			// progress at a time.
			int brushIndex = EnumListAttribute.EnumValueToIndex<BrushType> (inType);
			result = _cachedStrokes [brushIndex];
			return result;
		}

	}
}
