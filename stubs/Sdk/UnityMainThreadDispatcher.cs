// Stand-in for the UnityMainThreadDispatcher script: a queue that other threads fill and that Update drains on the
// main thread. One must be in the scene; it survives scene loads.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
	private static readonly Queue<Action> executionQueue = new Queue<Action>();

	private static UnityMainThreadDispatcher instance;

	public static UnityMainThreadDispatcher Instance()
	{
		if (instance == null)
		{
			throw new Exception("UnityMainThreadDispatcher could not find the UnityMainThreadDispatcher object. Please ensure you have added it to your scene.");
		}
		return instance;
	}

	public void Enqueue(Action action)
	{
		lock (executionQueue)
		{
			executionQueue.Enqueue(action);
		}
	}

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	private void Update()
	{
		while (true)
		{
			Action action;
			lock (executionQueue)
			{
				if (executionQueue.Count == 0)
				{
					return;
				}
				action = executionQueue.Dequeue();
			}
			action();
		}
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
