using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using System;
#if UNITY_EDITOR
using UnityEditor;
#endif

/* Usage

1. Create your data items based off FancyListItem by overriding the InitItem and OnGUI commands
2. Using the OnGUIHeader method, you can control the header item that appears when an item is collapsed
*/

[Serializable]
public class FancyListItem
{
    #region Variables

    public string name;
    private bool inited;

    public bool collapsed;                  //Collapsed state of this item in a Fancy Inspector List
    public string itemGUID;

    #endregion

    #region Init & Base Items Methods

    public FancyListItem()
    {

    }

    public void _Init()
    {
        if (inited == true)
            return;

        InitItem();
    }

    //Called when the Item is created when being displayed in a FancyList
    public virtual void InitItem() { }

    public Rect drawRect = new Rect(0, 0, 0, 0);            //The current X, Y, and Space that this item takes up in the inspector
    private bool calculateHeight;

    #endregion

    #region Standard List GUIs

    public void ListGUISpace(int inSpace = 10)
    {
#if UNITY_EDITOR
        drawRect.y += inSpace;
#endif
    }

    public void ListGUIBeginChangeCheck()
    {
#if UNITY_EDITOR
        EditorGUI.BeginChangeCheck();
#endif
    }

    public bool ListGUIEndChangeCheck()
    {
#if UNITY_EDITOR
        return EditorGUI.EndChangeCheck();
#else
        return false;
#endif
    }

#if UNITY_EDITOR
    bool finishedListRow = false;
#endif

    public void ListGUILabel(string inLabel)
    {
#if UNITY_EDITOR
        if (calculateHeight == true && finishedListRow == false)
        {

            float height;
            height = EditorStyles.label.CalcHeight(new GUIContent(inLabel), drawRect.width);

            drawRect.height = height;
            finishedListRow = true;
        }
        else
        {
            GUIStyle labelStyle = EditorStyles.label;
            labelStyle.wordWrap = true;     //Necessary to make the text wrap around

            drawRect.height = labelStyle.CalcHeight(new GUIContent(inLabel), drawRect.width);

            EditorGUI.LabelField(drawRect, new GUIContent(inLabel), labelStyle);
        }
        drawRect.y += drawRect.height;
#endif
    }

    public void ListGUIColor(string inLabel, ref Color inColor)
    {
#if UNITY_EDITOR
        if (calculateHeight == false)
            inColor = EditorGUI.ColorField(drawRect, new GUIContent(inLabel), inColor, true, true, false, null);
        drawRect.y += EditorGUIUtility.singleLineHeight;
#endif
    }

    public void ListGUICheckbox(string inLabel, ref bool inBool)
    {
#if UNITY_EDITOR
        if (calculateHeight == false)
            inBool = EditorGUI.Toggle(drawRect, new GUIContent(inLabel), inBool);
        
        drawRect.y += EditorGUIUtility.singleLineHeight;
#endif
    }

    public void ListGUICheckButton(string inLabel, ref bool inBool)
    {
#if UNITY_EDITOR
        if (calculateHeight == false)
            inBool = GUI.Toggle(drawRect, inBool, new GUIContent(inLabel), "Button");
        
        drawRect.y += EditorGUIUtility.singleLineHeight;
#endif
    }

    public bool ListGUIButton(string inLabel)
    {
        bool pressed = false;
#if UNITY_EDITOR
        if (calculateHeight == false)
            pressed = GUI.Button(drawRect, inLabel);
        
        drawRect.y += EditorGUIUtility.singleLineHeight;
        drawRect.y += 3;
#endif

        return pressed;
    }

    public void ListGUITextField(string inLabel, ref string inText)
    {
#if UNITY_EDITOR
        if (calculateHeight == false)
            inText = EditorGUI.TextField(drawRect, new GUIContent(inLabel), inText);
        
        drawRect.y += EditorGUIUtility.singleLineHeight;
#endif
    }

