/*
 * Base component that splits destruction into two hooks, depending on whether the application is
 * quitting, and offers a coroutine helper for animations on unscaled time.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class BaseBehaviour : MonoBehaviour {
	protected bool isApplicationQuitting = false;

	private void OnApplicationQuit () {
		isApplicationQuitting = true;
	}

	/// <summary>
	/// The animator gets elapsed seconds and the fraction of the duration; at 0.2 s of a 0.5 s run
	/// it gets (0.2, 0.4). The last call gets a fraction below 1, and completion runs on the next
	/// frame; with a duration of 0, completion runs immediately.
	/// </summary>
	public Coroutine AnimateUnsacledTime (float duration, Action<float, float> animator, Action completion = null) {
		return StartCoroutine (AnimateUnsacledTimeCoroutine (duration, animator, completion));
	}

	private IEnumerator AnimateUnsacledTimeCoroutine (float duration, Action<float, float> animator, Action completion) {
		float startTime = Time.unscaledTime;
		float endTime = startTime + duration;
		while (Time.unscaledTime < endTime) {
			animator (Time.unscaledTime - startTime, (Time.unscaledTime - startTime) / duration);
			yield return null;
		}
		
		if (completion != null) completion ();
	}

	protected virtual void OnDestroyButNotQuit () {}
	protected virtual void OnQuit () {}

	/// <summary>
	/// Subclasses override the two hooks instead of OnDestroy.
	/// </summary>
	protected void OnDestroy () {
		if (!isApplicationQuitting) {
			OnDestroyButNotQuit ();
		} else {
			OnQuit ();
		}
	}
}
