/*
 * Runs a START, LOOP, END, STOPPED sequence over groups of InteractiveSocialObjects, driven by how
 * many are doing the action compared with socialCount. SetCountDoingAction and MUpdate check the
 * count and request transitions through nextEventState. ChangeEventState deactivates the outgoing
 * group, then activates every object of the incoming group or one random object, depending on that
 * state's selection type. Each activated object's Time is set to its animation or particle length,
 * and MUpdate counts these down, calling ChangeEventState once none is positive, so a state
 * advances when its objects finish. Both paths index the dictionaries built in MStart, so MStart
 * has to run first. Entering START broadcasts "OnSocialTriggerActivated" with this trigger.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public class InteractiveSocialTrigger : ManagedBehaviour
{
	/// <summary>
	/// The current count as last reported; the previous value is kept so that a crossing of
	/// socialCount can be detected.
	/// </summary>
	private int countDoingAction = 0;
	private int lastCountDoingAction = 0;
	/// <summary>
	/// Threshold that the count must reach to start the sequence and must stay at or above to keep
	/// it running.
	/// </summary>
	public int socialCount = 1;
	[HideInInspector]
	public float timer = 0;
	
	[Serializable]
	public class Socials
	{
		/// <summary>
		/// Picks the ID from entries of "AvatarActionChartData".
		/// </summary>
		[RootSelector("Social ID", "AvatarActionChartData", false, false)]
		public string socialID = "Dance";
	}
	
	public Socials[] socialActions;
	
	/// <summary>
	/// ALL activates every object in a state's group. RANDOM activates one object and deactivates
	/// the rest.
	/// </summary>
	public enum EventSelectionType
	{
		ALL,
		RANDOM
	}
	
	/// <summary>
	/// When true, the sequence starts only at exactly socialCount, and MUpdate ends it as soon as
	/// the count differs.
	/// </summary>
	public bool requiresExactSocialCount;
	
	public EventSelectionType startSelectionType;
	public EventSelectionType loopSelectionType;
	public EventSelectionType endSelectionType;
	
	public List<InteractiveSocialObject> startObjects = new List<InteractiveSocialObject>();
	public List<InteractiveSocialObject> loopObjects = new List<InteractiveSocialObject>();
	public List<InteractiveSocialObject> endObjects = new List<InteractiveSocialObject>();
	
	public enum EventState
	{
		START,
		LOOP,
		END,
		STOPPED
	}
		
	/// <summary>
	/// STOPPED maps to an empty list, so MUpdate's empty-group branch handles the idle state.
	/// </summary>
	private Dictionary<EventState, List<InteractiveSocialObject>> _eventStateDict;
	/// <summary>
	/// STOPPED is fixed to ALL in MStart.
	/// </summary>
	private Dictionary<EventState, EventSelectionType> _eventSelectionDict;
	
	[HideInInspector]
	public EventState currentEventState = EventState.STOPPED;
	[HideInInspector]
	public EventState nextEventState;
	
	public int GetCountDoingAction()
	{
		return countDoingAction;
	}
	
	public void SetCountDoingAction(int count)
	{
		// Example with socialCount 2: a change from 1 to 2 starts the sequence, but a change from
		// 2 to 3 does not, because the previous count was already at the threshold.
		lastCountDoingAction = countDoingAction;
		countDoingAction = count;
		
		if (currentEventState == EventState.STOPPED)
		{
			if (lastCountDoingAction < socialCount && 
				countDoingAction >= socialCount &&
				(!requiresExactSocialCount || countDoingAction == socialCount))
			{
				// START is applied at once. LOOP is only queued, and it is applied when START's
				// objects finish in MUpdate.
				nextEventState = EventState.START;
				ChangeEventState();
				
				nextEventState = EventState.LOOP;
			}
		}
		else
		{
			// While running, a drop below the threshold only queues END. It takes effect when the
			// current group's timers run out.
			if (count < socialCount)
			{
				nextEventState = EventState.END;
			}
		}
	}
	
	public override void MStart()
	{
		base.MStart();
		
		_eventSelectionDict = new Dictionary<EventState, EventSelectionType>();
		_eventSelectionDict.Add(EventState.START, startSelectionType);
		_eventSelectionDict.Add(EventState.LOOP, loopSelectionType);
		_eventSelectionDict.Add(EventState.END, endSelectionType);
		_eventSelectionDict.Add(EventState.STOPPED, EventSelectionType.ALL);
		
		_eventStateDict = new Dictionary<EventState, List<InteractiveSocialObject>>();
		_eventStateDict.Add(EventState.START, new List<InteractiveSocialObject>());
		_eventStateDict.Add(EventState.LOOP, new List<InteractiveSocialObject>());
		_eventStateDict.Add(EventState.END, new List<InteractiveSocialObject>());
		_eventStateDict.Add(EventState.STOPPED, new List<InteractiveSocialObject>());
		
		foreach (var obj in startObjects)
		{
			_eventStateDict[EventState.START].Add(obj);
		}
		
		foreach (var obj in loopObjects)
		{
			_eventStateDict[EventState.LOOP].Add(obj);
		}
		
		foreach (var obj in endObjects)
		{
			_eventStateDict[EventState.END].Add(obj);
		}
	}
		
	private void ChangeEventState()
	{
		// The outgoing group is deactivated only on a real change. A repeat of the same state,
		// such as LOOP to LOOP, replays it without deactivating first.
		if (currentEventState != nextEventState)
		{
			foreach (var obj in _eventStateDict[currentEventState])
			{
				if (obj != null)
				{
					obj.Deactivate();
				}
			}
		}
		
		if (nextEventState == EventState.START)
		{
			var message = new SocialTriggerMessage(this);
			CoreMessageManager.SendMessage("OnSocialTriggerActivated", message);
		}
		
		currentEventState = nextEventState;
		
		// Enum values 0 to 3 index a four-entry dictionary.
		UnityUtil.Assert((int)currentEventState < _eventSelectionDict.Count, "can't find state!");
		
		if (_eventSelectionDict[currentEventState] == EventSelectionType.ALL)
		{
			foreach (var obj in _eventStateDict[currentEventState])
			{
				ChangeInteractiveSocialObject(obj);
			}
		}
		else
		{
			// Example: with 3 objects, Next(0, 3) returns 0, 1 or 2. The others get Time -1 so
			// they never hold up MUpdate's done check.
			System.Random rand = new System.Random();
			int min = 0;
			int max = _eventStateDict[currentEventState].Count;
			// An empty group leaves the new state set with nothing activated.
			if (max <= 0)
			{
				return;
			}
				
			int index = rand.Next(min, max);
			InteractiveSocialObject selectedObj = _eventStateDict[currentEventState][index];
			
			foreach (var obj in _eventStateDict[currentEventState])
			{
				if (obj == selectedObj || obj == null)
				{
					continue;
				}
				
				obj.Deactivate();
				obj.Time = -1;
			}
	
			ChangeInteractiveSocialObject(selectedObj);
		}
	}
	
	/// <summary>
	/// Activates the object and sets its Time to the longer of its Animation clip length and its
	/// particle duration. Objects inactive in the hierarchy get Time 0 and count as finished at
	/// once. Objects with an Animator, or with no positive length, keep their existing Time.
	/// </summary>
	private void ChangeInteractiveSocialObject(InteractiveSocialObject iso)
	{
		if (iso == null)
		{
			return;
		}
		
		iso.Activate();
		
		if (!iso.gameObject.activeInHierarchy)
		{
			iso.Time = 0;
			return;
		}
		
		float timerToUse = 0.0f;
		
		GameObject go = iso.gameObject;
		
		Animation anim = go.GetComponent<Animation>();
		
		if (anim != null)
		{
			timerToUse = anim.clip.length;
			anim[anim.clip.name].time = 0;
			anim.Play();
		}
		
		ParticleSystem particle = go.GetComponent<ParticleSystem>();
		
		if (particle != null)
		{
			if (particle.main.duration > timerToUse)
			{
				timerToUse = particle.main.duration;
			}
			
			if (particle.main.loop == false)
			{
				particle.Play();
			}
		}
		
		// Once an END object starts, STOPPED is queued so that the next completion stops the
		// trigger.
		if (currentEventState == EventState.END)
		{
			nextEventState = EventState.STOPPED;
		}
		
		Animator animator = go.GetComponent<Animator>();
		if (animator)
		{
			return;
		}
		
		if (timerToUse > 0)
		{
			iso.Time = timerToUse;
		}
	}	

	public override void MUpdate()
	{
		base.MUpdate();
		
		// Exact mode re-checks the count every frame, in addition to the checks in
		// SetCountDoingAction.
		if (requiresExactSocialCount)
		{
			if (currentEventState == EventState.STOPPED)
			{
				if (countDoingAction == socialCount)
				{
					nextEventState = EventState.START;
					ChangeEventState();
					
					nextEventState = EventState.LOOP;
				}
			}
			else
			{
				// In exact mode, a count that differs from socialCount switches to END at once
				// instead of waiting for timers.
				if (countDoingAction != socialCount && currentEventState != EventState.END)
				{
					nextEventState = EventState.END;
					ChangeEventState();
				}
			}
		}
		else
		{
			// Non-exact mode starts whenever the count is at or above the threshold while stopped,
			// even without a fresh crossing.
			if (currentEventState == EventState.STOPPED &&
				countDoingAction >= socialCount)
			{
				nextEventState = EventState.START;
				ChangeEventState();
				
				nextEventState = EventState.LOOP;
			}
		}
		
		// An empty START skips straight to LOOP. Any other empty state resets to STOPPED with
		// START queued, without deactivating anything, and the timer pass is skipped.
		if (_eventStateDict[currentEventState] != null)
		{
			if (_eventStateDict[currentEventState].Count <= 0)
			{
				if (currentEventState == EventState.START)
				{
					nextEventState = EventState.LOOP;
					ChangeEventState();
				}
				else if (currentEventState != EventState.STOPPED || nextEventState != EventState.START)
				{
					currentEventState = EventState.STOPPED;
					nextEventState = EventState.START;
				}
				return;
			}
		}
		
		// Example: an object with Time 0.05 and a deltaTime of 0.016 keeps 0.034, so the state is
		// not done. Objects with Time 0 or -1 never block.
		bool doneWithSocial = true;
		
		if (_eventStateDict != null && _eventStateDict.Count > (int)currentEventState)
		{
			List<InteractiveSocialObject> eventStateList = _eventStateDict[currentEventState];
			
			foreach (var obj in eventStateList)
			{
				if (obj == null)
				{
					continue;
				}
				
				obj.Time -= UnityEngine.Time.deltaTime;
				
				if (obj.Time > 0)
				{
					doneWithSocial = false;
				}
			}
		}
		
		if (doneWithSocial)
		{
			// This advances to nextEventState. While LOOP is still queued, the loop group is
			// activated again.
			ChangeEventState();
		}
	}
}
