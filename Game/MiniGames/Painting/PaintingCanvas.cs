using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vectrosity;

namespace MiniGames.Painting
{
	/// <summary>
	/// One undoable stroke: a point list shared by a line and a dots VectorLine, both drawn from
	/// the same points.
	/// </summary>
	public class PaintAction
	{
	    public List<Vector2> points;
		public VectorLine line;
		public VectorLine linePoints;
		public PaintActionDrawMode drawMode = PaintActionDrawMode.LineAndPoints;
		
		public bool drawLine
		{
			get
			{
				return drawMode != PaintActionDrawMode.PointsOnly && drawMode != PaintActionDrawMode.None;
			}
		}
		
		public bool drawPoints
		{
			get
			{
				return drawMode != PaintActionDrawMode.LineOnly && drawMode != PaintActionDrawMode.None;
			}
		}
		
		public void Draw()
		{
			if(line != null && drawLine)
			{
				line.Draw();
			}
			
			if(linePoints != null && drawPoints)
			{
				linePoints.Draw();
			}
		}
		
		public void SetActive(bool inActive)
		{
			if(line != null)
			{
				line.active = inActive;
			}
			
			if(linePoints != null)
			{
				linePoints.active = inActive;
			}
		}
		
		public void SetCanvas(Canvas inCanvas)
		{
			if(line != null)
			{
				line.SetCanvas(inCanvas);
			}
			
			if(linePoints != null)
			{
				linePoints.SetCanvas(inCanvas);
			}
		}
		
		public void SetColor(Color inColor)
		{
			if(line != null)
			{
				line.color = inColor;
			}
			if(linePoints != null)
			{
				linePoints.color = inColor;
			}
		}
		
		public void SetWidth(float inWidth)
		{
			if(line != null)
			{
				line.SetWidth(inWidth);
			}
			
			if(linePoints != null)
			{
				linePoints.SetWidth(inWidth);
			}
		}
		
		public void SetAnchorPosition(Vector3 inPos)
		{
			if(line != null)
			{
				line.rectTransform.anchoredPosition3D = inPos;
			}
			
			if(linePoints != null)
			{
				linePoints.rectTransform.anchoredPosition3D = inPos;
			}
		}
	}

	[System.Serializable]
	public class BrushSizeValues
	{
		public float width;
		public float minMoveDistance;
	}

	[System.Serializable]
	public class Brush
	{
		public Material material;
		public LineType lineType;
		public Joins weldType;

		public void OnValidateBrushSizes()
		{
		}
	}

	/// <summary>
	/// Keeps a ring of paintActionBufferSize strokes for undo; when the ring wraps, the oldest
	/// stroke moves to a render-texture layer and can no longer be undone.
	/// </summary>
	public class PaintingCanvas : MonoBehaviour
	{
		//Startup Setup.
		public int paintActionBufferSize;

		//Layer References.
		[Header("Painting Layer")]
		public Camera paintingCamera;
		public Canvas paintingCanvasUI;
		public float paintingCameraStartDepth;
		public Transform actionLayerNode;
		
		[Header("Permanent Layer")]
		public Camera permanentCamera;
		public Canvas permanentCanvasUI;
		public Transform permanentLayerNode;
		public UnityEngine.UI.RawImage permanentImage;

		//Brush Values.
		[Header("Brush Values")]
		public Material defaultLineMaterial;
		public Texture defaultLineTex;
		public Texture defaultPointTex;
		
		public float currentWidth = 16.0f;
		
		public float minMoveDistance;

		public bool checkInputOverNGUI = true;
		
		public Color currentColor;

		public Joins currentWeldType = Joins.Weld;
		public LineType currentLineType;

		[Header("Debug Brush Values")]
		[Tooltip("This is just here for debugging current brush values in the editor.")]
		public Brush _currentBrush;
		

		//Private.
	    private List<PaintAction> _paintActions;    
	    private LinkedList<PaintAction> _paintQueue;
	    private Stack<PaintAction> _paintRedos;
	    private int _currentActionId;
	    
	    //Paint action properties.
	    private Vector3 _prevMousePos;
	    
