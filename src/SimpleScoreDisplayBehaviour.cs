/*
 * Shows a floating score label. Display sets the text and starts a one-second animation that
 * raises the label 3 units while switching between the two flash colors every flashColorInterval,
 * then destroys this whole object. The animation runs on scaled time, so it freezes while the game
 * is paused.
 */
using UnityEngine;
using System.Collections;

public class SimpleScoreDisplayBehaviour : MonoBehaviour
{
    public GameObject scoreAmountLabel;
    public Color flashingColor1 = Color.red;
    public Color flashingColor2 = Color.yellow;
    public float flashColorInterval = 0.1f;

    public void Display(string amount, Vector3 location)
    {
        scoreAmountLabel.SetActive(true);

        var textMesh = scoreAmountLabel.GetComponent<TextMesh>();
        textMesh.text = amount;
        textMesh.color = flashingColor1;
        StartCoroutine(Animation());
    }

    IEnumerator Animation()
    {
    

        const float duration = 1.0f;
        var startTime = Time.time;

        var endTime = startTime + duration;
        var lastColorFlipTime = Time.time;


        // Amount to move up in world space
        var moveUpDist = 3f;
        var textMesh = scoreAmountLabel.GetComponent<TextMesh>();

        var isUsingColor1 = true;
        
        while (Time.time < endTime)
        {

            // How much time has passed since biginning of animation (as a 0-1 value)
            var progress = (Time.time - startTime)/duration;

            // How much we should move up by
            var deltaUp = progress*moveUpDist;
            // Position is set relative to the parent, so x and z stay at 0 while height grows
            // linearly with progress.
            scoreAmountLabel.transform.localPosition = new Vector3(0, deltaUp, 0);


            // Time to switch colors?
            if (Time.time - lastColorFlipTime >= flashColorInterval)
            {
                textMesh.color = isUsingColor1 ? flashingColor2 : flashingColor1;
                isUsingColor1 = !isUsingColor1;
                lastColorFlipTime = Time.time;
            }

            yield return null;
        }

        Destroy(gameObject);
    }
}
