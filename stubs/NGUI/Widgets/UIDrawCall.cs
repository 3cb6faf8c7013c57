// Stand-in for the outside UI widget library's UIDrawCall (not the library itself): the render
// order a panel gives its widgets, and the panel clipping modes. Nothing is drawn.
using UnityEngine;

public class UIDrawCall
{
    public enum Clipping { None = 0, TextureMask = 1, SoftClip = 3, ConstrainButDontClip = 4 }

    public UIPanel panel;
    public int depthStart;
    public int renderQueue;
}
