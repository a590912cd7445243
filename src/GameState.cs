/*
 * Base for the round states: a name the machine uses to find each state, Enter and Exit hooks, and
 * shared menu animations. Exit calls its callback at once by default; overrides that animate call
 * the base version once they finish. Both animations last 0.3 seconds on unscaled time, so they
 * still run while timeScale is 0.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


 abstract class GameState
{
    public abstract string GetName();

    virtual public void Enter(GameStateMachine stateMachine)
    {
    }

    virtual public void Exit(GameStateMachine stateMachine, Action completionCallback)
    {
        if (completionCallback != null)
        {
            completionCallback();
        }
    }

    protected static IEnumerator HideMenuCoroutine(GameObject menu, Action completion = null)
    {
        // A null menu ends the coroutine at once without calling completion.
        if (menu == null)
        {
            yield break;
        }

        Vector3 originalScale = menu.transform.localScale;
        float startTime = Time.unscaledTime; 
        float scale = 0f;
        float duration = 0.3f;
        while (Time.unscaledTime - startTime < duration)
        {
            scale = Helper.EasyInOut(Time.unscaledTime - startTime, duration, 0f, 1f);
            // Scale falls from the original size to zero before the object is destroyed.
            menu.transform.localScale = originalScale*(1f - scale);
            yield return null;
        }

        UnityEngine.Object.Destroy(menu);

        completion?.Invoke();
    }

    protected static IEnumerator ShowMenuCoroutine(GameObject menu, Action completionCallback)
    {
        if (menu == null)
        {
            // Because this sits inside an iterator, it throws when the coroutine first runs, not
            // when it is created.
            throw new ArgumentNullException("menu");
        }

        float startTime = Time.unscaledTime;
        float duration = 0.3f;

        Vector3 startPosition = new Vector3(0f, -Screen.height, 0f);
        Vector3 endPosition = Vector3.zero;

        while (Time.unscaledTime < startTime + duration)
        {
            float progress = Helper.EasyOut(Time.unscaledTime - startTime, duration, 0f, 1f);
            menu.transform.localPosition = new Vector3
                                           {
                                               x = startPosition.x,
                                               y = (1 - progress)*(startPosition.y - endPosition.y),
                                               z = startPosition.z
                                           };
            yield return null;
        }

        completionCallback?.Invoke();
    }
}
