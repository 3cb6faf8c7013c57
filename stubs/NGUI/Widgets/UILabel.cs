// Stand-in for the outside UI widget library's UILabel and NGUIText (not the library itself):
// a text widget that holds its text, font settings, effect and gradient, and sizes itself by a
// plain text measure (each character half the font size wide, one font size per line).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Measures, wraps and sizes label text by character count alone. WrapLines splits on newlines,
/// then packs space-separated words into lines no wider than the width; a single word wider than
/// the width stays whole on its own line. UILabel.ProcessText uses those lines to set printedSize
/// and then, by overflow method, either its own width and height or a smaller font size kept as
/// mScale. processedText repeats the wrapping at that final size.
/// </summary>
public static class NGUIText
{
    public enum Alignment { Automatic, Left, Center, Right, Justified }

    /// <summary>Width of a line of text at a font size, by the plain measure.</summary>
    public static float MeasureLine(string line, int fontSize, float spacingX)
    {
        if (string.IsNullOrEmpty(line)) return 0f;
        return line.Length * (fontSize * 0.5f + spacingX);
    }

    /// <summary>Text wrapped to a width (0 = no wrapping), as lines.</summary>
    public static List<string> WrapLines(string text, int fontSize, float spacingX, float maxWidth)
    {
        List<string> lines = new List<string>();
        if (text == null) return lines;
        foreach (string raw in text.Replace("\r\n", "\n").Split('\n'))
        {
            if (maxWidth <= 0f || MeasureLine(raw, fontSize, spacingX) <= maxWidth) { lines.Add(raw); continue; }
            string cur = "";
            foreach (string word in raw.Split(' '))
            {
                string next = cur.Length == 0 ? word : cur + " " + word;
                if (cur.Length > 0 && MeasureLine(next, fontSize, spacingX) > maxWidth) { lines.Add(cur); cur = word; }
                else cur = next;
            }
            lines.Add(cur);
        }
        return lines;
    }

