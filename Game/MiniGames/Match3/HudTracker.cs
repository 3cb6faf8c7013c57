/*
 * Keeps a HUD element positioned over a world object. Each frame the target's world position is
 * projected through the game camera, remapped through the UI camera into UIRoot units centred on
 * the screen, then offset by screenSpaceOffset. Start caches the cameras and root from the Match3
 * game singleton, so GetScreenPos works only after Start has run.
 */
using UnityEngine;

namespace MiniGames.Match3
{
	public class HudTracker : MonoBehaviour
	{
		[SpaceAttribute(8)]
		[SerializeField] private Transform _target;
		private Match3GameManager _game;

		public Vector3 screenSpaceOffset;
		public bool trackTarget = true;

		private Camera _gameCamera;
		private Camera _uiCamera;
		private UIRoot _uiRoot;

		void Start()
		{
			_game = MiniGameBase<Match3GameManager, Match3Data>.instance;
			_gameCamera = _game.gameCamera;
			_uiCamera = _game.uiManager.uiCamera;
			_uiRoot = _game.uiManager.uiRoot;
		}

		void Update()
		{
			if (trackTarget)
			{
				UpdateTracking();
			}
		}

		public void UpdateTracking()
		{
			if (_target == null)
			{
				return;
			}

			// A null target leaves the element wherever it last was.
			Vector3 screenPos = GetScreenPos(_target.position);
			this.transform.localPosition = screenPos + screenSpaceOffset;
		}

		public Vector3 GetScreenPos(Vector3 inWorldPos)
		{
			Vector3 viewportPoint = _gameCamera.WorldToViewportPoint(inWorldPos);
			Vector3 outputScreen = _uiCamera.ViewportToScreenPoint(viewportPoint);

			// Pixels are scaled to the root's fixed height, then shifted so the origin is the
			// screen centre: with manualHeight 720 on a 1440-pixel screen the scale is 0.5, and at
			// a 16:9 UI aspect uiWidth is 1280, so pixel (1280, 720) maps to (0, 0).
			float scaleWidth = (float)_uiRoot.manualHeight / (float)Screen.height;
			float uiWidth = _uiCamera.aspect * (float)_uiRoot.manualHeight;
			outputScreen.x = (outputScreen.x * scaleWidth) - (uiWidth * 0.5f);
			outputScreen.y = (outputScreen.y * scaleWidth) - ((float)_uiRoot.manualHeight * 0.5f);
			// Depth is zeroed so the result lies flat in the UI plane.
			outputScreen.z = 0f;

			return outputScreen;
		}

		public void SetTarget(Transform inTransform)
		{
			_target = inTransform;
		}
	}
}
