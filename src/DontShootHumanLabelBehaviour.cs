/*
 * The "don't shoot humans" label shown over the first human of the game. It follows its target
 * on the canvas and hides itself once the target is gone or dead.
 */
using UnityEngine;

public class DontShootHumanLabelBehaviour : MonoBehaviour
{
    public GameCharacter FollowingTarget { get; set; }

    private void Update()
    {
        if (this.FollowingTarget == null || this.FollowingTarget.IsDead)
        {
            this.gameObject.SetActive(false);
            return;
        }

        // Screen pixels divided by the canvas scale factor give canvas units.
        this.GetComponent<RectTransform>().anchoredPosition = MainCamera.Instance.WorldToScreenPoint(this.FollowingTarget.transform.position) / MainCanvas.Instance.ScaleFactor;
    }
}
