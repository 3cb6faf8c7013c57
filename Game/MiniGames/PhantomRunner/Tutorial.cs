/*
 * Makes a trigger zone that pauses the game with a tutorial prompt when the player enters it,
 * unless a watched property already meets a set comparison. Start parses the target text once,
 * matching the property's runtime type. OnTriggerEnter pauses and arms the zone. Update then waits
 * out a short minimum display time and polls CheckCondition until it passes, then unpauses. A zone
 * of type TutorialComplete reports completion on entry instead.
 */
using System;
using System.Globalization;
using DeInspektor.Attributes;
using UnityEngine;

namespace MiniGames.PhantomRunner
{
	public class Tutorial : MonoBehaviour
	{
		public enum Comparison
		{
			LessThan,
			LessThanOrEqualTo,
			GreaterThan,
			GreaterThanOrEqualTo,
			Equals
		}
		
		public PhantomRunUIManager.UITutorialType tutorialType;

		public PropertyReference m_unPauseWhen;


		public Comparison m_is;


		public string m_value;

		private PhantomRunGameManager _game;

		private PhantomRunObject.PhantomRunObjectType _obstacleType;

		private bool _parsed;
		private Type _propType;
		private float _floatVal;
		private int _intVal;
		private bool _boolVal;
		private bool _tutorialActive;


		private float minDisplayTimer;
		
		private void Start()
		{
			_game																= PhantomRunGameManager.instance;
			_tutorialActive											= false;
			
			ParseValue();
		}

		private void Update()
		{
			// The 0.25 s set on entry keeps the prompt visible briefly even if the condition
			// becomes true at once.
			if (minDisplayTimer > 0f)
			{
				minDisplayTimer									-= Time.deltaTime;
				return;
			}

			if (_tutorialActive && _parsed && CheckCondition())
			{
				_game.TutorialUnPause(tutorialType);
				_tutorialActive										= false;
			}
		}

		/// <summary>
		/// Stores m_value in the field matching the property's current runtime type, which must be
		/// int, float or bool. Any other type, or text that fails to parse, leaves _parsed false,
		/// and the zone then never pauses. Float parsing uses the invariant culture, so "0.5"
		/// parses in every locale.
		/// </summary>
		private void ParseValue()
		{
			_parsed															= false;
			var value														= m_unPauseWhen.Get();
			_propType														= value.GetType();
			if (_propType == typeof(int))
			{
				if (int.TryParse(m_value, out _intVal))
				{
					_parsed													= true;
				}
			}
			else if (_propType == typeof(float))
			{
				if (float.TryParse(m_value, NumberStyles.Float, CultureInfo.InvariantCulture, out _floatVal))
				{
					_parsed													= true;
				}
			}
			else if (_propType == typeof(bool))
			{
				if (bool.TryParse(m_value, out _boolVal))
				{
					_parsed													= true;
				}
			}
		}

		/// <summary>
		/// Reads the property fresh on each call and compares it with the parsed target of the same
		/// type; unsupported types give false.
		/// </summary>
		private bool CheckCondition()
		{
			var pass														= false;
			var value														= m_unPauseWhen.Get();
			var type														= value.GetType();
			if (type == typeof(int))
			{
				if (CompareValues((int)value, _intVal, m_is))
				{
					pass														= true;
				}
			}
			else if (type == typeof(float))
			{
				if (CompareValues((float)value, _floatVal, m_is))
				{
					pass														= true;
				}
			}
			else if (type == typeof(bool))
			{
				if (CompareValues((bool)value, _boolVal, m_is))
				{
					pass														= true;
				}
			}

			return pass;
		}
		
		/// <summary>
		/// Example: a=3, b=5 with LessThan gives a negative CompareTo, so the result is true.
		/// </summary>
		private bool CompareValues<T>(T a, T b, Comparison comparison) where T : IComparable
		{
			int value = a.CompareTo(b);
			switch (comparison)
			{
				case Comparison.Equals:
					return value == 0;
				case Comparison.LessThan:
					return value < 0;
				case Comparison.LessThanOrEqualTo:
					return value <= 0;
				case Comparison.GreaterThan:
					return value > 0;
				case Comparison.GreaterThanOrEqualTo:
					return value >= 0;
				default:
					return false;
			}
		}
		private void OnTriggerEnter(Collider otherCollider)
		{
			if (!_parsed)
				return;


			var obstacleObj											= otherCollider.gameObject;
			var obstacleType										= PhantomRunObject.GetType(obstacleObj);
			if (obstacleType == PhantomRunObject.PhantomRunObjectType.Player)
			{
				if (tutorialType == PhantomRunUIManager.UITutorialType.TutorialComplete)
				{
					_game.OnTutorialComplete();
				}
				else
				{
					// Skips the pause when the player already meets the condition on entry.
					if (!CheckCondition())
					{
						_game.TutorialPause(tutorialType);
						_tutorialActive		= true;
						minDisplayTimer 		= 0.25f;
					}
				}
			}
		}

		private void OnDrawGizmos()
		{
			var box																		= GetComponent<Collider>() as BoxCollider;
			if (box != null)
			{
				Gizmos.color															= new Color(0.4f, 0.4f, 1.0f, 0.4f);
				Gizmos.matrix															= Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
				Gizmos.DrawCube(box.center, box.size);
				
				Gizmos.color															= new Color(0.6f, 0.6f, 1.0f, 0.8f);
				Gizmos.DrawWireCube(box.center, box.size);
				Gizmos.matrix															= Matrix4x4.identity;
			}
		}
	}
}
