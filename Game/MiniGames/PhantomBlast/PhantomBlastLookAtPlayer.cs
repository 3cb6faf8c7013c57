/*
 * Turns this object in LateUpdate to face the first PhantomBlastPlayerBall found in MStart. It
 * only turns about the vertical axis.
 */
using MiniGames.PhantomBlast;
using UnityEngine;

namespace MiniGames.PhantomBlast {
public class PhantomBlastLookAtPlayer : ManagedBehaviour {
    private PhantomBlastPlayerBall pBall;

    public override void MStart() {
        base.MStart();
        pBall = FindObjectOfType<PhantomBlastPlayerBall>();
    }
	
	public void LateUpdate () {
        if (!pBall) return;
        Vector3 dirLook = pBall.transform.position - transform.position;
        // Keeps only the height difference, so the look target is the ball's x and z at this
        // object's own height. This stops the object from tilting up or down.
        dirLook.x = dirLook.z = 0.0f;
        transform.LookAt (pBall.transform.position - dirLook);
	}
}
}
