/*
 * Turns game events into score and feedback. Events handled are NPC deaths, escapes, missed arrows
 * and explosions. Every score change goes through ModifyScore to SetScore, which also updates the
 * label. Monster arrow kills pass through CheckCombo, whose counter and last-hit time decide the
 * combo tier and its effects. Human deaths cost a penalty that grows each time. Three monster
 * escapes end the game. GameReseted restores all this state for a new round.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


[RequireComponent (typeof (AudioSource))]
[RequireComponent (typeof (GameManager))]
public class ScoreManager: MonoBehaviour
{
	const float comboMaxDwellTimeEasy = 1.3f;
	const float comboMaxDwellTime = 1f;
	/// <summary>
	/// Monster escapes this round; reaching 3 ends the game.
	/// </summary>
	int currentLevelEscapeCount = 0;

	int peopleRescued = 0;

	/// <summary>
	/// -1 together with a zero counter means no combo is in progress.
	/// </summary>
	float lastHitTime = -1;
	float continuousHitTimes = 0f;
	/// <summary>
	/// Penalty for the next human death; it grows by 5 after each use.
	/// </summary>
	int currentHumanDeductScore = 5;

	static ScoreManager _instance;
	public static ScoreManager Instance
	{
		get
		{
			if (_instance == null)
			{
				// Found once by GameObject name, then cached.
				_instance = GameObject.Find("ScoreManager").GetComponent<ScoreManager>();
			}
			return _instance;
		}

	}
	
	public int currentScore = 0;
	public int longDistanceShotCount = 0;
	public GameObject scoreLabel;
	public Camera mainCamera;
	public Transform cameraOriginalPosition;
	public GameObject levelMesh;

	public GameObject simpleScoreDisplayPrefab, comboScoreDisplayPrefab;
	public GameObject canvas;
	public AudioClip wrongBuzzerAudioClip, scoreDingAudioClip, scoreDingPitchedAudioClip, doubleAlarmSound, combo3AudioClip, comboX4AudioClip, comboX5AudioClip, comboX6Spark, comboX6AudioClip;
	public AudioSource audioSourceComponent;
	
	public Color escapeFlashColor, comboX4FlashLevelColor, comboX4TextColor, comboX4TextFlashColor
		, comboX5FlashLevelColor, comboX5TextColor,
		comboX5TextFlashColor, 
		comboX6LevelFlashColor1, comboX6LevelFlashColor2,
		comboX6TextColor,
		comboX6TextFlashColor;
	public GameObject comboX6StormPrefab;

	public GameObject leftExitWayPoint, rightExitWayPoint;

	public ExplosionParticleSystemManager explosionParticleSystemManager;
	public NpcManager npcManager;
	public AudioClip explosionAudioClip;

	public GameObject warningAnchorForUI;

	public void GameReseted()
	{
		this.longDistanceShotCount = 0;
		this.currentScore = 0;
		this.currentLevelEscapeCount = 0;
		this.continuousHitTimes = 0;
		this.lastHitTime = -1;
		this.peopleRescued = 0;
		this.currentHumanDeductScore = 5;
		this.SetScore(0);
	}
	
	public void NpcStartedDying(GameCharacter npc, KillType killType, GameObject killer = null)
	{
		if(npc.isHuman)
		{
			int deductAmount;
			// Deaths caused by an object carrying KillOnCollision cost nothing.
			if (killer != null && killer.GetComponent<KillOnCollision>() != null)
			{
				deductAmount = 0;
			}
			else
			{
				// Called only once because it also raises the next penalty. The first human costs
				// -5, the second -10, the third -15.
				deductAmount = CalcualteScore(-1);
			}
			// A zero deduction, either from the branch above or while FenzyBonus is active, shows
			// nothing and leaves the combo running.
			if (deductAmount != 0)
			{
				Display3DScoreWithSound(false, deductAmount
			        , npc.transform.position);				
				this.ModifyScore(deductAmount);
				this.ClearComboRegistry();
			}
		}
		else
		{
			if (killType == KillType.ByArrow)
			{
				float distanceBetweenArrowAndHero = (npc.transform.position - GameManager.Instance.hero.transform.position).magnitude;
				// This is a 3D distance from the hero, so height difference counts too.
				if (distanceBetweenArrowAndHero > 60f)
				{
					this.longDistanceShotCount++;
				}

				ComboType combo = this.CheckCombo();

				if (combo == ComboType.Combo6x)
				{
					// The score is added now, while the visuals and the area kill run over the
					// next few frames in the coroutine.
					this.ModifyScore(CalcualteScore(6));
					StartCoroutine(PerfectComboCoroutine(npc.gameObject));
				}
				else if (combo == ComboType.Combo5x)
				{
					DisplayFlashingUIText("Combo X5", CalcualteScore(5), npc.transform.position, comboX5TextColor, comboX5TextFlashColor, 38);
					this.ModifyScore(CalcualteScore(5));

					LevelEffectManager.Instance.Vibrate(false, 1f, 1f);
					LevelEffectManager.Instance.FlashLevel(comboX5FlashLevelColor, 1f);
					audioSourceComponent.PlayOneShot(comboX5AudioClip, .75f);
					explosionParticleSystemManager.PlayExplosion(npc.transform.position + new Vector3(0, 2, 0), 20, 70, false);
					// Besides scoring, a fifth chained kill blasts every monster within 15 units.
					npcManager.KillMonstersWithinRadius(npc.transform.position, 15f, KillType.ByComboExplosion);
				}
				else if (combo == ComboType.Combo4x)
				{
					DisplayFlashingUIText("Combo X4", CalcualteScore(4), npc.transform.position, comboX4TextColor, comboX4TextFlashColor, 32);
				    this.ModifyScore(CalcualteScore(4));
					LevelEffectManager.Instance.Vibrate(false, .5f, .5f);
					LevelEffectManager.Instance.FlashLevel(comboX4FlashLevelColor, 1f);
					audioSourceComponent.PlayOneShot(comboX4AudioClip, .5f);
				}
				else if (combo == ComboType.Combo3x)
				{
					DisplayFlashingUIText("Combo", CalcualteScore(3), npc.transform.position);
					this.ModifyScore(CalcualteScore(3));
					audioSourceComponent.PlayOneShot(combo3AudioClip, .8f);
				}
				else
				{
					// A Combo2x kill earns 2, a single kill earns 1, and both popups appear 0.3 s
					// later.
					int amount = combo == ComboType.Combo2x ? this.CalcualteScore(2) : CalcualteScore(1);
					this.Display3DScoreWithSound(
						combo == ComboType.Combo2x,
						amount,
                        npc.transform.position,
						.3f,
        				combo == ComboType.Combo2x ? "+" + amount.ToString() + "\nCombo" : null);
				    this.ModifyScore(amount);
				}
			}
			else
			{
				// Kills not made by an arrow earn 1 and neither advance nor reset the combo.
				this.ModifyScore(CalcualteScore(1));
				DisplayFlashingUIText(String.Empty, CalcualteScore(1), npc.transform.position);
			}
		}
	}

	public void NpcStartedEscaping(GameCharacter sender)
	{
	}

	public void NpcEscaped(bool isHuman, Vector3 position)
	{
		// Escapes after the hero has died are ignored.
		if (GameManager.Instance.hero != null 
		    && GameManager.Instance.hero.IsDead)
		{
			return;
		}
		
		float distanceToLeftExitWayPoint = (leftExitWayPoint.transform.position - position).magnitude;
		float distanceToRightExitWayPoint = (rightExitWayPoint.transform.position - position).magnitude;
		
		// The nearer of the two exit waypoints is where the rescue popup appears.
		Vector3 gateLocation = distanceToLeftExitWayPoint < distanceToRightExitWayPoint
			? leftExitWayPoint.transform.position : rightExitWayPoint.transform.position;

		if (isHuman)
		{
			OnHumanEscaped(gateLocation);
		}
		else if (!GameManager.Instance.testMode)
		{
			this.currentLevelEscapeCount++;
			
			LevelEffectManager.Instance.FlashLevel (escapeFlashColor, 1f);
			LevelEffectManager.Instance.Vibrate(true, 1f, 1f);
            audioSourceComponent.PlayOneShot (doubleAlarmSound);
			DisplayFlashingUIText(currentLevelEscapeCount.ToString() + "/3\nEscaped", warningAnchorForUI.transform.position, Color.red, Color.black, 26);
			// The game does not end in performance-testing mode, and it is not ended twice if
			// already in the GameOver state.
			if (MyApplication.IsTestingPerformanceMode == false && this.currentLevelEscapeCount >= 3
                && GameManager.Instance.StateMachine.CurrentState.GetName() != "GameOver")
			{
				GameManager.Instance.EndGame();
			}
        }
    }
	
	public void ArrowFired(GameObject arrow)
	{
	}

	public void ArrowMissed(GameObject arrow)
	{
		// A miss breaks any running combo.
		this.ClearComboRegistry();
	}

	public void Explosed(GameObject source, Vector3 position)
    {
        LevelEffectManager.Instance.FlashLevel(Color.red, 1f);
        audioSourceComponent.PlayOneShot(explosionAudioClip, .75f);
        explosionParticleSystemManager.PlayExplosion(position + new Vector3(0, 2, 0), 30, 100, true);

        int explosionRadius = 15;
        // Monsters within 15 units die.
        npcManager.KillMonstersWithinRadius(position, explosionRadius, KillType.ByExplosion);
        
        float distanceFromExplosion = (GameManager.Instance.hero.transform.position - position).magnitude;
        Vector3 toHero = (GameManager.Instance.hero.transform.position - position).normalized;
        toHero.y = 0;
        
        // The hero is also killed when it is within the same radius, unless in test mode.
        if (distanceFromExplosion <= explosionRadius && !GameManager.Instance.testMode)
        {
	        LevelEffectManager.Instance.Vibrate(true, 1f, 1f);
            GameManager.Instance.hero.GetComponent<Hero>().Kill();
        }
    }

    private void OnHumanEscaped(Vector3 gateLocation)
	{
		// A human reaching an exit earns 2 and counts as rescued.
		this.peopleRescued++;
		Display3DScoreWithSound(true, 2, gateLocation);
		this.ModifyScore(2);
	}

	public FinalScore CalculateFinalScore()
	{
		int scoreForOneBonus = 1;
		
		return new FinalScore()
		{
			TotalTime = TimeSpan.FromSeconds(Time.time - GameManager.Instance.gameClockStartTime),
			Score = this.currentScore,
			ScoreForOneBonus = scoreForOneBonus,
			LongDistanceShotCount = this.longDistanceShotCount,
			TotalScore = this.currentScore + (this.longDistanceShotCount * scoreForOneBonus),
			PeopleRescued = this.peopleRescued
		};
	}

	void ClearComboRegistry()
	{
		this.continuousHitTimes = 0;
		this.lastHitTime = -1;
	}

	void ModifyScore(int amount)
	{
		this.SetScore(this.currentScore + amount);
	}

	void SetScore(int amount)
	{
		this.currentScore = amount;
		Text scoreLabelTextComponent = scoreLabel.GetComponent<Text>();
		scoreLabelTextComponent.text = this.currentScore.ToString();

		// A negative score shows in red.
		if (this.currentScore < 0)
		{
			scoreLabelTextComponent.color = Color.red;
		}
		else
		{
			scoreLabelTextComponent.color = new Color(0f, 0.95686275f, 1f, 1f);
		}
	}

	ComboType CheckCombo()
	{
		// Before the third hit the window is 1.3 s; after that it is 1 s. Kills at t=0, 1.2 and
		// 2.1 count 1, 2 and 3 (Combo2x, then Combo3x). A kill at 3.2 comes 1.1 s later, past the
		// 1 s window, so the count resets to 1 and there is no combo.
		float maxDwellTime = continuousHitTimes <= 2 ? comboMaxDwellTimeEasy : comboMaxDwellTime;
		if (Time.time - this.lastHitTime > maxDwellTime)
		{
			this.continuousHitTimes = 0;
		}
		
		this.continuousHitTimes++;
		this.lastHitTime = Time.time;

		if (this.continuousHitTimes >= 6)
		{
			// After a Combo6x the count restarts at 1, so the next quick kill is Combo2x again.
			continuousHitTimes = 1;
			return ComboType.Combo6x;
		}
		else if (this.continuousHitTimes >= 5)
		{
			return ComboType.Combo5x;
		}
		else if (this.continuousHitTimes >= 4)
		{
			return ComboType.Combo4x;
		}
		else if (this.continuousHitTimes >= 3)
		{
			return ComboType.Combo3x;
		}
		else if (this.continuousHitTimes >= 2)
		{
			return ComboType.Combo2x;
		}
		
		return ComboType.None;
	}

	void Display3DScoreWithSound(bool highPitchSound, int amount, Vector3 location, float delaySeconds, string text = null)
	{
		if (delaySeconds <= 0f)
		{
			// The delayed overload needs a positive delay; immediate display uses the overload
			// without delaySeconds.
			throw new ArgumentException("delaySeconds argument cannot be less than or equal to 0");
		}
		
		this.StartCoroutine(this.Display3DScoreWithSoundCoroutine(highPitchSound, amount, location, delaySeconds, text));
	}
	
	IEnumerator Display3DScoreWithSoundCoroutine(bool highPitchSound, int amount, Vector3 location, float delaySeconds, string text = null)
	{
		yield return new WaitForSeconds(delaySeconds);
		this.Display3DScoreWithSound(highPitchSound, amount, location, text);
	}

	void Display3DScoreWithSound(bool highPitchSound, int amount, Vector3 location, string text = null)
	{
		// A negative amount gets a red flash, the buzzer and vibration; a positive one gets a
		// ding; zero shows nothing.
		if (amount < 0)
		{
			LevelEffectManager.Instance.FlashLevel (Color.red, 1f);
			this.PlayWrongBuzzerSound();
			this.Display3DScore(amount, location, text);
			LevelEffectManager.Instance.Vibrate(true, 1f, 1f);
		}
		else if (amount > 0)
		{
			this.Display3DScore(amount, location, text);
			this.PlayDingSound(highPitchSound);
		}
	}
	
	void Display3DScore(int amount, Vector3 location, string text = null)
	{
		if (text == null)
		{
			text = amount.ToString();
		}
		
		Color flashingColor1 = Color.green;
		Color flashingColor2 = Color.cyan;
		
		if (amount > 0)
		{
			// Only the bare amount gets a plus sign; a custom label is shown as given.
			text = text == amount.ToString() ? "+" + text : text;
		}
		else
		{
			flashingColor1 = Color.red;
			flashingColor2 = Color.yellow; 
		}
		
		Display3DText(text, location, flashingColor1, flashingColor2);
	}
	
	void Display3DText(string text, Vector3 location, Color flashingColor1, Color flashingColor2)
	{
		// A new popup object is instantiated every time; it is not drawn from a pool.
		GameObject instace = Instantiate(simpleScoreDisplayPrefab, location, Quaternion.identity);
		SimpleScoreDisplayBehaviour displayInstace = instace.GetComponent<SimpleScoreDisplayBehaviour>();
		displayInstace.flashingColor1 = flashingColor1;
		displayInstace.flashingColor2 = flashingColor2;
		displayInstace.Display(text, location);
	}
	
	void PlayDingSound(bool withHigherPitch = false)
	{
		audioSourceComponent.PlayOneShot(withHigherPitch ? this.scoreDingPitchedAudioClip : this.scoreDingAudioClip, withHigherPitch ? .75f : .5f);
	}
	
	void PlayWrongBuzzerSound()
	{
		audioSourceComponent.PlayOneShot(this.wrongBuzzerAudioClip);
	}
	
	IEnumerator PerfectComboCoroutine(GameObject npc)
	{
		Vector3 away = new Vector3(1000, 1000, 1000);
		Renderer levelRenderer = levelMesh.GetComponent<Renderer>();
		
		GameObject stormInst = Instantiate(comboX6StormPrefab);
		stormInst.transform.position = away;
		audioSourceComponent.PlayOneShot(comboX6Spark, 1.3f);
		// Six 0.05 s steps, about 0.3 s in all. The storm alternates between the NPC and a
		// far-away point, and the level colour alternates too unless FenzyBonus is active.
		for (int i = 0; i < 6; i++)
		{
			if (i % 2 == 0)
			{
				stormInst.transform.position = npc.transform.position;
				if (FenzyBonus.Instance.IsActivated == false)
				{
					levelRenderer.material.color = comboX6LevelFlashColor1;
				}
			}
			else
			{
				stormInst.transform.position = away;
				if (FenzyBonus.Instance.IsActivated == false)
				{
					levelRenderer.material.color = comboX6LevelFlashColor2;
				}
			}
			yield return new WaitForSeconds(.05f);
		}
		// Restores the base level colour after the flashing.
		levelRenderer.material.color = LevelEffectManager.Instance.LevelColor;

		Time.timeScale = 1f;
		
		DisplayFlashingUIText("PERFECT", CalcualteScore(6), npc.transform.position, comboX6TextColor, comboX6TextFlashColor, 45);
		LevelEffectManager.Instance.Vibrate(false, 1f, 1f);
		LevelEffectManager.Instance.FlashLevel(comboX6LevelFlashColor1, 1f);
		audioSourceComponent.PlayOneShot(comboX6AudioClip, 1f);
		explosionParticleSystemManager.PlayExplosion(npc.transform.position + new Vector3(0, 2, 0), 40, 100, false);
		ElectricParticleSystemManager.Instance.Blast(npc.transform.position, 15);
		// The finishing blast kills monsters within 22 units, a wider radius than the Combo X5
		// blast.
		npcManager.KillMonstersWithinRadius(npc.transform.position, 22f, KillType.ByComboExplosion);        
        Destroy(stormInst);
	}

	void DisplayFlashingUIText(string comboName, float amount, Vector3 location)
	{
		// The popup is taken from the ComboScoreDisplayBehaviourManager pool.
		ComboScoreDisplayBehaviour combo = ComboScoreDisplayBehaviourManager.Instance.Get();
		
        combo.mainCamera = mainCamera;
        combo.transform.SetParent(MainCanvas.Instance.MainContentLayer.transform);
		// SetParent keeps the world scale by default, so the local scale is reset to one after
		// reparenting.
		combo.transform.localScale = Vector3.one;
        combo.color = Color.green;
        combo.flashColor = Color.cyan;
		combo.gameObject.GetComponent<Text>().fontSize = 27;
		// The label reads the combo name, then "+amount" on a second line.
		combo.Show(location, comboName + "\n+" + amount.ToString());
	}
	
	void DisplayFlashingUIText(string comboName, float amount, Vector3 location, Color color1, Color color2, int fontSize)
	{
		ComboScoreDisplayBehaviour combo = ComboScoreDisplayBehaviourManager.Instance.Get();
		
        combo.mainCamera = mainCamera;
        combo.transform.SetParent(MainCanvas.Instance.MainContentLayer.transform);
		combo.transform.localScale = Vector3.one;
        combo.color = color1;
        combo.flashColor = color2;
		combo.gameObject.GetComponent<Text>().fontSize = fontSize;
		combo.Show(location, comboName + "\n+" + amount.ToString());
	}

	/// <summary>
	/// This overload shows the text as given, with no amount appended.
	/// </summary>
	void DisplayFlashingUIText(string text, Vector3 location, Color color1, Color color2, int fontSize)
	{
		ComboScoreDisplayBehaviour combo = ComboScoreDisplayBehaviourManager.Instance.Get();
		
        combo.mainCamera = mainCamera;
        combo.transform.SetParent(MainCanvas.Instance.MainContentLayer.transform);
		combo.transform.localScale = Vector3.one;
        combo.color = color1;
        combo.flashColor = color2;
		combo.gameObject.GetComponent<Text>().fontSize = fontSize;
		combo.Show(location, text);
	}

	int CalcualteScore(int level)
	{
		// Levels 1 to 6 map to 1, 2, 3, 5, 7 and 10 points. Any other level except -1 gives 0.
		float totalScore = 0f;

		if(level == -1) // human miss
		{
			// While FenzyBonus is active a human death costs 0, and the penalty does not grow.
			if (!FenzyBonus.Instance.IsActivated)			
			{
				totalScore = -this.currentHumanDeductScore;
				this.currentHumanDeductScore += 5;
			}
		}
		else if (level == 1) // npc hit
		{
			totalScore = 1f; 
		}
		else if (level == 2)
		{
			totalScore = 2f;
		}
		else if (level == 3)
		{
			totalScore = 3f;
		}
		else if (level == 4)
		{
			totalScore = 5f;
			
		}
		else if (level == 5)
		{
			totalScore = 7f;
			
		}
		else if (level == 6)
		{
			totalScore = 10f;
			
		}
		
		return Mathf.RoundToInt(totalScore);
	}
}
