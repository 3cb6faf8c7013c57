/*
 * An ant walks sideways in the direction given by its board data and turns around once all its
 * renderers are off-screen. MAwake parents a clone of the model under the ant, scales the ant root
 * to 0.2 and gives the clone's Animator the configured controller. Setup should be called first to
 * set the direction; any value but ANT_LEFT walks right. Hit plays the ant sound before the base
 * hit handling.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MiniGames.PillBugs
{
	public class PillBugsAnt : PillBugsObject
	{
		public float moveSpeed = 1.0f;
		
		public GameObject model 							= null;
		public RuntimeAnimatorController controller 		= null;
		public Transform target								= null;

		private Animator _animator 							= null;
		private GameObject _clone							= null;
		private PillBugsData.EBoardData _data				= PillBugsData.EBoardData.NONE;	
		
		private Vector3 _scale 								= new Vector3(0.2f, 0.2f, 0.2f);
		/// <summary>
		/// Model rotations used on a turn: _eulerRight when it starts walking right, _eulerLeft
		/// when it starts walking left.
		/// </summary>
		private Vector3 _eulerLeft 							= new Vector3(0.0f, 90.0f, 0.0f);
		private Vector3 _eulerRight 						= new Vector3(0.0f, -90.0f, 0.0f);
		private List<Renderer> _renderers 					= new List<Renderer>();
		
		/// <summary>
		/// Blocks repeated turns while off-screen and is cleared as soon as any renderer is visible
		/// again.
		/// </summary>
		private bool _switched								= false;
		
		public void Setup(PillBugsData.EBoardData inData)
		{
			_data = inData;
		}
		
		public override void MAwake()
		{
			base.MAwake();
			
			_clone = SharedUtils.Instance(model) as GameObject;
			
			_clone.transform.parent = gameObject.transform;
			_clone.transform.localPosition = CoreSharedUtils.Zero;
			_clone.transform.localRotation = CoreSharedUtils.Identity;
			_clone.transform.localScale = CoreSharedUtils.One;
			
			gameObject.transform.localScale = _scale;
			
			transform.SetLayer(gameObject.layer);
			
			_animator = _clone.GetComponent<Animator>();
			_animator.runtimeAnimatorController = controller;
		}
		
		public override void MUpdate() 
		{
			base.MUpdate();	

			if(_data == PillBugsData.EBoardData.ANT_LEFT)
			{
				gameObject.transform.Translate(-Vector3.right * moveSpeed * Time.deltaTime);
			}
			else
			{
				gameObject.transform.Translate(Vector3.right * moveSpeed * Time.deltaTime);
			}
			
			// Renderers are gathered lazily, and gathered again whenever the list is empty.
			if(_renderers.Count == 0)
			{
				_renderers = gameObject.transform.GetAllComponentsOfType<Renderer>();
			}
			
			bool visible = false;
			
			foreach(Renderer rendObj in _renderers)
			{
				if(rendObj.isVisible)
				{
					visible = true;
					_switched = false;
					
					break;
				}
			}
			
			// For example, an ant walking left that leaves view becomes ANT_RIGHT and walks back.
			// It cannot turn again until it has been seen once more. Values other than the two ant
			// codes only set _switched.
			if(!visible && !_switched)
			{
				switch(_data)
				{
					case PillBugsData.EBoardData.ANT_LEFT:
						_clone.transform.localEulerAngles = _eulerRight;
						_data = PillBugsData.EBoardData.ANT_RIGHT;
						break;
					case PillBugsData.EBoardData.ANT_RIGHT:
						_clone.transform.localEulerAngles = _eulerLeft;
						_data = PillBugsData.EBoardData.ANT_LEFT;
						break;
				}
				
				_switched = true;
			}
		}
		
		public override void Hit(PillBug inPillbug)
		{
			PillBugsAudio.PlayAnt(transform.position);
			base.Hit(inPillbug);
		}
	}
}
