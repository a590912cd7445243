/*
 * A warning icon on the canvas that follows the screen position of its target, an approaching
 * fire skeleton. The skeleton destroys the icon when it attacks, dies or escapes.
 */
using UnityEngine;

public class WarningIconBehaviour : MonoBehaviour
{
    public GameObject followingTarget;
    public Camera mainCamera;

    private void Update()
    {
        if (this.followingTarget == null)
        {
            return;
        }

        // Screen pixels divided by the canvas scale factor give canvas units.
        this.GetComponent<RectTransform>().anchoredPosition = this.mainCamera.WorldToScreenPoint(this.followingTarget.transform.position) / MainCanvas.Instance.ScaleFactor;
    }
}
