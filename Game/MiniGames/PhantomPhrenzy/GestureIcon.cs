/*
 * Shows the one child icon that matches iconType by activating only the gestureIcons entry at that
 * type's enum index. OnEnable is the only automatic refresh, so UpdateGestureIcon must be called
 * again after iconType changes.
 */
namespace MiniGames.PhantomPhrenzy
{
	using UnityEngine;

	public class GestureIcon : MonoBehaviour
	{
		[EnumList(typeof(GestureTypes))]
		public GameObject[] gestureIcons = new GameObject[1];

		[EnumList(typeof(GestureTypes))]
		public float[] gestureIconWidths = new float[1];

		public float halfWidth;
		public GestureTypes iconType;

		/// <summary>
		/// Looked up per type from gestureIconWidths, so that array needs entries in GestureTypes
		/// order.
		/// </summary>
		public float HalfWidth
		{
			get
			{
				int type = EnumListAttribute.EnumValueToIndex<GestureTypes>(iconType);
				return gestureIconWidths[type];
			}
		}

		private void OnEnable()
		{
			UpdateGestureIcon();
		}

		public void UpdateGestureIcon()
		{
			if (gestureIcons != null)
			{
				int type = EnumListAttribute.EnumValueToIndex<GestureTypes>(iconType);
				for (int i = 0; i < gestureIcons.Length; i++)
				{
					if (gestureIcons[i] != null)
					{
						// Every other icon is switched off. Null slots are skipped.
						gestureIcons[i].SetActive(i == type);
					}
				}
			}
		}
	}
}
