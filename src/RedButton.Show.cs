/*
 * The show half of RedButton: OnEnable starts ShowCoroutine, which plays the show sound and flies
 * the button, growing from nothing, from the screen point of the unit that carried the reward to
 * its resting place at originalPosition over half a second.
 */
using System.Collections;
using UnityEngine;

public partial class RedButton
{
    IEnumerator ShowCoroutine()
    {
        canvasAudioSource.PlayOneShot(onShowSound);
        Vector3 startPosition = GameManager.Instance.mainCamera.WorldToScreenPoint(animateFromWorldPosition);

        float duration = 0.5f;
        float startTime = Time.time;
        while (Time.time < startTime + duration)
        {
            float t = Helper.EasyOut(Time.time - startTime, duration, 0, 1);
            transform.position = Vector3.Lerp(startPosition, originalPosition, t);
            transform.localScale = new Vector3(t, t, t);
            yield return null;
        }

        transform.position = originalPosition;
        transform.localScale = Vector3.one;
        currentShowCoroutine = null;
    }
}
