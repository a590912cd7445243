/*
 * Draws a jittering line between two objects, with a particle effect that follows the target,
 * either for a set time or until released. Blast stores the endpoints and the end time. Update
 * rebuilds the ten vertices every frame with random offsets, scaled by a curve that is zero at
 * both ends. Release stops drawing and returns the object to the manager that assigned itself.
 */
using UnityEngine;

public class ElectricLineAnimator : MonoBehaviour
{
	private const int vertextCount = 10;
	private const float bounceMargin = 5.0f;

	private LineRenderer lineRendererComponent;
	private GameObject fromGameObject;
	private GameObject toGameObject;
	private AnimationCurve curve;
	private ParticleSystem particleSystemComponent;
	private bool blasting;
	private float blastUntil;

	public ElectricLineManager manager;

	public void Blast(GameObject fromGameObject, GameObject toGameObject, float duration)
	{
		blasting = true;
		// A duration of zero or less stores 0, which Update treats as no time limit; the line then
		// lasts until an endpoint is destroyed or Release is called.
		this.blastUntil = duration > 0.0f ? Time.time + duration : 0.0f;
		this.fromGameObject = fromGameObject;
		this.toGameObject = toGameObject;
		var particleSystemObject = this.transform.Find("ParticleSystem").gameObject;
		var particleSystem = particleSystemObject.GetComponent<ParticleSystem>();
		particleSystem.transform.position = toGameObject.transform.position;
		particleSystem.Play();
		this.particleSystemComponent = particleSystem;
	}

	private void Start()
    {
		lineRendererComponent = GetComponent<LineRenderer>();
		lineRendererComponent.SetVertexCount(vertextCount);
		curve = new AnimationCurve();
		curve.AddKey(0.0f, 0.0f);
		curve.AddKey(0.5f, 0.5f);
		// The offset scale rises from 0 at the ends to 0.5 in the middle, so middle vertices move
		// at most ±2.5 on each axis.
		curve.AddKey(1.0f, 0.0f);
	}

    private void Update()
    {
		if (!blasting)
        {
			return;
        }

		// Destroyed endpoints compare equal to null, which also ends the effect.
		if ((blastUntil != 0.0f && Time.time > blastUntil)
            || toGameObject == null || fromGameObject == null)
        {
			Release();
			return;
        }

		particleSystemComponent.transform.position = toGameObject.transform.position;

		var fromPos = this.fromGameObject.transform.position + new Vector3(0, bounceMargin, 0);
		var toPos = toGameObject.transform.position + new Vector3(0, bounceMargin, 0);

		for (int i = 0; i < vertextCount; i++)
        {
			// t runs i/9, so vertex 0 lies exactly on the source and vertex 9 exactly on the
			// target.
			var t = (float)i / (vertextCount - 1);
			var orig = Vector3.Lerp(fromPos, toPos, t);
			var randomBounce = new Vector3(UnityEngine.Random.Range(-bounceMargin, bounceMargin)
				, UnityEngine.Random.Range(-bounceMargin, bounceMargin),
                UnityEngine.Random.Range(-bounceMargin, bounceMargin));
			var factor = curve.Evaluate(t);
			lineRendererComponent.SetPosition(i, orig + randomBounce * factor);
        }
    }

	public void Release()
    {
		blasting = false;
		blastUntil = 0.0f;
		// Needs manager set, which GetElectricLine does.
		manager.ReleaseElectricLine(gameObject);
    }
}
