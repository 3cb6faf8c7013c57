/*
 * Component whose Start and Update callbacks do nothing when run.
 */
using UnityEngine;

public class AR_Off : MonoBehaviour {
	
	void Start () {
	}
	
	void Update () {
	}
}
