/*
 * Shows or hides the attached UITexture and UISprite according to pack membership, and onIfInPack
 * chooses which state means visible. For example, with onIfInPack false and the player in a pack,
 * both are disabled.
 */
using UnityEngine;
public class UI_MyPackWidgetOnOff : UI_MyPackWidget
{
    public bool onIfInPack;

    public override void CheckMyPack()
    {
        base.CheckMyPack();
        bool inPack = PackManager.inPack;
        bool enabled;
        if (onIfInPack)
        {
            enabled = inPack;
        }
        else
        {
            enabled = !inPack;
        }
        UITexture texture = GetComponent<UITexture>();
        // Either component may be absent, and only those present are toggled; the GameObject
        // itself stays active.
        if ((bool)texture)
        {
            texture.enabled = enabled;
        }
        UISprite sprite = GetComponent<UISprite>();
        if ((bool)sprite)
        {
            sprite.enabled = enabled;
        }
    }
}
