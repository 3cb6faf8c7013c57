/*
 * Fills a scrolling table with one button per available movie listed in a list chart definition,
 * and points the feedback button at a feedback type chosen by that list's ID. Setup clears earlier
 * buttons, skips refs whose movie definition is missing or not available, and repositions the
 * table once all buttons are added. The static instance is set in MStart and cleared on both
 * disable and destroy. The buttons are also destroyed on disable and destroy.
 */
using UnityEngine;

/* using declarations */
using FENSANOR.NGUI;
/* member declarations */

public class UI_Window_Videos : AJPWWindow
{
	private static UI_Window_Videos _instance;

	public UI_Btn_Video		buttonVideoPrefab;
	public UITable			tableVideos;
	public UIScrollView		scrollViewVideos;
	public GameObject		groupLoading;
	public UI_Btn_Feedback		buttonFeedback;

	#region UI_Window_Videos

	public static UI_Window_Videos instance
	{
		get { return _instance; }
	}

	public override void MStart()
	{
		base.MStart();

		_instance = this;
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();

		ClearChildren();

		_instance = null;
	}

	public override void OnDisable()
	{
		base.OnDisable();

		ClearChildren();

		_instance = null;
	}

	public void Setup(string inMovieChartDefID)
	{
		Loading(true);
		ClearChildren();

		scrollViewVideos.ResetPosition();

		ListDef movieChartDef = ChartDataObject<ListDef, ListChartData>.GetDefWithDefID(inMovieChartDefID, true);

		SetupFeedbackButton(movieChartDef);


		for (int i = 0; i < movieChartDef.refs.Count; i++)
		{
			string movieChartDefID = movieChartDef.refs[i];

			var movieChartDef_ = ChartDataObject<MovieDef, MovieChartData>.GetDefWithDefID(movieChartDefID, true);

			if(movieChartDef_ == null || !movieChartDef_.IsAvailable)
			{
				continue;	// Skip if it returns null or not valid to see.
			}

			UI_Btn_Video buttonVideo = SharedUtils.Instance(buttonVideoPrefab) as UI_Btn_Video;
			buttonVideo.transform.parent		= tableVideos.transform;
			// After reparenting, local position, rotation and scale are reset so each button
			// starts at the table's origin until Reposition lays it out.
			buttonVideo.transform.localPosition = CoreSharedUtils.Zero;
			buttonVideo.transform.localRotation = CoreSharedUtils.Identity;
			buttonVideo.transform.localScale	= CoreSharedUtils.One;
			buttonVideo.Setup(movieChartDef_);
		}

		tableVideos.Reposition();

		Loading(false);
	}
	
	public override void MOnDisable()
	{
		base.MOnDisable();

		ClearChildren();
	}

	private void ClearChildren()
	{
		// DESTROY!!!
		for (int i = 0; i < tableVideos.transform.childCount; i++)
		{
			Transform child = tableVideos.transform.GetChild(i);
			// Destroy is deferred to the end of the frame, so childCount does not shrink while the
			// loop runs and every child is visited.
			Destroy(child.gameObject);
		}		
	}

	// This is for something that you dont want to display UI but still show loading
	public void ExternalLoading(bool inValue)
	{
		Loading(inValue);
	}

	private void Loading(bool inValue)
	{
		SharedUtils.SetActiveUI(groupLoading, inValue);
	}

	private void SetupFeedbackButton(ListDef inListDef)
	{
		if(inListDef.defID == "33806")		// Wild explorers
		{
			buttonFeedback.feedbackType = UI_Window_Feedback.FeedbackType.WildExplorer;
		}
		else
		{
			buttonFeedback.feedbackType = UI_Window_Feedback.FeedbackType.Theater;
		}

		// Configure button
		buttonFeedback.Setup(buttonFeedback.feedbackType);
	}
	#endregion
}
