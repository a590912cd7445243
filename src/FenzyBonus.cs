/*
 * Runs a timed party bonus triggered by a killed enemy. For 10 seconds it plays special music,
 * sets off a door explosion and disco lights, and a disco ball taken from the enemy rises and
 * dances. IsActivated ends with the music, while the triple-shot flag stays on 1.5 seconds longer.
 * BonusManager then hears that the bonus was performed. GameReseted clears both flags and stops
 * every coroutine on this object.
 */
using System.Collections;
using UnityEngine;

public class FenzyBonus : MonoBehaviour {

	private static FenzyBonus _instance;

	private bool _isActivated;
	private bool _isTrippleShotActivated;

	public static FenzyBonus Instance {
		get {
			if (_instance == null) {
				_instance = GameObject.Find("FenzyBonus").GetComponent<FenzyBonus>();
			}
			return _instance;
		}
	}

	public bool IsActivated => _isActivated;

	public bool IsTrippleShotActivated => _isTrippleShotActivated;

	public void Activate(EnemyBehaviour sender)
    {
		StartCoroutine(ActivateCoroutine(sender));
		// The disco ball is found by this path under the enemy and must exist there.
		StartCoroutine(AnimateDiscoballCoroutine(sender.transform.Find("UpperArm.L/Discoball").gameObject));
    }

	public void GameReseted()
    {
		_isActivated = false;
		_isTrippleShotActivated = false;
		// Stopping the coroutines also skips BonusPerformed for a bonus that was cut short.
		StopAllCoroutines();
    }

	private IEnumerator ActivateCoroutine(EnemyBehaviour sender)
    {
		_isActivated = true;
		_isTrippleShotActivated = true;

		var duration = 10.0f;
		GameManager.Instance.PlaySpecialMusic(1);
		LevelEffectManager.Instance.DoorExplosion(15, false);
		LevelEffectManager.Instance.Disco(Color.red, Color.green, Color.blue, duration);

		yield return new WaitForSeconds(duration);

		GameManager.Instance.PlayNormalMusic();
		_isActivated = false;

		yield return new WaitForSeconds(1.5f);

		_isTrippleShotActivated = false;
		BonusManager.Instance.BonusPerformed();
    }

	private IEnumerator AnimateDiscoballCoroutine(GameObject discoball)
    {
		// Detaching keeps the ball where it is while the enemy's body falls and fades.
		discoball.transform.parent = null;
		ObjectManager.Instance.ObjectCreated(discoball);
		float startTime = Time.time;
		var duration = 0.25f;
        float endTime = startTime + duration;
        Vector3 orig = discoball.transform.position;
        while (Time.time < endTime)
        {
            // Eases the ball up 7 units over 0.25 s before it starts dancing.
            float t = Helper.EasyOut(Time.time - startTime, duration, 0, 1);
            discoball.transform.position = Vector3.Lerp(orig, orig + new Vector3(0, 7, 0), t);
            yield return null;
        }

        discoball.GetComponent<Discoball>().IsDancing = true;

		yield return new WaitForSeconds(10);

		discoball.GetComponent<Discoball>().Kill();
    }
}