	    //Permanent layer properties.
	    private RenderTexture _permanentLayerRT;
	    private PaintAction _permanentAction;
	    private PaintAction _permanentActionDup;
	    
	    //Flag to determine if we're currently drawing a step.
	    private bool _drawingLine = false;

		void Start()
		{
			paintingCanvasUI.worldCamera = paintingCamera;
			permanentCanvasUI.worldCamera = permanentCamera;
			
			// Render texture is sized once to the screen at start; it is not rebuilt if the screen
			// size changes later.
			_permanentLayerRT = new RenderTexture(Screen.width, Screen.height, 24);
			permanentCamera.targetTexture = _permanentLayerRT;
			permanentImage.texture = _permanentLayerRT;
			permanentImage.enabled = true;
			permanentCamera.clearFlags = CameraClearFlags.SolidColor;
			
			SetupPaintActionBuffer(paintActionBufferSize);
			// The argument is unused by SetupPermanentLayer.
			SetupPermanentLayer(paintActionBufferSize + 1);
			
			// Starts at -1 so the first QueueAction advances to slot 0.
			_currentActionId = -1;
			_drawingLine = false;
		}

		void Update()
		{
			
			//Flag to determine if we need to redraw the step.
			//Only set this to true if you've changed the position or color of the current step.
			bool shouldRedrawPath = false;
			
			PaintAction currentPaintAction = null;
			
			Vector3 currentMousePos = Input.mousePosition;
			
			//Hide permanent layer preview image.
			if(_permanentAction != null && _permanentAction.line.active)
			{
				_permanentAction.SetActive(false);
			}
			if(_permanentActionDup != null && _permanentActionDup.line.active)
			{
				_permanentActionDup.SetActive(false);
			}
			
			//Is the current mouse position on screen?
			if(SharedUtils.PointOnScreen(currentMousePos))
			{
				//Intent to start a new step.
				//Reset step properties.
				if(Input.GetMouseButtonDown(0) && !InputOverUI())
				{
					//First, undo any extra steps from the top of the queue.
					//Or dequeue and add to the permanent layer.
					//And increment the current step counter.
					QueueAction();
				
					//Next, reset the next step properties and thereby replace the previous Vectrosity step.
					currentPaintAction = GetPaintAction(_currentActionId);
					// Slots are reused, so clearing here drops the stroke previously held in this
					// slot.
					currentPaintAction.points.Clear();
					
					currentPaintAction.SetWidth(currentWidth);
					
					_prevMousePos = currentMousePos;
					currentPaintAction.points.Add(currentMousePos);
					
					currentPaintAction.SetColor(currentColor);
					
					shouldRedrawPath = true;
					
					_drawingLine = true;
				}
				//Drawing over an existing step.
				//Calculate the distance between the current mouse position and the current step.
				else
				{
					//If we are drawing and the left mouse button is held.
					if(_drawingLine && Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0))
					{
						//Get the squared distance between any mouse movement delta.
						//Avoid a square root when checking distance.
						if((currentMousePos - _prevMousePos).sqrMagnitude >= (minMoveDistance * minMoveDistance))
						{
							currentPaintAction = GetPaintAction(_currentActionId);
							
							//Hard-limit painting (not necessary, but prevents weird lag spike in Unity 5.)
							if(currentPaintAction.points.Count <= 8000)
							{
								//Distance must be calculated already, since this should only happen if the mouse was moved some distance away
					
					            //Floats for lerp calculation.
					            //Add intermediary points along mouse positions.
						        //So that two points are never a block length segment apart.
						        //Even if the mouse moves twice the width of the block while dragging.
						        float deltaLength = (currentMousePos - _prevMousePos).magnitude;
						        // Adds evenly spaced points every minMoveDistance toward the
						        // mouse; the leftover under one step stays for the next frame
						        // because _prevMousePos only moves to the last added point. A zero
						        // minMoveDistance adds the mouse position directly instead.
						        if(minMoveDistance <= 0.0f && deltaLength > 0.0f)
						        {
						            currentPaintAction.points.Add(currentMousePos);
						            _prevMousePos = currentMousePos;
						        }
						        while(minMoveDistance > 0.0f && deltaLength >= minMoveDistance)
						        {
						            //Blend amount.
									float blend = minMoveDistance / deltaLength;
									
						            //Find point along line between current and prev mouse positions.
						            Vector3 subDeltaPos = Vector3.Lerp(_prevMousePos, currentMousePos, blend);
						            
						            //Add the point to mouse.
						            currentPaintAction.points.Add(subDeltaPos);
						      
						            _prevMousePos = subDeltaPos;
									
						            deltaLength -= minMoveDistance;
						        }
						        
						        //Update the Vectrosity line.
								currentPaintAction.SetColor(currentColor);
								shouldRedrawPath = true;
							}
						}
					}
					else
					{
						if(Input.GetMouseButtonUp(0))
						{
							_drawingLine = false;
						}
					}
				}
			}
			
