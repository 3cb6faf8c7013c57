/*
 * On start, reads the landscape orientation and sets the euler angles of each listed transform to
 * its axis times +1 or -1. It then has the game camera adjust its field of view. In other
 * orientations nothing is rotated and the camera is left unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MiniGames.FingerDodge
{
    [System.Serializable]
    public class DeviceRotatorObject
    {
        public Transform objectTransform;
        public Vector3 rotateAxis;
    }

    public class FingerDodgeDeviceRotator : MiniGameObject
    {
        public FingerDodgeCameraFollow gameCamera;

        public bool flipScreen;
        public List<DeviceRotatorObject> rotateList;

        public override void MStart()
        {
            base.MStart();

            // LandscapeLeft uses the axis as given and LandscapeRight uses it negated.
            if (Screen.orientation == ScreenOrientation.LandscapeLeft)
            {
                RotateScreen(1);
            }
            else if (Screen.orientation == ScreenOrientation.LandscapeRight)
            {
                RotateScreen(-1);
            }
        }

        public void RotateScreen(int inDirection)
        {
            for (int i = 0; i < rotateList.Count; i++)
            {
                // Sets absolute angles rather than adding to them: axis (0, 0, 180) with direction
                // -1 gives (0, 0, -180).
                rotateList[i].objectTransform.eulerAngles = rotateList[i].rotateAxis * inDirection;
            }

            // Each RotateScreen call also runs SetCameraRatio, which scales the current field of
            // view again.
            gameCamera.SetCameraRatio();
        }
    }
}
