/*
 * Pulls pickups towards the player ball. Pickups that enter the trigger within collectionHeight of
 * this object vertically are attracted at once. Others are watched until they come into that
 * height band or leave the trigger. Attracted pickups move each frame towards the ball's
 * LeadTarget.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.PhantomBlast {
	public class PlayerGemCollector : MonoBehaviour {
		public float collectionHeight = 3f;

		private List<GameObject>     _gems;
		private List<GameObject>    _watchGems;
		private float                _radius;

		private PhantomBlastGameManager _game;

		private void Start() {
			_game         = MiniGameBase<PhantomBlastGameManager, PhantomBlastData>.instance;
			_gems         = new List<GameObject>();
			_watchGems    = new List<GameObject>();
			SphereCollider sphere = GetComponent<SphereCollider>();

			if (sphere) {
				_radius = sphere.radius;
			}
		}
		private void Update() {
			for (int i = _watchGems.Count - 1; i >= 0; --i) {
				if (_watchGems[i] == null) { // this can happen if restart is called while gem is in trigger
					_watchGems.RemoveAt(i);
				} else if (Mathf.Abs(_watchGems[i].transform.position.y - transform.position.y) <= collectionHeight) {
					_gems.Add(_watchGems[i]);
					_watchGems.RemoveAt(i);
				}
			}

			for (int i = _gems.Count - 1; i >= 0; --i) {
				if (_gems[i] == null) { // this can happen if restart is called while gem is in trigger
					_gems.RemoveAt(i);
				} else {
					// Moves at ball speed plus half the trigger radius, per second; speed 10 and
					// radius 2 give 11 units per second. Attracted gems stay listed until they are
					// destroyed.
					_gems[i].transform.position = Vector3.MoveTowards(_gems[i].transform.position, _game.playerBall.LeadTarget, (_game.playerBall.Speed + _radius * 0.5f) * Time.deltaTime);
				}
			}
		}

		private void OnTriggerEnter(Collider other) {
			if (other.gameObject.CompareTag("MiniGame_Pickup")) {
				if (Mathf.Abs(other.transform.position.y - transform.position.y) <= collectionHeight) {
					_gems.Add(other.gameObject);
				} else {
					_watchGems.Add(other.gameObject);
				}
			}
		}

		/// <summary>
		/// Only watched gems are dropped on exit; attracted ones keep following.
		/// </summary>
		public void OnTriggerExit(Collider other) {
			if (_watchGems.Contains(other.gameObject)) {
				_watchGems.Remove(other.gameObject);
			}
		}
	}
}
