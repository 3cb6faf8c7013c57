/*
 * Paints a widget with the current player's pack allegiance, either as a tint colour or as one of
 * four allegiance textures chosen by the type field. MStart applies the neutral PackAlpha.ANY
 * colour to COLOR widgets when the player is not in a pack. CheckMyPack reapplies the colour or
 * texture from PackManager.myPackInfo once the user, the pack and the membership data are all
 * present. SetColor also recolours any UIInput above the widget so that typed text matches the
 * tint.
 */
using UnityEngine;
public class UI_MyPackWidgetAllegiance : UI_MyPackWidget
{
    public enum Type
    {
        COLOR,
        ICON,
        BADGE,
        ALPHAIMAGE,
        ALPHAIMAGE2
    }

    public Type type;

    public bool useLighterColor;

    public bool useDarkerColor;

    /// <summary>
    /// Cached in MStart and looked up again in SetTexture if it is still missing, so SetTexture can
    /// run before MStart.
    /// </summary>
    private UITexture _texture;

    public override void MStart()
    {
        base.MStart();
        _texture = GetComponent<UITexture>();
        // Only COLOR widgets get a start-up colour here; texture types keep their current texture
        // until CheckMyPack finds pack data.
        if (checkOnStart && !PackManager.inPack && type == Type.COLOR)
        {
            SetColor(PackAlpha.ANY, useLighterColor, useDarkerColor);
        }
    }

    public override void CheckMyPack()
    {
        base.CheckMyPack();
        if (UserInfo.Me.User != null && UserInfo.Me.User.IsInPack && PackManager.myPackInfo != null && UserInfo.Me.User.packMemberInfo != null)
        {
            switch (type)
            {
                case Type.COLOR:
                    SetColor(PackManager.myPackInfo.packAllegiance, useLighterColor, useDarkerColor);
                    break;
                case Type.BADGE:
                case Type.ICON:
                case Type.ALPHAIMAGE:
                case Type.ALPHAIMAGE2:
                    SetTexture(PackManager.myPackInfo.packAllegiance);
                    break;
            }
        }
        else
        {
            // If any user, pack or membership data is missing, the widget falls back to the
            // neutral colour even for texture types. That changes Widget.color and leaves the
            // texture as it was.
            SetColor(PackAlpha.ANY, useLighterColor, useDarkerColor);
        }
    }

    public void SetColor(PackAlpha inAllegiance, bool inUseLighterColor, bool inUseDarkerColor)
    {
        // Widget may be unset if SetColor is called from outside before setup. Without a UIWidget
        // there is nothing to tint, so the call returns without storing the shade flags.
        if (Widget == null)
        {
            Widget = GetComponent<UIWidget>();
            if (Widget == null)
            {
                return;
            }
        }
        Widget.color = PackUtils.GetAllegianceColor(inAllegiance, inUseLighterColor, inUseDarkerColor);
        UIInput input = Widget.GetComponentInParent<UIInput>();
        if (input != null)
        {
            // Inside a UIInput, typed text uses the plain allegiance colour and the placeholder
            // uses the lighter shade, whatever flags were passed.
            input.activeTextColor = PackUtils.GetAllegianceColor(inAllegiance, false, false);
            input.defaultColor = PackUtils.GetAllegianceColor(inAllegiance, true, false);
        }
        // The flags are stored only after a successful tint, so later automatic calls from
        // CheckMyPack reuse the same shade.
        useLighterColor = inUseLighterColor;
        useDarkerColor = inUseDarkerColor;
    }

    public void SetTexture(PackAlpha inAllegiance)
    {
        if (_texture == null)
        {
            _texture = GetComponent<UITexture>();
        }
        if (!(_texture == null))
        {
            // The texture is taken from PackManager.myPackInfo, so myPackInfo must be non-null, as
            // CheckMyPack ensures. A COLOR type matches no case and leaves the texture unchanged.
            switch (type)
            {
                case Type.ICON:
                    PackUtils.SetAllegianceIcon(PackManager.myPackInfo.packAllegiance, _texture);
                    break;
                case Type.BADGE:
                    PackUtils.SetAllegianceBadge(PackManager.myPackInfo.packAllegiance, _texture);
                    break;
                case Type.ALPHAIMAGE:
                    PackUtils.SetAllegianceImage(PackManager.myPackInfo.packAllegiance, _texture);
                    break;
                case Type.ALPHAIMAGE2:
                    PackUtils.SetAllegianceImage2(PackManager.myPackInfo.packAllegiance, _texture);
                    break;
            }
        }
    }
}
