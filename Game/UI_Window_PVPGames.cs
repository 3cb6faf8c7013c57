/*
 * On open, fills a scrolling grid with one item per mini-game in the chart list "22007", skipping
 * games whose level is missing or unavailable, then clears the HUD loading state.
 */
using UnityEngine;

public class UI_Window_PVPGames : FENSANOR.NGUI.AJPWWindow
{
	//Variables
	public UIGrid gridGameList = null;
	public UIScrollView scrollGameList = null;
	public UI_PVPGameItem prefabMiniGame = null;

	//Methods
	protected override void OnOpen()
	{
		base.OnOpen();

		BuildList();

		UI_HUD.instance.Loading(false);
	}

	private void BuildList()
	{
		ListDef currentGamesList = ChartDataObject<ListDef, ListChartData>.GetDefWithDefID("22007", true);
		scrollGameList.ResetPosition();
		for (int i = 0; i < currentGamesList.refs.Count; i++)
		{
			MiniGameDef gameDef = ChartDataObject<MiniGameDef, MiniGameChartData>.GetDefWithDefID(currentGamesList.refs[i], true);
			LevelDef gameLevelDef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(gameDef.levelRef, true);
			// A game whose level is missing or unavailable gets no item.
			if(gameLevelDef == null || gameLevelDef.IsAvailable == false)
				continue;

			UI_PVPGameItem itemObject = SharedUtils.Instance(prefabMiniGame) as UI_PVPGameItem;
			// The local transform is reset after parenting so the grid, not the prefab, decides
			// placement.
			itemObject.transform.parent = gridGameList.transform;
			itemObject.transform.localPosition = CoreSharedUtils.Zero;
			itemObject.transform.localRotation = CoreSharedUtils.Identity;
			itemObject.transform.localScale = CoreSharedUtils.One;
			itemObject.Setup(gameDef);
			itemObject.gameObject.name = gameDef.defName;
		}
			
		// With no sorting, items keep the list's order.
		gridGameList.sorting = UIGrid.Sorting.None;
		gridGameList.Reposition();
		// Reset again so the view starts at the new content's edge.
		scrollGameList.ResetPosition();
	}
}
