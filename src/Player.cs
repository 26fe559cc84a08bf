/*
 * Drives one player: reads either the keyboard or a numbered gamepad, turns presses into upward
 * and sideways forces on its rigidbody, and tracks hit points, the pulse pickup and the effects
 * that go with them. The Start coroutine waits for GameManager to initialise, subscribes to its
 * restart event and records the spawn position and scale that RestartPlayer later restores. Each
 * effect runs as a coroutine kept in a field, so a new one can stop or skip the running one.
 * Losing clears isInit, which stops input, and reports to GameManager.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Player : MonoBehaviour 
{
	public enum Controls 
	{
	    keyboard,
		xbox1,
		xbox2
	}

	public PulseShield pulseShield;
	public Image hitPointsBar;
	public Transform sprite;
	public Transform flame;
	public Transform ring;
	public Controls playerControls;

	/// <summary>
	/// Handles of running coroutines; null means that effect is idle, which the start and stop
	/// helpers test.
	/// </summary>
	private IEnumerator crtRotatePlayer;
	private IEnumerator crtPulseColor;
	private IEnumerator crtShrink;
	private IEnumerator crtCharacterStart;
	private IEnumerator crtTogglePulseDisplay;

	private bool isInit;
	private Rigidbody playerRigid;
	/// <summary>
	/// Real time the boost button was pressed, or 0 once released; the flame logic reads 0 as not
	/// boosting.
	/// </summary>
	private float constantTime;
	private float currHitPoints;
	private bool pulseAvailable;
	private Vector3 initialPosition;
	private Vector3 initialScale;
	/// <summary>
	/// Whether a sideways boost is held, kept so the flame stays lit while either boost is active.
	/// </summary>
	private bool rightButton;
	private bool leftButton;

	/// <summary>
	/// Set from the controls value: xbox1 gives 1 and xbox2 gives 2, which pick the Player1_ or
	/// Player2_ input names.
	/// </summary>
	private int playerNum = -1;

	public float hitPoints = 100;
	public float boosterForcePulse = 22;
	public float boosterForceConstant = 5;
	public float constantForceDelay = 0.5f;
	public float horizontalForce = 15;
	public float horizontalForcePulse = 10;
	public float rotateAngle = 20;

	public float wallDamage = 5;

	void OnEnable() 
	{
		if (GameManager.instance != null)
		{
			GameManager.instance.GameRestarter += RestartPlayer;
		}
	}

	void OnDisable() 
	{		
		GameManager.instance.GameRestarter -= RestartPlayer;
	}

	private void RestartPlayer() 
	{
		Debug.Log("player reset");

		// A shrink still running from a loss would scale the player down again.
		if (crtShrink != null)
		{
			StopCoroutine(crtShrink);
			crtShrink = null;
		}

		transform.position = initialPosition;
		transform.localScale = initialScale;

		playerRigid.useGravity = false;
		transform.GetComponent<SphereCollider>().enabled = false;

		DoCharacterStart(true);

		currHitPoints = hitPoints;
		pulseAvailable = false;

		SpriteRenderer spriteRenderer = ring.GetComponent<SpriteRenderer>();
		Color theColor = spriteRenderer.color;
		theColor.a = 0;
		spriteRenderer.color = theColor;
		
		// Zero damage still refreshes the health bar, plays the hit sound and flashes red.
		GetHit(0);

		isInit = true;

		// Clears motion carried over from the last round.
		playerRigid.velocity = Vector3.zero;
	}

	private IEnumerator Start() 
	{
		//Delays start befire GameManager is initialize
		while(!GameManager.instance.isInit)
		{
			yield return null;
		}

		// OnEnable may have subscribed already; removing first keeps one subscription.
		GameManager.instance.GameRestarter -= RestartPlayer;
		GameManager.instance.GameRestarter += RestartPlayer;

		initialPosition = transform.position;
		initialScale = transform.localScale;

		playerRigid = transform.GetComponent<Rigidbody>();
		playerNum = (int) playerControls;
		playerRigid.useGravity = false;
		transform.GetComponent<SphereCollider>().enabled = false;

		DoCharacterStart(true);

		currHitPoints = hitPoints;

		isInit = true;
	}

	/// <summary>
	/// True starts the spawn blink unless it is already running; false cuts it short and turns on
	/// the sprite, gravity and collider at once, which is what the first boost press does.
	/// </summary>
	private void DoCharacterStart(bool toggleState)
	{
		if (toggleState)
		{
			if (crtCharacterStart == null)
			{
				crtCharacterStart = CharacterStart();
				StartCoroutine(crtCharacterStart);
			}
		}
		else
		{
			if (crtCharacterStart != null)
			{
				StopCoroutine(crtCharacterStart);
				crtCharacterStart = null;
				sprite.GetComponent<SpriteRenderer>().enabled = true;
				playerRigid.useGravity = true;
				transform.GetComponent<SphereCollider>().enabled = true;
			}
		}
		
	}


	//this is a public function called from pulsebomb found script
	public void AddPulseBomb()
	{
		if (!pulseAvailable)
		{
			if (crtTogglePulseDisplay != null)
			{
				StopCoroutine(crtTogglePulseDisplay);
			}
			
			crtTogglePulseDisplay = TogglePulseDisplay(true);
			StartCoroutine(crtTogglePulseDisplay);

			pulseAvailable = true;
		}
	}
    
	private IEnumerator CharacterStart()
	{
		// Time to blink. //
		for(int i = 0; i < 4; i++)
		{
			yield return new WaitForSeconds(0.2f);
			sprite.GetComponent<SpriteRenderer>().enabled = false;
			yield return new WaitForSeconds(0.20f);
			sprite.GetComponent<SpriteRenderer>().enabled = true;
		}

		playerRigid.useGravity = true;
		transform.GetComponent<SphereCollider>().enabled = true;
		crtCharacterStart = null;
	}

	void OnCollisionEnter(Collision collision) 
	{
		GetHit(wallDamage);
	}


	private void BoosterUp(float amount, bool isConstant)
	{
		// amount is scaled by ten; a held boost passes 22 * 5 * deltaTime with the defaults, about
		// 1.76 at 60 fps, so 17.6 of force.
		Vector3 force = Vector3.up * 10 * amount;

		if (isConstant)
		{
			// Held force ramps in by the square of the held fraction: with a 0.5 s delay, 0.25 s
			// held gives 0.5, squared to 0.25 of full force.
			float percent = Mathf.Clamp01((Time.realtimeSinceStartup - constantTime) / constantForceDelay);
			float tSmooth = Mathf.Pow(percent, 2.0f);
			force = Vector3.Lerp(Vector3.zero, force, tSmooth);
		}

		playerRigid.AddForce(force);
	}

	private void BoosterHorizontal(int dir, bool isConstant)
	{
		// Held input scales by frame time, while a press uses horizontalForcePulse as is. With the
		// defaults a held frame at 60 fps adds 15 * 0.0167 * 10, about 2.5.
		float amount = isConstant ? horizontalForce * Time.deltaTime :
			horizontalForcePulse;

		playerRigid.AddForce(Vector3.right * amount * 10 * dir);
	}

	private void DoRotatePlayer(int dir)
	{
		if (crtRotatePlayer != null)
		{
			StopCoroutine(crtRotatePlayer);
		}

		crtRotatePlayer = RotatePlayer(dir);
		StartCoroutine(crtRotatePlayer);
	}

	private IEnumerator RotatePlayer(int dir)
	{
		Quaternion startRotate = transform.rotation;
		// dir 0 turns back upright; 1 tilts right by rotateAngle, which is a negative z angle.
		Quaternion endRotate = Quaternion.Euler(0, 0, -dir * rotateAngle);
		
		float duration = 0.33f;
		float t = 0;
		while(t < 1)
		{
			t += Time.deltaTime / duration;
			// Smoothstep easing; the loop can pass t = 1, so the rotation is set exactly
			// afterwards.
			float tSmooth = t * t * (3 - 2 * t);

			transform.rotation = Quaternion.Lerp(startRotate, endRotate, tSmooth);

			yield return null;
		}

		transform.rotation = endRotate;

		yield return null;
		crtRotatePlayer = null;
	}
	
	public void GetHit(float damage)
	{
		GameManager.instance.PlaySound(GameManager.Sounds.hitwall);
		currHitPoints -= damage;

		// At no health the player loses.
		if (currHitPoints <= 0)
		{
			currHitPoints = 0;
			// Lose runs every hit at no health; isInit only stops input, so a later hit could report
			// the player done again.
			Lose();
		}

		// The fill runs from 0 to 1, so 35 of 100 points shows 0.35.
		hitPointsBar.fillAmount = currHitPoints / hitPoints;

		// A flash that is already running is not restarted, so rapid hits give one flash.
		if (crtPulseColor == null)
		{
			crtPulseColor = PulseColor(Color.red);
			StartCoroutine(crtPulseColor);
		}
	}

	//this is a public function called from healthfound script
	public void GetHill(float health)
	{
		currHitPoints += health;

		// Healing caps at the starting hit points.
		if (currHitPoints > hitPoints)
		{
			currHitPoints = hitPoints;
		}

		hitPointsBar.fillAmount = currHitPoints / hitPoints;
	}

	public void Lose() 
	{
		isInit = false;
		GameManager.instance.PlayerDone(transform);
		transform.GetComponent<SphereCollider>().enabled = false;
		
		// Shrinks to zero scale over one second; only one shrink runs at a time.
		if (crtShrink == null)
		{
			crtShrink = Shrink();
			StartCoroutine(crtShrink);
		}
	}

	private IEnumerator Shrink() 
	{
		Vector3 startScale = transform.localScale;
		Vector3 endScale = Vector3.zero;
		
		float duration = 1;
		float t = 0;
		while(t < 1)
		{
			t += Time.deltaTime / duration;
			transform.localScale = Vector3.Lerp(startScale, endScale, t);

			yield return null;
		}

		crtShrink = null;
	}

	private IEnumerator PulseColor(Color theColor) 
	{
		SpriteRenderer renderer = sprite.GetComponent<SpriteRenderer>();
		
		Color startColor = renderer.color;
		Color endColor = theColor;
		
		float duration = 0.25f;
		float t = 0;
		while(t < 1)
		{
			t += Time.deltaTime / duration;
			// PingPong on twice t goes 0 to 1 and back, so the colour peaks at the target halfway
			// through, after 0.125 s.
			float tPing = Mathf.PingPong(t * 2, 1);
			float tSmooth = tPing * tPing * (3 - 2 * tPing);

			renderer.color = Color.Lerp(startColor, endColor, tSmooth);

			yield return null;
		}

		// Resets exactly, since the last step may stop short of the start colour.
		renderer.color = startColor;

		crtPulseColor = null;
	}

	private void UsePulse()
	{
		pulseAvailable = false;
		pulseShield.DoPulse();
		

		if (crtTogglePulseDisplay != null)
		{
			StopCoroutine(crtTogglePulseDisplay);
		}
		
		crtTogglePulseDisplay = TogglePulseDisplay(false);
		StartCoroutine(crtTogglePulseDisplay);
	}

	private IEnumerator TogglePulseDisplay(bool toggleState)
	{
		SpriteRenderer renderer = ring.GetComponent<SpriteRenderer>();

		Color startColor = renderer.color;
		// Alpha is first forced to the opposite end, so fading in always runs from 0 to 1 over 0.5
		// s, even from a half-faded ring.
		startColor.a = toggleState ? 0 : 1;

		Color endColor = startColor;
		endColor.a = toggleState ? 1 : 0;

		float duration = 0.5f;

		float t = 0;
		while(t < 1)
		{
			t += Time.deltaTime / duration;
			renderer.color = Color.Lerp(startColor, endColor, t);

			yield return null;
		}

		crtTogglePulseDisplay = null;
	}
	// Update is called once per frame
	void Update () 
	{
		if (!isInit)
		{
			return;
		}

		// Gamepad branch: D-pad presses and releases are found by comparing the axis with the held
		// flags, since axes have no down or up events.
		if (playerControls != Controls.keyboard)
		{
			if (Input.GetButtonDown("Player" + playerNum + "_ButtonA"))
			{
				if (crtCharacterStart != null)
				{
					DoCharacterStart(false);
				}
				BoosterUp(boosterForcePulse, false);
				constantTime = Time.realtimeSinceStartup;
				flame.gameObject.SetActive(true);
			}

			if (Input.GetButton("Player" + playerNum + "_ButtonA"))
			{
				BoosterUp(boosterForcePulse * boosterForceConstant * Time.deltaTime, true);
			}

			if (Input.GetButtonUp("Player" + playerNum + "_ButtonA"))
			{
				constantTime = 0;

				if(!leftButton && !rightButton)
				{
					flame.gameObject.SetActive(false);
				}
			}

			if (Input.GetAxis("Player" + playerNum + "_DPadX") > 0 && !rightButton) 
			{
				rightButton = true;
				leftButton = false;

				BoosterHorizontal(1, false);
				DoRotatePlayer(1);
				flame.gameObject.SetActive(true);
			}

			if (Input.GetAxis("Player" + playerNum + "_DPadX") < 0 && !leftButton) 
			{
				leftButton = true;
				rightButton = false;

				BoosterHorizontal(-1, false);
				DoRotatePlayer(-1);
				flame.gameObject.SetActive(true);
			}

			// The axis back at 0 while a side was held counts as a release: tilt back upright and
			// drop the flame unless boosting.
			if ((Input.GetAxis("Player" + playerNum + "_DPadX") == 0 && leftButton)
				|| (Input.GetAxis("Player" + playerNum + "_DPadX") == 0 && rightButton))
			{
				leftButton = false;
				rightButton = false;
				DoRotatePlayer(0);
				if(constantTime == 0)
				{
					flame.gameObject.SetActive(false);
				}
			}

			if (Input.GetAxis("Player" + playerNum + "_DPadX") > 0)
			{
				BoosterHorizontal(1, true);
			}

			if (Input.GetAxis("Player" + playerNum + "_DPadX") < 0)
			{
				BoosterHorizontal(-1, true);
			}

			if (Input.GetButtonDown("Player" + playerNum + "_ButtonX") && pulseAvailable)
			{
				UsePulse();
			}
		}
		else
		{
			if (Input.GetKeyDown(KeyCode.Space))
			{
				if (crtCharacterStart != null)
				{
					DoCharacterStart(false);
				}
				BoosterUp(boosterForcePulse, false);
				constantTime = Time.realtimeSinceStartup;
				flame.gameObject.SetActive(true);
			}
			
			if (Input.GetKey(KeyCode.Space))
			{
				BoosterUp(boosterForcePulse * boosterForceConstant * Time.deltaTime, true);
			}
			
			if (Input.GetKeyUp(KeyCode.Space))
			{
				constantTime = 0;

				if(!leftButton && !rightButton)
				{
					flame.gameObject.SetActive(false);
				}
			}

			if (Input.GetKeyDown(KeyCode.RightArrow)) 
			{
				BoosterHorizontal(1, false);
				DoRotatePlayer(1);
				flame.gameObject.SetActive(true);
				rightButton = true;
			}
			
			if (Input.GetKeyDown(KeyCode.LeftArrow)) 
			{
				BoosterHorizontal(-1, false);
				DoRotatePlayer(-1);
				flame.gameObject.SetActive(true);
				leftButton = true;
			}
			
			if (Input.GetKey(KeyCode.RightArrow)) 
			{
				BoosterHorizontal(1, true);
			}
			
			if (Input.GetKey(KeyCode.LeftArrow)) 
			{
				BoosterHorizontal(-1, true);
			}
			
			// Only releasing the last held arrow resets the tilt, so letting go of one while
			// holding the other keeps it.
			if ((Input.GetKeyUp(KeyCode.RightArrow) && !Input.GetKey(KeyCode.LeftArrow))
				|| (Input.GetKeyUp(KeyCode.LeftArrow) && !Input.GetKey(KeyCode.RightArrow)))
			{
				DoRotatePlayer(0);
				leftButton = rightButton =  false;
				if(constantTime == 0)
				{
					flame.gameObject.SetActive(false);
				}
			}
			
			// C fires the pulse only while one is collected.
			if (Input.GetKeyDown(KeyCode.C) && pulseAvailable)
			{
				UsePulse();
			}
		}
	}
}
