/*
 * Runs a player's pulse attack: DoPulse starts one expanding, fading sphere unless one is already
 * running. While its collider is enabled, any other player entering it takes the current power as
 * damage. Power falls as the pulse grows, so late contact hurts less.
 */
using UnityEngine;
using System.Collections;

public class PulseShield : MonoBehaviour 
{
	public AnimationCurve anim;
	private IEnumerator crtPulse;

	private Player parentPlayer;
	private float currPower;
	public float power = 10;
	public float pulseSize = 4;
	public float pulseDuration = 2.5f;

	void Start() 
	{
		// The shield is a child of its player; the parent's Player marks whom not to hit, and its
		// colour is copied.
		parentPlayer = transform.parent.GetComponent<Player>();
		transform.GetComponent<Renderer>().material.color = transform.parent.GetComponent<Renderer>().material.color;
	}
		
	void OnTriggerEnter(Collider other) 
	{
		if (other.tag == "Player")
		{
			Player otherPlayer = other.GetComponent<Player>();

			if (otherPlayer != parentPlayer)
			{
				otherPlayer.GetHit(currPower);
			}
		}
	}

	public void DoPulse()
	{				
		if (crtPulse == null)
		{
			crtPulse = Pulse();
			StartCoroutine(crtPulse);
			GameManager.instance.PlaySound(GameManager.Sounds.pulsebomb);
		}
	}

	private IEnumerator Pulse()
	{
		transform.GetComponent<Renderer>().enabled = true;
		transform.GetComponent<SphereCollider>().enabled = true;

		Vector3 startScale = Vector3.one * 0.6f;
		Vector3 endScale = Vector3.one * pulseSize;

		Renderer renderer = transform.GetComponent<Renderer>();

		Color startColor = renderer.material.color;
		startColor.a = 0.7f;

		Color endColor = startColor;
		endColor.a = 0;

		float t = 0;
		while(t < 1)
		{
			t += Time.deltaTime / pulseDuration;
			transform.localScale = Vector3.Lerp(startScale, endScale, anim.Evaluate(t));
			renderer.material.color = Color.Lerp(startColor, endColor, t);

			// Damage decays linearly: with power 10, contact at t = 0.4, which is 1 s into a 2.5 s
			// pulse, deals 6.
			currPower = power * (1 - t);

			yield return null;
		}

		transform.localScale = startScale;
		transform.GetComponent<Renderer>().enabled = false;
		transform.GetComponent<SphereCollider>().enabled = false;

		renderer.material.color = startColor;

		crtPulse = null;
	}
}
