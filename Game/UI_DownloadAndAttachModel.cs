/*
 * Loads a model under this object whenever the component is enabled, and removes it again on
 * disable or destroy. LoadModels runs on GCR.instance and first clears old models. It then picks
 * at most one bundle ID: the calendar model's while its calendar def is available, otherwise the
 * default. Every loaded result is kept in _loadedModels for ClearModels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_DownloadAndAttachModel : ManagedBehaviour 
{
	[System.Serializable]
	public class ModelInfo
	{
		[RootSelector("Bundle ID", "BundleIDChartData")]
		public	string		bundleIDChartRef;

		[RootSelector("Calendar ID", "CalendarChartData")]
		public	string		calendarIDChartRef;
	}

	[RootSelector("Default Bundle ID", "BundleIDChartData")]
	public	string		defaultBundleIDChartRef;

	public GameObject			groupLoading;

	public	ModelInfo	calendarModelInfo;

	List<GameObject> _loadedModels = new List<GameObject>();

	public override void MOnEnable()
	{
		base.MOnEnable();

        GCR.instance.StartCoroutine(LoadModels());
    }

	IEnumerator LoadModels()
	{
		// Clearing first stops models from stacking up when the component is enabled again.
		ClearModels();

		Loading(true);

		List<string> bundleIDs = new List<string>();
		if(calendarModelInfo != null)
		{
			CalendarDef calendarDef = ChartDataObject<CalendarDef, CalendarChartData>.GetDefWithDefID(calendarModelInfo.calendarIDChartRef);
			if((calendarDef != null) && calendarDef.IsAvailable )
			{
				bundleIDs.Add(calendarModelInfo.bundleIDChartRef);
			}
		}

		// If there's no active calendar event, use the default bundle ID
		if((bundleIDs.Count == 0) && !string.IsNullOrEmpty(defaultBundleIDChartRef) )
		{
			bundleIDs.Add(defaultBundleIDChartRef);
		}

		for(int i = 0; i < bundleIDs.Count; ++i )
		{
			BundleIDDef bundleIDDef = ChartDataObject<BundleIDDef, BundleIDChartData>.GetDefWithDefID(bundleIDs[i]);
			if(bundleIDDef != null)
			{
				// For a bundle path of Den/Tree, this loads Den/Tree/Model and Den/Tree/Attachment
				// as children of this transform; this inner coroutine runs on this component
				// rather than on GCR.
				yield return StartCoroutine(SharedUtils.GetModel(bundleIDDef.path + "/Model", bundleIDDef.path + "/Attachment", gameObject.transform,
					(newModel) => {
						_loadedModels.Add(newModel);
					}));
			}
		}
		
		Loading(false);
	}

	public override void MOnDisable()
	{
		base.MOnDisable();
		ClearModels();
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		ClearModels();
	}

	void ClearModels()
	{
		for(int i = 0; i < _loadedModels.Count; ++i)
		{
			// Destroys each loaded model and then empties the list, so a second call does nothing.
			Destroy(_loadedModels[i]);
		}
		_loadedModels.Clear();
	}

    void Loading(bool inBool)
    {
        if (groupLoading != null)
        {
            SharedUtils.SetActiveUI(groupLoading, inBool);
        }
    }
}
