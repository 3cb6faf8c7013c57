/*
 * Empty MonoBehaviour whose Start and Update hooks run no code.
 */
using UnityEngine;

public class AssetBundleAvailability : MonoBehaviour 
{
	void Start () 
	{
	
	}
	
	void Update () 
	{
	
	}
}
