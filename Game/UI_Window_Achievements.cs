/*
 * Window type with nothing beyond its AJPWWindow base.
 */
using UnityEngine;

using FENSANOR.NGUI;

public class UI_Window_Achievements : AJPWWindow
{
}
