/*
 * Asks the nearest parent UITable and UIGrid to relayout whenever this object is enabled or
 * disabled. Unity calls OnEnable before Start, so the first enable finds no parents and asks
 * nothing.
 */
using UnityEngine;

public class UI_GridTableItem : MonoBehaviour
{
    UITable _table;
    UIGrid _grid;

    void Start()
    {
        _table = GetComponentInParent<UITable>();
        _grid = GetComponentInParent<UIGrid>();
    }

    void OnEnable()
    {
        Reposition();
    }

    void OnDisable()
    {
        Reposition();
    }

    void Reposition()
    {
        if (_table != null)
        {
            _table.repositionNow = true;
		}

        if (_grid != null)
        {
            _grid.repositionNow = true;
        }
    }
}
