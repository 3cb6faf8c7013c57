/*
 * Holds the conditions under which its InteractableSpawnObject children spawn, plus an editor
 * preview switch. Each child asks ShouldSpawn at start.
 */
using UnityEngine;

public class InteractableSpawner : ManagedBehaviour
{
    InteractableSpawnObject[] _interactableSpawnObjects;
    public bool preview = false;

    [RootSelector("Required CalendarRef", "CalendarChartData", false, false)]
    public string calendarID;
    [RootSelector("Required PartyRef", "PartyChartData", false, false)]
    public string partyID;
    [RootSelector("Required HideoutRef", "DenChartData", false, false)]
    public string hideoutID;

    InteractableSpawnObject[] InteractableSpawnObjects
    {
        get
        {
            // Returns null in play mode; in edit mode the children are found once and cached.
            if (Application.isPlaying)
                return null;
            if (_interactableSpawnObjects == null)
                _interactableSpawnObjects = GetComponentsInChildren<InteractableSpawnObject>();
            return _interactableSpawnObjects;
        }
    }

    public bool ShouldSpawn()
    {
        if (preview)
            return true;

        bool shouldSpawn = true;
        // A party ID limits spawning to the level whose ID is "32838". A hideout ID is checked
        // only when no party ID is set, and it never blocks spawning.
        if (BaseDef.isValidDefID(partyID))
            shouldSpawn = RoomManager.instance.CurrentLevelID == "32838";
        else if (BaseDef.isValidDefID(hideoutID))
            shouldSpawn = true;

        if (!shouldSpawn) return false;

        // A calendar blocks spawning only when its def is found and is not available; an unknown
        // calendar ID lets it through.
        if (BaseDef.isValidDefID(calendarID))
        {
            CalendarDef calendarDef = CalendarChartData.GetDefWithDefID(calendarID);
            if (calendarDef != null)
            {
                if (!calendarDef.IsAvailable)
                    shouldSpawn = false;
            }
        }
        return shouldSpawn;
    }
}
