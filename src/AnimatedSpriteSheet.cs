/*
 * Cycles an Image through a sprite array on unscaled time, advancing one frame every duration
 * seconds, so it keeps animating while the game is paused.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AnimatedSpriteSheet : MonoBehaviour {
	public Sprite[] sprites;
	[Range(0.0f, 0.5f)]
	public float duration = 0.1f;
	private int currentSpriteIndex = 0;
	private Image imageComponent = null;
	/// <summary>
	/// Starts far in the past, so the first Update advances at once.
	/// </summary>
	private float lastSpriteChange = -100;

	private void Start() {
		imageComponent = GetComponent<Image>();
	}

	private void Update() {
		if (Time.unscaledTime - lastSpriteChange > duration) {
			lastSpriteChange = Time.unscaledTime;

			if (sprites.Length <= 1) return;

			currentSpriteIndex++;
			if (currentSpriteIndex >= sprites.Length) {
				currentSpriteIndex = 0;
			}

			imageComponent.sprite = sprites[currentSpriteIndex];
		}
	}
}
