/*
 * Aims and charges the launcher, then turns the final angle and charge into a result code for
 * SkeeBall_GameManager. Aiming swings the launcher within ±aimAngleBounds, and Charging sweeps
 * chargeAmmount up and down between about 1 and 100, shown as a texture offset. Update does
 * nothing while the state is OFF or the game is not running. Off stops the launcher and returns 0,
 * 1, 2, 99 or -1 from narrow angle and charge windows.
 */
using UnityEngine;

namespace MiniGames.SkeeBall {
    public class SkeeBall_Launcher : MonoBehaviour {
        public enum ELauncherState {
            OFF,
            Aiming,
            Charging
        }

        public GameObject launcher;
        public GameObject launcherEdge;
        public bool useManualAim;
        public float aimAngleBounds = 35;
        public float aimSpeed = 35;
        public float chargeSpeed = 35;
        /// <summary>
        /// Runs between about 1 and 100 while charging; Off reads it to choose the result code.
        /// </summary>
        public float chargeAmmount { get; set; }
        public bool useManualCharge;
        public float manualAim;
        public float manualCharge = 100;

        Transform _mTransform;

        Material _mat;
        Material _edgeMat;

        float _frameTime;

        int _aimDir = 1;
        int _chargeDir = 1;

        Vector3 _aimDirection = Vector3.zero;
        Vector2 _chargeOffset = Vector2.zero;

        SkeeBall_GameManager _gamemanager;

        public ELauncherState _launchState;

        /// <summary>
        /// Each assignment also tells SkeeBall_Audio the new state.
        /// </summary>
        public ELauncherState launchState {
            get {
                return this._launchState;
            }
            set {
                this._launchState = value;
                SkeeBall_Audio.UpdateLauncherSate(this._launchState);
            }

        }

        #region Main
        void Start() {
            this._mTransform = transform;
            this._mat = this.launcher.GetComponent<Renderer>().material;
            this._edgeMat = this.launcherEdge.GetComponent<Renderer>().material;

            this.chargeAmmount = 0;

            // Depends on the manager instance being set by the time this Start runs.
            this._gamemanager = SkeeBall_GameManager.instance;
        }
        void Update() {
            if (this.launchState == ELauncherState.OFF || this._gamemanager.gameState != SkeeBall_GameManager.EgameState.gameRunning) { return; }

            this._frameTime = Time.deltaTime;

            if (launchState == ELauncherState.Aiming) {
                if (this.useManualAim) {
                    this._aimDirection = this._mTransform.localEulerAngles;
                    this._aimDirection.y = this.manualAim;
                    this._mTransform.localEulerAngles = this._aimDirection;
                } else {
                    // localEulerAngles.y wraps into 0 to 360, so a left swing reads as above 360 -
                    // aimAngleBounds; outside both bands the sweep reverses and steps back once.
                    this._aimDirection.y = this._aimDir * this.aimSpeed * this._frameTime;
                    this._mTransform.Rotate(this._aimDirection);

                    if (!(this._mTransform.localEulerAngles.y < this.aimAngleBounds)) {
                        if (!(this._mTransform.localEulerAngles.y > (360 - this.aimAngleBounds))) {
                            this._aimDir *= -1;
                            this._aimDirection.y = this._aimDir * this.aimSpeed * this._frameTime;
                            this._mTransform.Rotate(this._aimDirection);
                        }
                    }
                }
            } else {
                if (this.useManualCharge) {
                    this.chargeAmmount = this.manualCharge;
                } else {
                    this.chargeAmmount += this._chargeDir * this.chargeSpeed * this._frameTime;
                }
                // Reverses past either end and steps back, so the charge sweeps repeatedly; for
                // example, it turns around just after passing 100.
                if ((this.chargeAmmount < 1 && this._chargeDir < 0) || (this.chargeAmmount > 100 && this._chargeDir > 0)) {
                    this._chargeDir *= -1;
                    this.chargeAmmount += this._chargeDir * this.chargeSpeed * this._frameTime;
                }

                this.setCharge();
            }
        }
        #endregion

        #region State Methods
        void setCharge() {
            // Maps a charge of 0 to 100 onto a y offset of 0 to -0.5; a charge of 50 gives -0.25.
            this._chargeOffset.y = Mathf.Lerp(0, -0.5f, this.chargeAmmount / 100);
            this._mat.mainTextureOffset = this._chargeOffset;
            this._edgeMat.mainTextureOffset = this._chargeOffset;
        }
        /// <summary>
        /// Always starts a charge from 0, rising.
        /// </summary>
        public void Charging() {
            this._chargeDir = 1;
            this.chargeAmmount = 0;
            this.setCharge();
            this.launchState = ELauncherState.Charging;
        }

        public void Aiming() {
            this.launchState = ELauncherState.Aiming;

            this.launcher.SetActive(true);

            this._mat.mainTextureOffset = Vector2.zero;
            this._edgeMat.mainTextureOffset = Vector2.zero;
        }

        /// <summary>
        /// Turns the final aim and charge into a code: -1 when no window matches.
        /// </summary>
        public int Off() {
            this.launchState = ELauncherState.OFF;

            this.launcher.SetActive(false);

            float inAngle = this._mTransform.localEulerAngles.y;

            // Within 2° of straight, charges in 5–9, 15–19 and 25–29 give 0, 1 and 2, and 35–39
            // gives 99; windows are exclusive at both ends.
            if (inAngle > 358 || inAngle < 2) {
                if (this.chargeAmmount < 9 && this.chargeAmmount > 5) {
                    return 0;
                } else if (this.chargeAmmount < 19 && this.chargeAmmount > 15) {
                    return 1;
                } else if (this.chargeAmmount < 29 && this.chargeAmmount > 25) {
                    return 2;
                } else if (this.chargeAmmount < 39 && this.chargeAmmount > 35) {
                    return 99;
                }
            } else if ((inAngle > 348 && inAngle < 352 && this.chargeAmmount > 73 && this.chargeAmmount < 77) || (inAngle < 12 && inAngle > 8 && this.chargeAmmount > 74 && this.chargeAmmount < 78)) {
                return 99;
            }

            return -1;
        }
        #endregion State Methods
    }
}
