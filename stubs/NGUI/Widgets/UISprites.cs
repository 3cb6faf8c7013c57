// Stand-in for the outside UI widget library's UIBasicSprite, UISprite, UITexture and UIAtlas
// (not the library itself): image widgets that hold their atlas and sprite name or texture, their
// fill and flip. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
    public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
    public enum FillDirection { Horizontal, Vertical, Radial90, Radial180, Radial360 }
    public enum Flip { Nothing, Horizontally, Vertically, Both }

    [SerializeField] protected Type mType = Type.Simple;
    [SerializeField] protected FillDirection mFillDirection = FillDirection.Radial360;
    [SerializeField] protected float mFillAmount = 1f;
    [SerializeField] protected bool mInvert;
    [SerializeField] protected Flip mFlip = Flip.Nothing;

    public virtual Type type { get { return mType; } set { mType = value; } }
    public FillDirection fillDirection { get { return mFillDirection; } set { mFillDirection = value; } }
    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
    public bool invert { get { return mInvert; } set { mInvert = value; } }
    public Flip flip { get { return mFlip; } set { mFlip = value; } }
}

public class UISprite : UIBasicSprite
{
    [SerializeField] UIAtlas mAtlas;
    [SerializeField] string mSpriteName;

    /// <summary>The atlas set on the sprite (drawing follows its replacement chain).</summary>
    public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }

    public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }

    public bool isValid { get { return !string.IsNullOrEmpty(mSpriteName) && mAtlas != null; } }

    public override Material material
    {
        get
        {
            UIAtlas a = mAtlas != null ? mAtlas.effective : null;
            return a != null ? a.spriteMaterial : null;
        }
        // Assigning a material is silently ignored here. NGUI's UISprite throws
        // NotImplementedException instead.
        set { }
    }

    /// <summary>Takes the size the atlas holds for the sprite, when it has one.</summary>
    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        UIAtlas a = mAtlas != null ? mAtlas.effective : null;
        Vector2 size;
        // Only the Simple type takes the atlas size here, without the sprite's padding and without
        // rounding odd sizes up to even. NGUI also sizes Filled sprites and sprites without a
        // border, and adds the padding.
        if (a != null && a.TryGetSpriteSize(mSpriteName, out size) && mType == Type.Simple)
            SetDimensions(Mathf.RoundToInt(size.x), Mathf.RoundToInt(size.y));
    }
}

public class UITexture : UIBasicSprite
{
    [SerializeField] Texture mTexture;
    [SerializeField] Material mMat;
    [SerializeField] Shader mShader;
    [SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

    public override Texture mainTexture
    {
        get
        {
            if (mTexture != null) return mTexture;
            return mMat != null ? mMat.mainTexture : null;
        }
        set { mTexture = value; }
    }

    public override Material material { get { return mMat; } set { mMat = value; } }

    /// <summary>
    /// With neither a material nor a shader set, this gives null. NGUI falls back to its default
    /// transparent coloured shader.
    /// </summary>
    public Shader shader { get { return mMat != null ? mMat.shader : mShader; } set { mShader = value; } }

    public Rect uvRect { get { return mRect; } set { mRect = value; } }

    /// <summary>Takes the texture's size (keeping the aspect source's side when the ratio is kept).</summary>
    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        Texture tex = mainTexture;
        if (tex == null || mType != Type.Simple) return;
        int w = Mathf.RoundToInt(tex.width * mRect.width);
        int h = Mathf.RoundToInt(tex.height * mRect.height);
        if ((w & 1) == 1) w++;
        if ((h & 1) == 1) h++;
        AspectRatioSource keep = keepAspectRatio;
        keepAspectRatio = AspectRatioSource.Free;
        SetDimensions(w, h);
        if (h > 0) aspectRatio = (float)w / h;
        keepAspectRatio = keep;
    }
}

public class UIAtlas : MonoBehaviour
{
    [SerializeField] Material material;
    [SerializeField] UIAtlas mReplacement;

    /// <summary>Size of one sprite of the atlas.</summary>
    [System.Serializable]
    public class SpriteEntry
    {
        public string name;
        public int width;
        public int height;
    }

    public List<SpriteEntry> spriteList = new List<SpriteEntry>();

    public Material spriteMaterial { get { return material; } set { material = value; } }

    public Texture texture { get { return material != null ? material.mainTexture : null; } }

    /// <summary>Another atlas that sprites using this one draw from instead.</summary>
    public UIAtlas replacement
    {
        get { return mReplacement; }
        set
        {
            UIAtlas rep = value;
            if (rep == this) rep = null;
            mReplacement = rep;
        }
    }

    /// <summary>The end of the replacement chain.</summary>
    public UIAtlas effective
    {
        get
        {
            UIAtlas a = this;
            for (int guard = 0; a.mReplacement != null && guard < 16; guard++) a = a.mReplacement;
            return a;
        }
    }

    public List<string> GetListOfSprites()
    {
        List<string> names = new List<string>();
        foreach (SpriteEntry s in effective.spriteList) names.Add(s.name);
        return names;
    }

    public bool TryGetSpriteSize(string spriteName, out Vector2 size)
    {
        foreach (SpriteEntry s in spriteList)
            if (s.name == spriteName) { size = new Vector2(s.width, s.height); return true; }
        size = Vector2.zero;
        return false;
    }
}