    /// <summary>Text without [colour] and [b] style tags.</summary>
    public static string StripSymbols(string text)
    {
        if (string.IsNullOrEmpty(text)) return text;
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] == '[')
            {
                int end = text.IndexOf(']', i);
                // Any bracketed run of up to nine characters is dropped here, whatever it holds.
                // The library removes only the symbols it recognizes, so text such as [note]
                // disappears in this stub but stays in the library, while a longer recognized tag
                // such as [url=...] stays here.
                if (end > i && end - i <= 9) { i = end; continue; }
            }
            sb.Append(text[i]);
        }
        return sb.ToString();
    }
}

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline, Outline8 }
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }
    public enum Crispness { Never, OnDesktop, Always }

    /// <summary>Filled by the program's start: turns a localization id into text (see localizationDefID).</summary>
    public static Func<string, string> localize;

    [SerializeField] string mText = "";
    [SerializeField] Font mTrueTypeFont;
    [SerializeField] int mFontSize = 16;
    [SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
    [SerializeField] bool mEncoding = true;
    [SerializeField] int mMaxLineCount = 0;
    [SerializeField] Effect mEffectStyle = Effect.None;
    [SerializeField] Color mEffectColor = Color.black;
    [SerializeField] Vector2 mEffectDistance = Vector2.one;
    [SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
    [SerializeField] bool mApplyGradient;
    [SerializeField] Color mGradientTop = Color.white;
    [SerializeField] Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f);
    [SerializeField] int mSpacingX;
    [SerializeField] int mSpacingY;
    [SerializeField] string mLocalizationDefID;

    float mScale = 1f;
    Vector2 mPrintedSize;

    public string text
    {
        get { return mText; }
        set
        {
            string v = value ?? "";
            if (mText == v) return;
            mText = v;
            ProcessText();
        }
    }

    /// <summary>Localization id of the label's text; when the start has set <see cref="localize"/>, setting it sets the text.</summary>
    public string localizationDefID
    {
        get { return mLocalizationDefID; }
        set
        {
            mLocalizationDefID = value;
            if (localize != null && !string.IsNullOrEmpty(value)) text = localize(value);
        }
    }

    public Font trueTypeFont { get { return mTrueTypeFont; } set { mTrueTypeFont = value; } }
    public int fontSize { get { return mFontSize; } set { mFontSize = Mathf.Clamp(value, 0, 256); ProcessText(); } }
    public NGUIText.Alignment alignment { get { return mAlignment; } set { mAlignment = value; } }
    public bool supportEncoding { get { return mEncoding; } set { mEncoding = value; } }
    public int maxLineCount { get { return mMaxLineCount; } set { mMaxLineCount = Mathf.Max(0, value); ProcessText(); } }
    public bool multiLine { get { return mMaxLineCount != 1; } set { mMaxLineCount = value ? 0 : 1; ProcessText(); } }
    public Effect effectStyle { get { return mEffectStyle; } set { mEffectStyle = value; } }
    public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }
    public Vector2 effectDistance { get { return mEffectDistance; } set { mEffectDistance = value; } }
    public Overflow overflowMethod { get { return mOverflow; } set { mOverflow = value; ProcessText(); } }
    public bool applyGradient { get { return mApplyGradient; } set { mApplyGradient = value; } }
    public Color gradientTop { get { return mGradientTop; } set { mGradientTop = value; } }
    public Color gradientBottom { get { return mGradientBottom; } set { mGradientBottom = value; } }
    public int spacingX { get { return mSpacingX; } set { mSpacingX = value; ProcessText(); } }
    public int spacingY { get { return mSpacingY; } set { mSpacingY = value; ProcessText(); } }


    /// <summary>Size the text takes when printed (after shrinking).</summary>
    public Vector2 printedSize { get { return mPrintedSize; } }

    /// <summary>Font size after ShrinkContent has shrunk the text to fit.</summary>
    public int finalFontSize { get { return Mathf.RoundToInt(mFontSize * mScale); } }

    /// <summary>The text as printed: style tags removed when encoding is on, lines wrapped to the width.</summary>
    public string processedText
    {
        get
        {
            string t = mEncoding ? NGUIText.StripSymbols(mText) : mText;
            float wrap = mOverflow == Overflow.ResizeFreely ? 0f : mWidth;
            List<string> lines = NGUIText.WrapLines(t, finalFontSize, mSpacingX, wrap);
            if (mMaxLineCount > 0 && lines.Count > mMaxLineCount) lines.RemoveRange(mMaxLineCount, lines.Count - mMaxLineCount);
            return string.Join("\n", lines.ToArray());
        }
    }

    float LineHeight(int size) { return size + mSpacingY; }

    /// <summary>Measures the text and resizes the label as its overflow method says.</summary>
    public void ProcessText()
    {
        string t = mEncoding ? NGUIText.StripSymbols(mText) : mText;
        mScale = 1f;
        if (mOverflow == Overflow.ResizeFreely)
        {
            List<string> lines = NGUIText.WrapLines(t, mFontSize, mSpacingX, 0f);
            if (mMaxLineCount > 0 && lines.Count > mMaxLineCount) lines.RemoveRange(mMaxLineCount, lines.Count - mMaxLineCount);
            float w = 0f;
            foreach (string l in lines) w = Mathf.Max(w, NGUIText.MeasureLine(l, mFontSize, mSpacingX));
            float h = Mathf.Max(1, lines.Count) * LineHeight(mFontSize);
            mPrintedSize = new Vector2(w, h);
            mWidth = Mathf.Max(Mathf.CeilToInt(w), minWidth);
            mHeight = Mathf.Max(Mathf.CeilToInt(h), minHeight);
        }
        else if (mOverflow == Overflow.ResizeHeight)
        {
            List<string> lines = NGUIText.WrapLines(t, mFontSize, mSpacingX, mWidth);
            if (mMaxLineCount > 0 && lines.Count > mMaxLineCount) lines.RemoveRange(mMaxLineCount, lines.Count - mMaxLineCount);
            float h = Mathf.Max(1, lines.Count) * LineHeight(mFontSize);
            mPrintedSize = new Vector2(mWidth, h);
            mHeight = Mathf.Max(Mathf.CeilToInt(h), minHeight);
        }
        else
        {
            // ShrinkContent lowers the font size until the wrapped text fits; ClampContent cuts it.
            int size = mFontSize;
            List<string> lines = NGUIText.WrapLines(t, size, mSpacingX, mWidth);
            if (mOverflow == Overflow.ShrinkContent)
            {
                while (size > 1 && (Fits(lines, size) == false))
                {
                    size--;
                    lines = NGUIText.WrapLines(t, size, mSpacingX, mWidth);
                }
                mScale = mFontSize > 0 ? (float)size / mFontSize : 1f;
            }
            float w = 0f;
            foreach (string l in lines) w = Mathf.Max(w, NGUIText.MeasureLine(l, size, mSpacingX));
            mPrintedSize = new Vector2(Mathf.Min(w, mWidth), Mathf.Min(lines.Count * LineHeight(size), mHeight));
        }
    }

    bool Fits(List<string> lines, int size)
    {
        if (mMaxLineCount > 0 && lines.Count > mMaxLineCount) return false;
        if (lines.Count * LineHeight(size) > mHeight) return false;
        foreach (string l in lines) if (NGUIText.MeasureLine(l, size, mSpacingX) > mWidth) return false;
        return true;
    }

    protected override void OnDimensionsChanged()
    {
        base.OnDimensionsChanged();
        if (mOverflow != Overflow.ResizeFreely) ProcessText();
    }

    /// <summary>Sizes the label to its text.</summary>
    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        if (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight) { ProcessText(); return; }
        Overflow keep = mOverflow;
        mOverflow = Overflow.ResizeFreely;
        ProcessText();
        mOverflow = keep;
    }

    protected override void OnStart() { ProcessText(); }
}
