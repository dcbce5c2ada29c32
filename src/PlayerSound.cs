/*
 * Plays rolling and impact sounds for the ball and starts the third AudioSource as music after one
 * second. Contact keeps canPlay true; once contact ends, Update counts frames and silences the
 * sounds after more than ten.
 */
using UnityEngine;

public class PlayerSound : MonoBehaviour {

	private AudioSource rollingSound;
	private AudioSource impactSound;
	private float deltaCollisionTime;
	/// <summary>
	/// коэффициент модификации высоты звука
	/// </summary>
	public float coef = 2;
	private bool canPlay;
	private bool collisionExit;
	private float prevMagnitude;

	void Start ()
	{
		AudioSource[] src = GetComponents<AudioSource>();
		rollingSound = src[0];
		impactSound = src[1];
		AudioSource music = src[2];
		music.PlayDelayed(1);
	}

	void Update ()
	{
		float speedDrop = prevMagnitude - rigidbody.velocity.magnitude;
		prevMagnitude = rigidbody.velocity.magnitude;
		if (collisionExit) {
			deltaCollisionTime++;
		}
		if (deltaCollisionTime > 10) {
			canPlay = false;
		}
		// Impact volume is 0.1 per unit of speed lost in one frame: a drop of 5 gives 0.5.
		if (speedDrop > 1 && canPlay && !impactSound.isPlaying) {
			impactSound.volume = speedDrop * 0.1f;
			impactSound.Play();
		}
		if (rigidbody.velocity.magnitude > 0.1 && canPlay) {
			rollingSound.volume = 1;
			// Pitch rises with speed up to 1: speed 0.3 with coef 2 gives 0.6.
			float sPitch = rigidbody.velocity.magnitude * coef;
			if (sPitch < 1) {
				rollingSound.pitch = sPitch;
			} else {
				rollingSound.pitch = 1;
			}
		} else {
			rollingSound.volume = 0;
		}
	}

	void OnCollisionExit(Collision other)
	{
		collisionExit = true;
	}

	void OnCollisionStay(Collision other)
	{
		canPlay = true;
		deltaCollisionTime = 0;
		collisionExit = false;
	}
}
