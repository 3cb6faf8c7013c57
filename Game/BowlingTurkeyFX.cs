using UnityEngine;

/// <summary>
/// Holds the animator and effect objects; it has no behaviour of its own.
/// </summary>
public class BowlingTurkeyFX : MonoBehaviour
{
	public Animator	_controller;
	
	public GameObject	_FXTurkey;
	public GameObject	_ExplosionLeft;
	public GameObject	_ExplosionMid;
	public GameObject	_ExplosionRight;
	
	public GameObject	_Turkey1;
	public GameObject	_Turkey2;
	public GameObject	_Turkey3;
	
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
