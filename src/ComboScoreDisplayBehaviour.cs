/*
 * A combo score popup on the canvas. Show places its Text at the screen position of a world point
 * and, for one second, raises it while switching between color and flashColor, then returns it to
 * the ComboScoreDisplayBehaviourManager pool. It runs on unscaled time, so a popup shown as the
 * round ends does not stay frozen on screen.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ComboScoreDisplayBehaviour : MonoBehaviour
{
    private const float duration = 1f;
    private const float flashInterval = 0.1f;
    private const float riseDistance = 50f;

    public Camera mainCamera;
    public Color color;
    public Color flashColor;

    public void Show(Vector3 worldPosition, string text)
    {
        var textComponent = this.GetComponent<Text>();
        textComponent.text = text;
        textComponent.color = this.color;
        // Screen pixels divided by the canvas scale factor give canvas units.
        Vector2 startPosition = this.mainCamera.WorldToScreenPoint(worldPosition) / MainCanvas.Instance.ScaleFactor;
        this.GetComponent<RectTransform>().anchoredPosition = startPosition;
        this.StartCoroutine(this.ShowCoroutine(textComponent, startPosition));
    }

    private IEnumerator ShowCoroutine(Text textComponent, Vector2 startPosition)
    {
        var rectTransform = this.GetComponent<RectTransform>();
        var startTime = Time.unscaledTime;
        var lastFlipTime = startTime;
        var isFlashing = false;

        while (Time.unscaledTime - startTime < duration)
        {
            var progress = (Time.unscaledTime - startTime) / duration;
            rectTransform.anchoredPosition = new Vector2(startPosition.x, startPosition.y + progress * riseDistance);

            if (Time.unscaledTime - lastFlipTime >= flashInterval)
            {
                isFlashing = !isFlashing;
                textComponent.color = isFlashing ? this.flashColor : this.color;
                lastFlipTime = Time.unscaledTime;
            }

            yield return null;
        }

        ComboScoreDisplayBehaviourManager.Instance.Release(this.gameObject);
    }
}
