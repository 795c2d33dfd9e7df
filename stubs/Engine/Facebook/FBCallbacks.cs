// Part of the Facebook SDK stand-in: delivers SDK answers on the next frame, as the SDK answers asynchronously.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	internal class FBCallbacks : MonoBehaviour
	{
		static FBCallbacks _runner;
		readonly Queue<Action> _queue = new Queue<Action>();

		internal static void Post(Action action)
		{
			if (_runner == null)
			{
				GameObject go = new GameObject("FacebookSDK");
				UnityEngine.Object.DontDestroyOnLoad(go);
				_runner = go.AddComponent<FBCallbacks>();
			}
			_runner._queue.Enqueue(action);
		}

		void Update()
		{
			int count = _queue.Count;
			for (int i = 0; i < count; i++)
			{
				_queue.Dequeue()();
			}
		}
	}
}
