using System;
using System.Collections;
using System.Linq;
using IteratorTasks;
using UnityEngine;
using Xunit;

// Network requests as NetworkRequestManager runs them: a Task<WWW> over the action's routine, an OnComplete
// that reads t.Error, started as the manager's coroutine (several at once through Task.WhenAll for images).
[Collection("Engine")]
public class IteratorTaskTests
{
	// NetworkRequestManager starts the tasks on a MonoBehaviour it keeps (its static gameObject).
	class Manager : MonoBehaviour { }

	// The shape of an action's WaitForNetworkConnection: waits some frames, then throws or hands on the reply.
	static IEnumerator Wait(Action<string> onResult, int frames, Exception failure)
	{
		for (int i = 0; i < frames; i++)
			yield return null;
		if (failure != null)
			throw failure;
		onResult("reply");
	}

	[Fact]
	public void ARequestEndsInOnCompleteWithTheErrorItsRoutineThrew()
	{
		Manager manager = new GameObject("NetworkRequestManager").AddComponent<Manager>();
		IteratorTasks.AggregateException error = null;
		int completed = 0;
		Task task = new Task<string>(cb => Wait(cb, 3, new MaintenanceException("maintenance"))).OnComplete(t => {
			completed++;
			error = t.Error;
		});
		manager.StartCoroutine(task);

		EngineLoop.Step();
		Assert.Equal(0, completed);
		EngineLoop.Run(0.5f);
		Assert.Equal(1, completed);
		Assert.True(task.IsDone);
		Assert.IsType<MaintenanceException>(error.Exceptions.Single());
		UnityEngine.Object.Destroy(manager.gameObject);
	}

	[Fact]
	public void WhenAllRunsEveryRequestToItsOwnOnComplete()
	{
		Manager manager = new GameObject("NetworkRequestManager").AddComponent<Manager>();
		string[] outcome = new string[3];
		Task<string>[] tasks = new Task<string>[3];
		for (int i = 0; i < 3; i++) {
			int index = i;
			tasks[i] = new Task<string>(cb => Wait(cb, index + 1, index == 1 ? new CacheException() : null));
			tasks[i].OnComplete(t => outcome[index] = t.Error != null ? t.Error.Exceptions.Single().GetType().Name : t.Result);
		}
		Task all = Task.WhenAll(tasks);
		manager.StartCoroutine(all);

		EngineLoop.Run(0.5f);
		Assert.Equal(new[] { "reply", "CacheException", "reply" }, outcome);
		Assert.True(all.IsDone);
		UnityEngine.Object.Destroy(manager.gameObject);
	}
}