			//Check the current line / path moved.
			//Draw the current step.
			if(shouldRedrawPath && currentPaintAction != null)
			{
				currentPaintAction.Draw();
			}
			
			// Undo and redo are ignored while the button is held so a stroke in progress is not
			// removed.
			if(!Input.GetMouseButton(0))
			{
				//Undo / Back.
				if(Input.GetKeyDown(KeyCode.Z))
				{
					Undo();
				}
				//Redo / Forward.
				else if(Input.GetKeyDown(KeyCode.X))
				{
					Redo();
				}
			}
		}
		
	    /// <summary>
	    /// Advances the ring slot; if that slot still holds the oldest queued stroke, the buffer is
	    /// full and that stroke is swapped with the permanent action instead of being overwritten.
	    /// </summary>
	    private void QueueAction()
	    {
	    	//Loop the _currentActionId back to 0.
	    	_currentActionId = (_currentActionId + 1) % paintActionBufferSize;
	    	
	    	//Grab the current action.
	    	PaintAction action = GetPaintAction(_currentActionId);
	    	
	    	//If the steps are _full_, then that means we have a new step that is beyond the scope of undo.
	    	//Render the oldest step into the permanent layer and remove it from the step queue.
	    	if(_paintQueue.Count > 0 && action == _paintQueue.First.Value)
	    	{
	    		// From now on the permanent camera keeps earlier pixels, so each stroke swapped in
	    		// adds to the layer instead of replacing it.
	    		permanentCamera.clearFlags = CameraClearFlags.Depth;
	    		
	    		//Remove this head step from the queue.
	    		_paintQueue.RemoveFirst();
	    		
	    		//Pon the current permanent step copy, since it's the latest to be drawn so far.
				PaintAction permanentActionTmp = _permanentAction;
				
				// Keeps the permanent action's anchor so the newly swapped stroke lands at the
				// same place on the permanent canvas.
				Vector3 tmpPos = _permanentAction.line.rectTransform.anchoredPosition3D;
	    		
	    		//Grab the current permanent step action.
	    		_permanentAction = action;
	    		_permanentAction.SetCanvas(permanentCanvasUI);
	    		_permanentAction.SetAnchorPosition(tmpPos);
				
				//Grab the popped step action.
				action = permanentActionTmp;
				action.SetCanvas(paintingCanvasUI);
				action.SetAnchorPosition(Vector3.zero);
				
				//Re-inject the permanent step as the current step.
				_paintActions[_currentActionId] = action;
				
				//Duplicate the permanent layer step.
				_permanentActionDup.points.Clear();
				// The dup copies the points onto the painting canvas for one frame; Update hides
				// it again the next frame, presumably once the render texture has it.
				_permanentActionDup.points.AddRange(_permanentAction.points);

				_permanentActionDup.SetActive(true);
				_permanentActionDup.SetColor(_permanentAction.line.color);
				_permanentActionDup.Draw();
	    	}
	    	
	    	//Activate the current step and enqueue it.
	    	action.SetActive(true);
	    	_paintQueue.AddLast(action);
	    	
	    	//Since we're queing a new step, clear the redo stack.
	    	_paintRedos.Clear();
	    }
	    
