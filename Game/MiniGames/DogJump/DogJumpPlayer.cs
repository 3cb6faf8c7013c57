/*
 * Builds and places one player's avatar in the DogJump mini-game. init resets the track and gem
 * counters and picks the pet data. The local player uses a matching pet of their own when there is
 * one; all other players get a default pet. The avatar is then either created at once, with
 * AvatarCreateDone as the callback, or its slot in the manager's miniGameAvatarInfos is filled for
 * the manager to build. For the second path, checkIfAvatarLoaded later adopts the built avatar and
 * runs the same completion step. That step scales the avatar, attaches a boost effect, aligns it
 * to the lane and sets avatarCreated.
 */
using System.Collections.Generic;
using UnityEngine;
using MiniGames.DogJump;

namespace MiniGames.DogJump
{
    public class DogJumpPlayer : MonoBehaviour
    {
        /// <summary>
        /// Holds one avatar together with its tracked position and splash state.
        /// </summary>
        public class AvatarScreen
        {
            /** My position in world space used for tracking. */
            public float x = 0.0f;
            public float y = 0.0f;
            public bool _bInSplashVolume = false;

            /** The ActorBase character. */
            public ActorBase avatar = null;

            /// <summary>
            /// With a null type only the flag changes; otherwise the given object is shown or
            /// hidden to match.
            /// </summary>
            public void toggleSplash(bool on, GameObject type = null)
            {
                _bInSplashVolume = on;

                if (type)
                {
                    CoreSharedUtils.SetActive(type, on);
                }
            }

            /// <summary>
            /// The avatar is nulled after destruction, so a second call does nothing.
            /// </summary>
            public void destroy()
            {
                if (avatar != null)
                {
                    UnityEngine.Object.Destroy(avatar.gameObject);
                    avatar = null;
                }
            }
        }

        DogJumpManager _theGame;
        public AvatarScreen _avatar;
        private AvatarScreen _replacedAvatar;

        public string _name;
        public string _username;
        public int _avInvId;
        private GameObject _boost;
        public bool avatarCreated;

        public int _pId;
        public int _sfsId;
        bool _localPlayer;

        public float _trackX;
        float _startX;
        float _introSpeed;
        float _serverPositionX;
        public int _gemsEarnedThisRound;
        public int _totalGems;


        /// <summary>
        /// Polls the manager's slot; once an avatar is there, it is adopted and completed with a
        /// null info, which AvatarCreateDone never reads.
        /// </summary>
        public void checkIfAvatarLoaded()
        {
            if (this._theGame.miniGameAvatarInfos[_pId].avatar)
            {
                _avatar.avatar = _theGame.miniGameAvatarInfos[_pId].avatar;
                this.AvatarCreateDone(null);
            }
        }

        public void init(int trackLane)
        {
            // An existing AvatarScreen is reused across repeated init calls.
            if (_avatar == null)
            {
                _avatar = new AvatarScreen();
            }

            _trackX = 0;

            _avatar.x = _serverPositionX;

            _totalGems = 0;
            _gemsEarnedThisRound = 0;

            PetInfo inPetInfo = null;

            // Only the instance the manager holds as _myPlayer searches the user's own pets.
            if (_theGame._myPlayer == this)
            {
                List<PetInfo> pets = UserInfo.Me.User.Pets;

                foreach (PetInfo pet in pets)
                {
                    if (pet.defID == "32511")
                    {
                        inPetInfo = pet;
                        break;
                    }
                }

                if (inPetInfo == null)
                {
                    inPetInfo = PetInfo.CreateDefault("32511");
                }
            }
            else
            {
                inPetInfo = PetInfo.CreateDefault("32511");
            }

            // This branch keys on _localPlayer or a negative inventory id, not on the _myPlayer
            // check above; the new avatar starts inactive.
            if (_localPlayer || _avInvId < 0)
            {
                _avatar.avatar = AvatarManager.CreateAvatarNow("29496", inPetInfo, Vector3.zero, Quaternion.identity, AvatarCreateDone);
                CoreSharedUtils.SetActive(_avatar.avatar.gameObject, false);
            }
            else
            {
                // The slot is edited as a copy and written back, so the change is stored whether
                // the element is a value or a reference type.
                var temp = _theGame.miniGameAvatarInfos[_pId];
                temp.userName = _username;
                temp.avatarInvId = _avInvId;
                temp.avatarActorDefID = "29496";
                _theGame.miniGameAvatarInfos[_pId] = temp;
                _theGame.setupNewAvatar(_pId);
            }
        }

        private void AvatarCreateDone(ActorInfo inInfo)
        {
            // Set to the name set at server.
            _avatar.avatar.info.LocalizedName = _name;

            // The name is read back after setting it, so _name holds whatever the setter kept.
            _name = _avatar.avatar.info.LocalizedName;

            _avatar.avatar.transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);
            // An empty child keeps the boost at the avatar's origin; turning it -90 degrees about
            // Y rotates the boost relative to the avatar.
            GameObject boostPos = new GameObject();
            boostPos.transform.SetParent(_avatar.avatar.transform, false);
            this._boost = SharedUtils.Instance(this._theGame.boost) as GameObject;
            this._boost.transform.SetParent(boostPos.transform, false);
            Quaternion rot = Quaternion.Euler(0f, -90f, 0f);
            boostPos.transform.localRotation = rot;

            // Only z and rotation come from playerPositions, and x and y are kept; assigning
            // parent afterwards keeps the world pose.
            Transform _lane = this._theGame.playerPositions.transform;
            Vector3 tempPos = _avatar.avatar.transform.localPosition;
            tempPos.z = _lane.localPosition.z;
            _avatar.avatar.transform.localPosition = tempPos;
            _avatar.avatar.transform.localRotation = _lane.localRotation;
            _avatar.avatar.transform.parent = this._theGame._layerPlayer.transform;

            // Set last, so it is true only after the avatar is fully placed.
            avatarCreated = true;
        }
    }
}
