/*
 * Answers whether the camera may be used for AR, and always answers no.
 */
using FENSANOR.Core;
using UnityEngine;

public class AR_NativeBridge {
	
	/// <summary>
	/// Returns false on every call without querying anything.
	/// </summary>
	public static bool CameraHasAuthorization () {
		return false;
	}
}
