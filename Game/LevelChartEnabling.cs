/*
 * Shows or hides scene objects depending on whether the level named by levelID is available, and
 * decides this only when MStart runs. A level counts as available only if its def is found and its
 * IsAvailable is true, so a missing def reads as unavailable. Objects in the enabled array are set
 * active to match availability, objects in the disabled array get the opposite state, and null
 * entries are skipped.
 */
using UnityEngine;

public class LevelChartEnabling : ManagedBehaviour
{
    [RootSelector("Level ID", "LevelChartData")]
    public string levelID;
    public GameObject[] gameObjectReferencesEnabled;
    public GameObject[] gameObjectReferencesDisabled;

    public override void MStart()
    {
        base.MStart();
        LevelDef levelDef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(levelID);
        bool levelAvailable = true;
        if (levelDef == null || !levelDef.IsAvailable)
        {
            levelAvailable = false;
        }

        // With no enabled references, this component's own GameObject takes their role and follows
        // availability, while the disabled array below is still applied.
        if (gameObjectReferencesEnabled.Length == 0)
        {
            CoreSharedUtils.SetActive(gameObject, levelAvailable);
        }

        if (gameObjectReferencesEnabled.Length > 0)
        {
            for (int i = 0; i < gameObjectReferencesEnabled.Length; ++i)
            {
                GameObject toToggleOff = gameObjectReferencesEnabled[i];
                if (toToggleOff != null)
                {
                    CoreSharedUtils.SetActive(toToggleOff, levelAvailable);
                }
            }
        }

        if (gameObjectReferencesDisabled.Length > 0)
        {
            for (int i = 0; i < gameObjectReferencesDisabled.Length; ++i)
            {
                GameObject toToggleOff = gameObjectReferencesDisabled[i];
                if (toToggleOff != null)
                {
                    CoreSharedUtils.SetActive(toToggleOff, !levelAvailable);
                }
            }
        }
    }
}
