/*
 * Spins every transform in rotateObjectList at roateSpeed degrees per second. With no pivot, each
 * object turns about its own Z axis; with a pivot, each orbits the pivot's position about world Y.
 * counterClockwise picks a positive sign and otherwise the sign is negative. Random start mode
 * applies one random angle to all objects before the first frame.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast {
public class PhantomBlastObjectRotator : MonoBehaviour {
    public enum StartMode { Beginning, Random }

    public Transform[] rotateObjectList;
    public Transform pivot;
    public float roateSpeed;
    public bool counterClockwise;
    public StartMode startMode = StartMode.Beginning;

    private Transform moveTrans;
    private float moveSpeed;
    private int rotateDir;

    void Start () {
        if (counterClockwise == true) {
            rotateDir = 1;
        } else {
            rotateDir = -1;
        }

        moveSpeed = roateSpeed * rotateDir;

        if (startMode == StartMode.Random) {
            // The integer Range excludes its maximum, so the angle is 0..359. It is drawn once and
            // shared by every object.
            int randAngle = UnityEngine.Random.Range(0, 360);

            for (int i=0; i < rotateObjectList.Length; i++) {
                moveTrans = rotateObjectList[i];
                // Like Update, an object with no pivot turns in place.
                if (pivot == null) {
                    moveTrans.Rotate(0f, 0f, randAngle);
                } else {
                    moveTrans.RotateAround(pivot.position, new Vector3(0f, 1f, 0f), randAngle);
                }
            }
        }
    }
	
	void Update () {
        for (int i=0; i < rotateObjectList.Length; i++) {
            moveTrans = rotateObjectList[i];

            if (pivot == null) {
    		    // At 90 degrees per second and 60 fps, each frame turns about 1.5°.
    		    moveTrans.Rotate(0f, 0f, moveSpeed * Time.deltaTime);
    		} else {
                moveTrans.RotateAround(pivot.position, new Vector3(0f, 1f, 0f), moveSpeed * Time.deltaTime);
	       	}
        }
	}
}
}
