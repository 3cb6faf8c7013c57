/*
 * Keeps this e-book prompt turned toward the UI camera on each update, and opens UI_Window_EBook
 * when clicked. Nothing turns until Setup has supplied an EBookSplash and the player camera
 * exists.
 */
using UnityEngine;
using FENSANOR.NGUI;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_EBook : ManagedBehaviour
{
    private EBookSplash _ebookSplash;

    public void Setup(EBookSplash inEBookSplash)
    {
        _ebookSplash = inEBookSplash;
    }
    public override void MUpdate()
	{
		base.MUpdate();

        if (_ebookSplash == null || PlayerCamera.instance.CachedCamera == null)
        {
            return;
        }

        UICamera cam = UICamera.FindCameraForLayer(gameObject.layer);

        if(cam == null)
        {
            return;
        }

        Vector3 ourPosition = gameObject.transform.position;

        // Copying the camera's x puts the direction in the y-z plane, so the object only tilts
        // about the x axis.
        ourPosition.x = cam.transform.position.x;

        Vector3 directionVector = cam.transform.position - ourPosition;

        gameObject.transform.rotation = Quaternion.LookRotation(directionVector);
	}

	public void BtnClicked_EBook()
	{
        AJPWWindowManager.OpenWindow<UI_Window_EBook>("UI_Window_EBook");
	}
}
