// Stand-in for the MonsterLove state machine (MonsterLove.StateMachine.StateBehaviour), not the library itself.
// A behaviour whose states are the values of an enum. For a state named S it calls the methods the
// subclass names S_Enter, S_Update and S_Exit (public or private, each optional). S_Enter and S_Exit may be coroutines (IEnumerator): the change waits for
// the old state's exit coroutine before entering, and the state's S_Update methods run only once its
// enter coroutine has finished. A change made while another is under way overwrites it: the running
// enter or exit coroutine stops at its next step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace MonsterLove.StateMachine
{
    public class StateBehaviour : MonoBehaviour
    {
        private sealed class StateMapping
        {
            public Enum state;
            public MethodInfo enter, exit, update;
        }

        private Dictionary<Enum, StateMapping> _states;
        private StateMapping _current;
        private bool _inTransition;
        private int _changeId;

        /// <summary>Reads the state methods of this behaviour for every value of the enum T.</summary>
        public void Initialize<T>() where T : struct, IConvertible
        {
            Type enumType = typeof(T);
            if (!enumType.IsEnum) throw new ArgumentException(enumType.Name + " is not an enum");
            _states = new Dictionary<Enum, StateMapping>();
            foreach (Enum value in Enum.GetValues(enumType))
            {
                string n = value.ToString();
                _states[value] = new StateMapping
                {
                    state = value,
                    enter = Find(n + "_Enter"),
                    exit = Find(n + "_Exit"),
                    update = Find(n + "_Update"),
                };
            }
            _current = null;
            _inTransition = false;
        }

        private MethodInfo Find(string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = GetType(); t != null && t != typeof(StateBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                    if (m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition) return m;
            }
            return null;
        }

        /// <summary>Leaves the current state (its Exit) and enters newState (its Enter).</summary>
        public void ChangeState(Enum newState)
        {
            if (_states == null) throw new InvalidOperationException("Initialize must be called before ChangeState");
            StateMapping next;
            if (newState == null || !_states.TryGetValue(newState, out next))
                throw new ArgumentException("No state " + newState + " in " + GetType().Name);

            int id = ++_changeId;
            StateMapping previous = _current;
            _inTransition = true;

            IEnumerator exitRoutine = null;
            if (previous != null) exitRoutine = Call(previous.exit) as IEnumerator;

            if (exitRoutine != null)
                StartCoroutine(Transition(id, exitRoutine, next));
            else
                Enter(id, next);
        }

        private IEnumerator Transition(int id, IEnumerator exitRoutine, StateMapping next)
        {
            while (id == _changeId && exitRoutine.MoveNext()) yield return exitRoutine.Current;
            Enter(id, next);
        }

        private void Enter(int id, StateMapping next)
        {
            if (id != _changeId) return;
            _current = next;
            IEnumerator enterRoutine = Call(next.enter) as IEnumerator;
            if (id != _changeId) return; // the enter method itself changed the state
            if (enterRoutine != null)
                StartCoroutine(RunEnter(id, enterRoutine));
            else
                _inTransition = false;
        }

        private IEnumerator RunEnter(int id, IEnumerator enterRoutine)
        {
            while (id == _changeId && enterRoutine.MoveNext()) yield return enterRoutine.Current;
            if (id == _changeId) _inTransition = false;
        }

        private object Call(MethodInfo m)
        {
            if (m == null) return null;
            try { return m.Invoke(this, null); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
        }

        private void Update()
        {
            if (_current != null && !_inTransition) Call(_current.update);
        }
    }
}
