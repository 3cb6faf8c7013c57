/*
 * Sets up a peg's model, size and idle animation, then keeps turning it about z in two alternating
 * phases. In the rotation phase it eases from its last angle to a random new one over 3 to 7
 * seconds. In the idle phase it waits 1 to 4 seconds, then picks the next target and duration.
 */
using System;
using UnityEngine;

namespace MiniGames.PillBugs
{
    public class Peg : PillBugsObject
    {
        public enum EPegType
        {
            PEG,
            FREE,
            MULTI,
            RAPID
        }
	    
		public enum EPegColor
        {
            NOTAPPLICABLE,
            PURPLE,
            BLUE
        }

		public RuntimeAnimatorController controller;
		public GameObject model;
		
		public EPegType pegType;
	    public EPegColor pegColor;

        private float _rotationTimeMin = 3, _rotationTimeMax = 7;
        private float _rotationTimer;
        private float _rotationTimerStart;
        private Vector3 _originalRotation;
        private float _idleTimer;
        private Vector3 _euler;
        private int _sizeIndex;

        /// <summary>
        /// Uniform scale per size index; the index passed to Setup must be 0 to 5.
        /// </summary>
        private float[] sizes = new float[] { 0.15f, 0.2f, 0.25f, 0.4f, 0.8f, 0.8f };

        public int sizeIndex { get { return _sizeIndex; } }

        public void Setup(int inIndex)
        {
            _sizeIndex = inIndex;
            GameObject go = SharedUtils.Instance(model) as GameObject;
            go.transform.parent = gameObject.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            gameObject.transform.localScale = new Vector3(sizes[_sizeIndex], sizes[_sizeIndex], sizes[_sizeIndex]);
            gameObject.transform.SetLayer(gameObject.layer);
            Animator anim = go.GetComponent<Animator>();
            anim.runtimeAnimatorController = controller;
            int lucky = SharedUtils.Randomize(1, 4);
            anim.SetTrigger("idle" + lucky);
            _rotationTimer = SharedUtils.Randomize(_rotationTimeMin, _rotationTimeMax);
            _euler.z = SharedUtils.Randomize(0f, 360f);
            gameObject.transform.eulerAngles = _euler;
            _originalRotation = _euler;
        }

        public override void MUpdate()
		{
		    base.MUpdate();

		    if (_rotationTimer > 0)
		    {
		        _rotationTimer -= Time.deltaTime;
		        if (_rotationTimer <= 0)
		        {
                    _idleTimer = UnityEngine.Random.Range(1f, 4f);
		        }

                // The blend factor falls from 1 to 0 as the timer runs down, moving the peg from
                // _originalRotation to _euler.
                gameObject.transform.eulerAngles = Vector3.Slerp(_euler, _originalRotation, _rotationTimer/_rotationTimerStart);
		    }
		    else
		    {
                _idleTimer -= Time.deltaTime;
                if (_idleTimer <= 0)
                {
                    // The next turn starts from the current angle, so consecutive turns join
                    // without a jump.
                    _rotationTimerStart = _rotationTimer = UnityEngine.Random.Range(_rotationTimeMin, _rotationTimeMax);
                    _euler.z = UnityEngine.Random.Range(0f, 360f);
                    _originalRotation = gameObject.transform.eulerAngles;
                }
		    }
        }
    }
}
