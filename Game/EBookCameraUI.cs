/*
 * Publishes the e-book's UI camera as a static instance from MStart until it is destroyed.
 */
using UnityEngine;

public class EBookCameraUI : EBookObject
{
    public Camera cachedCamera;

    public static EBookCameraUI instance { get; private set; }

    public override void MStart()
    {
        base.MStart();
        instance = this;
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();
        instance = null;
    }
}
