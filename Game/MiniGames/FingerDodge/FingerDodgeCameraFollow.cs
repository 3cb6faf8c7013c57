/*
 * Camera controller for the finger-dodge mini-game. In MStart it registers itself with the game
 * manager. Each MUpdate follows only the target's height, keeping x at 0 and depth at cameraZoom.
 * SetCameraRatio narrows the field of view by the screen's aspect ratio. CalculateCameraStartPos
 * blends a start position between reference transforms for 4:3 and 16:9 screens, moves the HUD
 * anchors to match, and records that position and depth for ResetCamera and MUpdate.
 */
using UnityEngine;

namespace MiniGames.FingerDodge
{
    public class FingerDodgeCameraFollow : MiniGameObject
    {
        FingerDodgeGameManager gameManager;

        public Transform target;
        public Vector3 camStartPos;
        public float cameraZoom;

        public Camera gameCam;
        public UIAnchor[] anchorList;
        public Camera uiCamera;

        public Vector3 hudOffset4x3;
        public Vector3 hudOffset16x9;

        public Transform camStart4x3;
        public Transform camStart16x9;

        public override void MStart()
        {
            base.MStart();

            gameManager = FingerDodgeGameManager.instance;
            gameManager.GameCamera = this;
        }

        public void SetCameraRatio()
        {
            float devAspectRatio = (float)Screen.height / (float)Screen.width;
            float screenAspectRatio = (float)Screen.width / (float)Screen.height;

            // The smaller of h/w and w/h is never above 1, so this narrows the field of view. On
            // 1920x1080 it is 0.5625, so a 60 degree FOV becomes 33.75. It multiplies the current
            // value, so each call applies the factor again.
            float finalRatio = ((devAspectRatio < screenAspectRatio) ? devAspectRatio : screenAspectRatio) * gameCam.fieldOfView;

            gameCam.fieldOfView = finalRatio;
        }

        public void ResetCamera()
        {
            transform.position = camStartPos;
        }

        public override void MUpdate()
        {
            base.MUpdate();

            // Horizontal target movement is ignored; only y is tracked.
            transform.position = new Vector3(0, target.position.y, cameraZoom);
        }

        public void UpdateUI(float inPositionScaler)
        {
            // Looks up the UI camera by the "UI" layer on every call and hands it to each anchor.
            uiCamera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("UI"));

            for (int i = 0; i < anchorList.Length; i++)
            {
                anchorList[i].uiCamera = uiCamera;

                // The first anchor keeps its position; every later one gets a y blended between
                // the 4:3 and 16:9 HUD offsets.
                if (i > 0)
                {
                    float yPos = Mathf.Lerp(hudOffset4x3.y, hudOffset16x9.y, inPositionScaler);
                    anchorList[i].transform.localPosition = new Vector3(anchorList[i].transform.localPosition.x, yPos, anchorList[i].transform.localPosition.z);
                }
            }
        }

        void CalculateCameraStartPos()
        {
            // Always at least 1, whether the screen is portrait or landscape.
            float devAspectRatio = (Screen.width >= Screen.height) ? (float)Screen.width / (float)Screen.height : (float)Screen.height / (float)Screen.width;

            float ratio4x3 = 1.3333334f;
            float ratio16x9 = 1.7777778f;

            float range = ratio16x9 - ratio4x3;
            // 0 at 4:3 and 1 at 16:9. A 3:2 screen gives (1.5 - 1.3333) / 0.4444 = 0.375.
            // Vector3.Lerp and Mathf.Lerp clamp this to 0..1, so wider screens use the 16:9
            // values.
            float devHeightScaler = (devAspectRatio - ratio4x3) / range;

            transform.position = Vector3.Lerp(camStart4x3.position, camStart16x9.position, devHeightScaler);

            UpdateUI(devHeightScaler);

            camStartPos = transform.position;
            // MUpdate uses this depth, and ResetCamera uses the stored start position.
            cameraZoom = camStartPos.z;
        }
    }
}
