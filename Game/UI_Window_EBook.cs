/*
 * Fills a paged list of e-books on enable from chart data, keeping a book only when its def, its
 * minigame def and that minigame's level all exist and the level is available. Disabling destroys
 * every child of the grid.
 */
using UnityEngine;
using System.Collections.Generic;
using FENSANOR.NGUI;

public class UI_Window_EBook : AJPWWindow
{
	public UI_Btn_EBook buttonPrefab = null;
	
	public UIGrid grid;
	public UIScrollView scroll;
	public UI_PageSystem.PageSystemInfo pageSystemInfo;
	
	
	public override void MOnEnable()
	{
		base.MOnEnable();
		
		SetPageSystem();
	}
	
	void SetPageSystem()
	{
		ListDef eBookListDef = ChartDataObject<ListDef,ListChartData>.GetDefWithDefID("38172", true);
		
		
		// Without the list def no page system is created.
		if (eBookListDef == null)
			return;
		
		
		List<EBookDef> eBooksAvailable = new List<EBookDef>();
		
		for (int i = 0; i < eBookListDef.refs.Count; i++)
		{
			string defID = eBookListDef.refs[i];
			EBookDef eBookDef = ChartDataObject<EBookDef, EBookChartData>.GetDefWithDefID(defID, false);
			
			if (eBookDef == null)
				continue;
			
			MiniGameDef miniGameDef = ChartDataObject<MiniGameDef, MiniGameChartData>.GetDefWithDefID(eBookDef.miniGameRef, true);
			
			if (miniGameDef == null)
				continue;
			
			string levelRef = miniGameDef.levelRef;
			
			LevelDef levelDef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(levelRef, true);
			
			if (levelDef == null)
				continue;
			
			if (levelDef.IsAvailable == true)
				eBooksAvailable.Add(eBookDef);
		}
		
		UI_PageSystem.PageSystemInfo.CreatePageSystem<EBookDef>(pageSystemInfo, eBooksAvailable);
	}
	
	public override void MOnDisable()
	{
		base.MOnDisable();
		SharedUtils.DestroyChildren(grid.transform);
	}
}
