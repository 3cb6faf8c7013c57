/*
 * A serializable IList wrapper over a public List of FancyListItem-derived entries. It gives
 * entries GUIDs and finds them by name, by GUID or at random. Add and AddNew assign a fresh GUID,
 * and Remove and RemoveAt call the overridable OnRemove hook before removing. Subclasses change
 * sorting through ShowSortButton and SortBy, while the GUI methods here are empty or return
 * defaults.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//Fancy Lists
//Remember to override ShowSortButton and SortBy with custom sorting.
[Serializable]
public class FancyList<T> : IList<T> where T : FancyListItem, new()
{
    #region Generic List Layer

    public List<T> list = new List<T>();

    public IEnumerator<T> GetEnumerator()
    {
        return list.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public void Add(T item)
    {
        // Only Add and AddNew assign a GUID; Insert and the indexer setter store the item with
        // whatever itemGUID it already has.
        item.itemGUID = System.Guid.NewGuid().ToString();
        list.Add(item);
    }

    public void Clear()
    {
        list.Clear();
    }

    public bool Contains(T item)
    {
        return list.Contains(item);
    }

  public void CopyTo( T[] array, int arrayIndex )
  {
        list.CopyTo(array, arrayIndex);
  }

  public bool Remove(T item)
    {
        // OnRemove runs even when the item isn't in the list and Remove then returns false.
        OnRemove(item);

        return list.Remove(item);
    }

    public int Count {  get                  { return list.Count;  } }
  public bool IsReadOnly { get {  return false;} }

  public int IndexOf(T item)
  {
        return list.IndexOf(item);
  }

  public void Insert(int index, T item)
  {
        list.Insert(index, item);
  }

  public void RemoveAt(int index)
  {
        // Reading list[index] first means an out-of-range index throws before the hook runs.
        OnRemove(list[index]);

        list.RemoveAt(index);
  }

  public T this[int index]
  {
    get { return list[index]; }
    set { list[index] = value; }
  }

    #endregion

    #region Variables

    private bool inited;    //Make sure this is not serialized! Better to use mutli-dimentional list then serializable list of list

    public bool collapsable = true;
    public bool collapsed = true;
    #endregion

    #region Virtual Methods

    //Show the sort button?
    public virtual bool ShowSortButton()
    {
        return false;
    }

    //In case you want to provided alphabetical sorting, and sorting by event, etc.
    public virtual int SortBy(T a, T b)
    {
        // string.Compare is culture-sensitive and orders null before any string. It returns a
        // negative value when a sorts before b.
        return string.Compare(a.name, b.name);
    }

    public virtual void OnRemove(T inRemoved)
    {

    }

    #endregion

    #region GUIs

    public bool ListGUIButton(string inLabel)
    {
        bool pressed = false;

        return pressed;
    }

    public void _OnGUI()
    {
    }

    public virtual void OnGUI()
    {
       
    }

    #endregion

    #region Misc Methods
    
    public T AddNew(int inIndex = -1)     //No index, add new entry to the end. Otherwise add it at the appropriate index
    {
        T newItem = null;
        newItem = new T();
        newItem.name = "Untitled";
        newItem.itemGUID = System.Guid.NewGuid().ToString();
        newItem.InitItem();

        // Any index other than -1 inserts after inIndex, clamped to the end. With 3 items, inIndex
        // 0 inserts at 1, and inIndex 7 appends at position 3.
        if (inIndex == -1)
            list.Add(newItem);
        else
            list.Insert(Mathf.Min(list.Count, inIndex + 1), newItem);

        return newItem;
    }

    public T GetRandomItem()
    {
        if (list.Count == 0)
            return null;

        // Integer Random.Range excludes the upper bound, so every index from 0 to Count-1 can be
        // picked.
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    public string GetRandomItemName()
    {
        if (list.Count == 0)
            return null;

        return list[UnityEngine.Random.Range(0, list.Count)].name;
    }

    public T GetItemWithName(string inName)
    {
        foreach (T item in list)
        {
            // Returns the first item whose name matches exactly, so later items with the same name
            // can't be reached by name.
            if (item.name == inName)
                return item;
        }

        return null;
    }

    public T GetItemWithGUID(string inGUID)
    {
        foreach (T item in list)
        {
            if (item.itemGUID == inGUID)
                return item;
        }

        return null;
    }

    public List<string> GetItemNames()
    {
        List<string> nameList = new List<string>();

        foreach (T item in list)
        {
            nameList.Add(item.name);
        }

        return nameList;
    }

    public string[] GetItemGUIDs()
    {
        List<string> nameList = new List<string>();

        foreach (T item in list)
        {
            nameList.Add(item.itemGUID);
        }

        return nameList.ToArray();
    }

    #endregion
}
