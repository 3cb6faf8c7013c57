/*
 * Names color channels, RGBA then HSV; the aliases only rename Vector3 and Vector4 for RGB, RGBA
 * and HSV use.
 */
using IntShorthand = System.Int32;
using IntRGBShorthand = UnityEngine.Vector3;
using FloatRGBShorthand = UnityEngine.Vector3;
using IntRGBAShorthand = UnityEngine.Vector4;
using FloatRGBAShorthand = UnityEngine.Vector4;
using IntHSVShorthand = UnityEngine.Vector3;
using FloatHSVShorthand = UnityEngine.Vector3;
using UnityEngine;

public enum ColorValues
{
	R,
	G,
	B,
	A,
	Hue,
	Saturation,
	Value
}