	    public void Undo()
	    {
	    	//Only undo if there are queued steps.
	    	if(_paintQueue.Count > 0)
	    	{
	    		//Step is removed from the undo stack.
				PaintAction action = _paintQueue.Last.Value;
				_paintQueue.RemoveLast();
				
				//But added to the redo stack.
				_paintRedos.Push(action);
				
				//Deactivate the step since it's being undone.
				action.SetActive(false);

				//Current step goes back one.
				_currentActionId = (_currentActionId - 1) % paintActionBufferSize;
				if(_currentActionId < 0)
				{
					_currentActionId += paintActionBufferSize;
				}
	    	}
	    }
	    
	    /// <summary>
	    /// Redo is only valid in the same order as undos, which the stack keeps; QueueAction clears
	    /// it on any new stroke.
	    /// </summary>
	    public void Redo()
	    {
	    	//Only redo if there are queued redo steps.
	    	if(_paintRedos.Count > 0)
	    	{
	    		//Current step goes forward one.
	    		_currentActionId = (_currentActionId + 1) % paintActionBufferSize;
				
				//Step is removed from the redo stack.
				PaintAction action = _paintRedos.Pop();
				
				//Activate the step since it's being redone.
				action.SetActive(true);
				
				//But added back to the undo stack.
				_paintQueue.AddLast(action);
	    	}
	    }

	    private void SetupPaintActionBuffer(int inActionCount)
	    {
	    	// Line and dot VectorLines share the same points list, so edits to points reach both.
	    	_paintActions = new List<PaintAction>(inActionCount);
	    	_paintQueue = new LinkedList<PaintAction>();
	    	_paintRedos = new Stack<PaintAction>();

	    	for(int i = 0; i < inActionCount; ++i)
	    	{
		    	PaintAction paintAction = new PaintAction();
		    	paintAction.points = new List<Vector2>();
				paintAction.line = new VectorLine("Line", paintAction.points, defaultLineTex, currentWidth, currentLineType, currentWeldType);
				paintAction.linePoints = new VectorLine("Points", paintAction.points, defaultPointTex, currentWidth, LineType.Points);

				paintAction.SetCanvas(paintingCanvasUI);
				paintAction.SetActive(false);
				paintAction.SetAnchorPosition(Vector3.zero);
		    	
				_paintActions.Add(paintAction);
			}
	    }

	    private void SetupPermanentLayer(int inPermanentLayerId)
	    {
			_permanentAction = new PaintAction();
			_permanentActionDup = new PaintAction();

			_permanentAction.points = new List<Vector2>();
			_permanentAction.line = new VectorLine("Line", _permanentAction.points, defaultLineTex, currentWidth, currentLineType, currentWeldType);
			_permanentAction.linePoints = new VectorLine("Points", _permanentAction.points, defaultPointTex, currentWidth, LineType.Points);
			_permanentAction.SetCanvas(permanentCanvasUI);

			_permanentAction.SetActive(false);
			_permanentAction.SetAnchorPosition(Vector3.zero);
			
			_permanentActionDup.points = new List<Vector2>();
			_permanentActionDup.line = new VectorLine("Permanent Line Dup", _permanentActionDup.points, defaultLineTex, currentWidth, currentLineType, currentWeldType);
			_permanentActionDup.linePoints = new VectorLine("Permanent Points Dup", _permanentActionDup.points, defaultPointTex, currentWidth, LineType.Points);
			_permanentActionDup.SetCanvas(paintingCanvasUI);

			_permanentActionDup.SetActive(false);
			_permanentActionDup.SetAnchorPosition(Vector3.zero);
	    }
	    
	    private PaintAction GetPaintAction(int inActionId)
	    {
	    	return _paintActions[inActionId];
	    }

		/// <summary>
		/// Reports NGUI hover only; with checkInputOverNGUI off, presses over buttons also start
		/// strokes.
		/// </summary>
		public bool InputOverUI()
		{
			if(!checkInputOverNGUI)
			{
				return false;
			}
			return (UICamera.hoveredObject != null);
		}
	}
}
