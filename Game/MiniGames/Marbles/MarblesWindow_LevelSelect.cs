/*
 * Fills a grid with one level item per entry of the given list, then lays out the grid and returns
 * the scroll view to its starting position.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MiniGames.Marbles
{
	public class MarblesWindow_LevelSelect : MonoBehaviour
	{
		public MarblesUI_LevelItem levelItemPrefab;
		public UIScrollView scrollView;
		public UIGrid grid;

		// CONSTRUCTORS

		public MarblesWindow_LevelSelect()
		{
		}

		// PUBLIC

		public void BuildLevelList(List<MarblesLevel> levels)
		{
			for (int i = 0; i < levels.Count; i++)
			{
				MarblesUI_LevelItem levelItem = SharedUtils.Instance(levelItemPrefab) as MarblesUI_LevelItem;
				// Parented under the grid with a reset local transform, so the grid alone decides
				// where the item sits.
				levelItem.transform.parent = grid.transform;
				levelItem.transform.localPosition = SharedUtils.Zero;
				levelItem.transform.localRotation = SharedUtils.Identity;
				levelItem.transform.localScale = SharedUtils.One;

				levelItem.levelImage.mainTexture = levels[i].levelImage;
				// The list position, so item 0 refers to levels[0].
				levelItem.levelIndex = i;
				levelItem.levelLabel.text = LocalizationChartData.GetDefWithDefID(levels[i].localizationDefID, true).localizedString;
				levelItem.window = gameObject;
			}

			grid.Reposition();

			scrollView.ResetPosition();
		}
	}
}
