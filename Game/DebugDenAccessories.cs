/*
 * A debug window that spawns den accessories from one store definition, laid out in a grid. It
 * spawns either every entry or only those whose localized name contains the search text,
 * optionally with a typed color index. OnGUI draws the window, and its buttons start the spawn
 * coroutine. The coroutine destroys the previous batch, builds the filtered list and then creates
 * one item per frame under a fresh parent object.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class DebugDenAccessories : ManagedBehaviour
{
    GameObject _denAccessoriesParent;
    private string _denAccessoryName = string.Empty;
    private string _color = "0";

    /// <summary>
    /// The window is laid out for this reference resolution and then scaled to the real screen.
    /// </summary>
    private const float width = 1024f;
    private const float height = 768f;

    Rect _windowRect = new Rect(20f, 75f, 350f, 40f);  // size and position. position can change after t he window is closed.

    void OnGUI()
    {
        // Screen.width is an int divided by a float, so this is float division; a 2048-wide screen
        // gives 2, doubling the layout horizontally.
        float widthRatio = Screen.width / width;
        float heightRatio = Screen.height / height;
        Vector3 guiScale = new Vector3(widthRatio, heightRatio, 1.0f);
        GUI.matrix = Matrix4x4.TRS(CoreSharedUtils.Zero, CoreSharedUtils.Identity, guiScale);

        // GUILayout.Window returns the rect after any dragging, and storing it keeps the window
        // where the user moved it.
        _windowRect = GUILayout.Window(0, _windowRect, DenAccWindow, "Den Accessories");
    }


    private void DenAccWindow(int inWindowID)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label("Search");
        _denAccessoryName = GUILayout.TextField(_denAccessoryName, GUILayout.Width(100));
        GUILayout.Label("Color Idx");
        _color = GUILayout.TextField(_color, GUILayout.Width(30));
        if (GUILayout.Button("Spawn " + _denAccessoryName))
        {
            StartCoroutine(SpawnDenAccessores(_denAccessoryName));
        }
        GUILayout.EndHorizontal();

        if (GUILayout.Button("Spawn All Accessories"))
        {
            StartCoroutine(SpawnDenAccessores());
        }
    }

    IEnumerator SpawnDenAccessores(string inName = "")
    {
        // Unity destroys objects at the end of the frame, so waiting one frame lets the old batch
        // disappear before the new one is built.
        if (_denAccessoriesParent != null)
        {
            Destroy(_denAccessoriesParent);
            yield return null;
        }

        // Only this one store definition is read; if it is missing, nothing spawns, even though
        // the old batch was already destroyed.
        StoreAccessoriesDef cStoreDef = ChartDataObject<StoreAccessoriesDef, StoreAccessoriesChartData>.GetDefWithDefID("20017");
        if (cStoreDef == null)
        {
            yield break;
        }

        _denAccessoriesParent = new GameObject("DenAccessories");
        _denAccessoriesParent.transform.position = new Vector3(0, 0.01f, 0);
        Avatar_Local.instance.Teleport(_denAccessoriesParent.transform, null);

        List<DenAccessoryDef> denAccDefs = new List<DenAccessoryDef>();

        for (int i =0; i< cStoreDef.accessories.Count; i++)
        {
            string sDefID = cStoreDef.accessories[i];

            DenAccessoryDef cDef = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(sDefID);
            // Missing definitions, hotspot items, flooring and wallpaper are never spawned.
            if (cDef == null || cDef.hotSpotItem || cDef.itemType == DenAccessoryDef.EItemType.FLOORING || cDef.itemType == DenAccessoryDef.EItemType.WALLPAPER)
            {
                continue;
            }

            // An empty search accepts every entry. Otherwise the match ignores case, because both
            // strings are lowercased.
            if (inName.Length > 0)
            {
                var sName = LocalizationChartData.GetString(cDef.localizedNameID);

                if (!sName.ToLower().Contains(inName.ToLower()))
                {
                    continue;
                }
            }

            denAccDefs.Add(cDef);           
        }

        int row = 1;
        int colorIdx = 0;
        int rowMax = 25;
        int column = 1;
        int spacing = 5;
        // With more than 25 items, rows start at -25, so the first column holds 50 items, from -25
        // to 24. For example, 30 items all land in column 1 with x from -125 to 20. With 25 or
        // fewer items, each column holds 24, from row 1 to 24.
        if (denAccDefs.Count > rowMax)
        {
            row = -rowMax;
        }

        // The color index applies only to a named search; Spawn All and unparsable text both use
        // 0.
        if (inName.Length > 0 && int.TryParse(_color, out int resultIdx))
        {
            colorIdx = resultIdx;
        }

        for (int i=0; i < denAccDefs.Count; i++)
        {
            DenAccessoryDef cDef = denAccDefs[i];
            GameObject go = new GameObject(cDef.defName);
            Vector3 euler = go.transform.eulerAngles;
            euler.y += 180;
            go.transform.eulerAngles = euler;
            go.transform.parent = _denAccessoriesParent.transform;
            // This sets the world position, so the spacing is not shifted by the parent's
            // placement.
            Vector3 pos = new Vector3(row * spacing, 0, column * spacing);
            go.transform.position = pos;

            DenAccessoryInfo cDenAccessoryInfo = StoreManager.GetDenAccessoryInfo(cDef, colorIdx);
            DenItem cDenItem = go.AddComponent<DenItem>();
            cDenItem.SetInfo(cDenAccessoryInfo);

            row++;
            if (row >= rowMax)
            {
                row = 1;
                column++;
            }

            // Spawning one item per frame spreads the cost of a large batch over many frames.
            yield return null;
        }

    }

}
