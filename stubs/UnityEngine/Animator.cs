// Stand-in for the Unity engine: Animator (holds its state and parameters; nothing is animated).
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Animator : Behaviour
	{
		readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();
		// This animator's copies of its controller's behaviours, made on first use (a clone makes its own).
		[System.NonSerialized] RuntimeAnimatorController m_behavioursController;
		[System.NonSerialized] List<StateMachineBehaviour> m_behaviours;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		// The state last played (there is no state machine to move on from it).
		internal string state;

		public void Play(string stateName)
		{
			state = stateName;
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			state = stateName;
		}

		public void SetBool(string name, bool value) { m_parameters[name] = value; }
		public bool GetBool(string name) { object value; return m_parameters.TryGetValue(name, out value) && value is bool && (bool)value; }
		public void SetTrigger(string name) { m_parameters[name] = true; }
		public void SetFloat(string name, float value) { m_parameters[name] = value; }

		// Moves the parameter towards value, reaching it over dampTime seconds.
		public void SetFloat(string name, float value, float dampTime, float deltaTime)
		{
			object current;
			float from = m_parameters.TryGetValue(name, out current) && current is float ? (float)current : 0f;
			m_parameters[name] = dampTime <= 0f ? value : Mathf.Lerp(from, value, deltaTime / dampTime);
		}

		// The first StateMachineBehaviour of type T on this animator's own copies of its controller's behaviours.
		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			if (runtimeAnimatorController == null)
			{
				return null;
			}
			if (m_behaviours == null || m_behavioursController != runtimeAnimatorController)
			{
				m_behavioursController = runtimeAnimatorController;
				m_behaviours = new List<StateMachineBehaviour>();
				foreach (StateMachineBehaviour behaviour in runtimeAnimatorController.behaviours)
				{
					m_behaviours.Add(Instantiate(behaviour));
				}
			}
			foreach (StateMachineBehaviour behaviour in m_behaviours)
			{
				if (behaviour is T)
				{
					return (T)behaviour;
				}
			}
			return null;
		}
	}
}