    public void ListGUIInt(string inLabel, ref int inInt)
    {
#if UNITY_EDITOR
        if (calculateHeight == false)
            inInt = EditorGUI.IntField(drawRect, new GUIContent(inLabel), inInt);
        
        drawRect.y += EditorGUIUtility.singleLineHeight;
#endif
    }

    public void ListGUIFloat(string inLabel, ref float inFloat)
    {
#if UNITY_EDITOR
        if (calculateHeight == false)
            inFloat = EditorGUI.FloatField(drawRect, new GUIContent(inLabel), inFloat);
        
        drawRect.y += EditorGUIUtility.singleLineHeight;
#endif
    }

    public void ListGUIVector2(string inLabel, ref Vector2 inVector2)
    {
#if UNITY_EDITOR
        if (calculateHeight == false)
            inVector2 = EditorGUI.Vector2Field(drawRect, new GUIContent(inLabel), inVector2);
        
        drawRect.y += EditorGUIUtility.singleLineHeight;
#endif
    }

    public void ListGUIVector3(string inLabel, ref Vector3 inVector3)
    {
#if UNITY_EDITOR
        if (calculateHeight == false)
            inVector3 = EditorGUI.Vector3Field(drawRect, new GUIContent(inLabel), inVector3);
        
        drawRect.y += 3 * EditorGUIUtility.singleLineHeight;
        drawRect.y += 3;
#endif
    }

    public void ListGUISlider(string inLabel, ref float inFloat, float inMin, float inMax)
    {
#if UNITY_EDITOR
        if (calculateHeight == false)
            inFloat = EditorGUI.Slider(drawRect, new GUIContent(inLabel), inFloat, inMin, inMax);
        
        drawRect.y += EditorGUIUtility.singleLineHeight;
#endif
    }

    public void ListGUIFancyList<T>(string inLabel, T inFancyList)
    {
#if UNITY_EDITOR
        inFancyList.GetType().GetMethod("_OnGUI").Invoke(inFancyList, null);
#endif
    }

    public void ListGUIObject<T>(string inLabel, ref T inObj) where T : UnityEngine.Object
    {
#if UNITY_EDITOR
        if (calculateHeight == false)
            inObj = (T)EditorGUI.ObjectField(drawRect, new GUIContent(inLabel), (UnityEngine.Object)inObj, typeof(T), true);
        
        drawRect.y += 3 * EditorGUIUtility.singleLineHeight;
        drawRect.y += 3;
#endif
    }

    public void ListGUIEnum<T>(string inLabel, ref T inEnum) where T : struct, IConvertible
    {
#if UNITY_EDITOR
        System.Type enumType;
        Array values;

        enumType = inEnum.GetType();
        values = Enum.GetValues(enumType);

        string[] names = new string[values.Length];
        for (int index = 0; index < values.Length; index++)
            names[index] = ((T)values.GetValue(index)).ToString();

        int input = Array.IndexOf(values, inEnum);
        int result = EditorGUI.Popup(drawRect, new GUIContent(inLabel), input, names);

        if (result >= 0)
            inEnum = (T)values.GetValue(result);

        drawRect.y += EditorGUIUtility.singleLineHeight;
#endif
    }

    #endregion

    #region FLI Functions

    public void _OnGUI()
    {
#if UNITY_EDITOR
        drawRect.height = EditorGUIUtility.singleLineHeight;

        OnGUI();
#endif
    }

    public virtual void OnGUI() { }

    public virtual bool ShowHeaderOnly()
    {
        return false;
    }

    public virtual void OnGUIHeader() { }

    public float _GetItemHeight()
    {                                                                       //Always calculate height fresh, in case things have changed.
        if (collapsed == true)
            return 0;

        return GetItemHeight();
    }

    public float GetItemHeight()
    {
        calculateHeight = true;
        drawRect = new Rect(0, 0, 0, 0);
        _OnGUI();
        calculateHeight = false;

        return drawRect.y;
    }

    #endregion
}
