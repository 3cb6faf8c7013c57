/*
 * Keeps a row of gesture icons over an activated enemy in step with its remaining attack gestures,
 * every frame. Icons come from the gesture manager's prefab and are only ever added, never
 * destroyed; surplus ones are hidden. The row is laid out by icon width and then placed at the
 * enemy's icon container, projected into the parent canvas and centred.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.PhantomPhrenzy
{
	public class EnemyGestureUI : MonoBehaviour
	{
		public Enemy enemy;

		private PhrenzyGame _game;
		private GestureManager _gestureManager;
		private RectTransform _rect;
		private List<GestureIcon> _icons;

		// Use this for initialization
		void Start()
		{
			_game = MiniGameBase<PhrenzyGame, PhrenzyData>.instance;
			_gestureManager = _game.gestureManager;
			_rect = GetComponent<RectTransform>();
			_icons = new List<GestureIcon>();
		}
		
		// Update is called once per frame
		void Update()
		{
			if(enemy && enemy.Activated)
			{
				// update icons based on the enemy's attack gestures
				
				// if we have more attack gestures than the icons, we need to create new icons
				if(enemy.AttackGestures.Count > _icons.Count)
				{
					// Grows the pool only; it never shrinks.
					for(int i = _icons.Count; i < enemy.AttackGestures.Count; i++)
					{
						var icon = GameObject.Instantiate(_gestureManager.gestureIconPrefab);
						icon.transform.SetParent(transform, false);
						_icons.Add(icon);
					}
				}

				float[] leftOffsets = new float[_icons.Count];
				int count = 0;
				float offset = 0;

				for(int i = 0; i < _icons.Count; i++)
				{
					leftOffsets[i] = _icons[i].HalfWidth * 2;

					if(i >= enemy.AttackGestures.Count)
					{
						// Only icons still visible when their gesture is gone add to offset, so
						// each removed gesture shifts the row once.
						if(_icons[i].gameObject.activeSelf)
							offset += leftOffsets[count++];
						_icons[i].gameObject.SetActive(false);
					}
					else
					{
						_icons[i].gameObject.SetActive(true);
						_icons[i].iconType = enemy.AttackGestures[i];
						_icons[i].UpdateGestureIcon();
					}
				}

				var pos = _rect.anchoredPosition;
				pos.x += offset;
				_rect.anchoredPosition = pos;

				var t = enemy.iconContainer;
				if(t != null)
				{
					Vector3 total = Vector3.zero;
					// Each icon sits half its width past the previous edge. For example,
					// half-widths 20 and 30 put the icons at 20 and 70 with a total of 100, and
					// the row then shifts left by 50 to centre.
					for(int i = 0; i < enemy.AttackGestures.Count; i++)
					{
						total.x += _icons[i].HalfWidth;
						_icons[i].transform.localPosition = total;
						total.x += _icons[i].HalfWidth;
					}

					// set the position based on where the enemy is
					Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(_game.gameCam, enemy.iconContainer.position);
					Canvas canvas = GetComponentInParent<Canvas>();
					var rect = canvas.transform as RectTransform;
					Vector2 anchoredPos;
					// The null camera treats the canvas as screen-space overlay.
					RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, screenPos, null, out anchoredPos);
					anchoredPos.x -= total.x*0.5f;
					_rect.anchoredPosition = anchoredPos;
				}
			}
		}
	}
}
