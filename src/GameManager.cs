/*
 * Runs a round as the single shared instance: it keeps the list of players still in play, times
 * the round and plays sounds through one audio source. NewStart refills that list and stamps the
 * start time, and Update then shows the elapsed time until a winner is announced. PlayerDone
 * removes a player, and emptying the list ends the round. ResetGame fires GameRestarter so
 * subscribers reset themselves, calls removeWave on the path and both spawners, and starts again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameManager : MonoBehaviour 
{
	public enum Sounds 
	{
		win,
		healthcollect,
		pulsecollect,
		hitwall,
		die,
		start,
		pulsebomb
	};

	public delegate void GameRestart();
	public GameRestart GameRestarter;

	public Transform [] players;
	public Text [] playerTimes;
	public Text winText;
	public Text timer;
	public Image title;
	
	public path path;
	public GenerateHealth genhealth;
	public GeneratePulseBomb genbomb;
	
	public AudioClip soundWin;
	public AudioClip soundHealthCollect;
	public AudioClip soundPulseCollect;
	public AudioClip soundHitWall;
	public AudioClip soundDie;
	public AudioClip soundStart;
	public AudioClip soundPulseBomb;

	public static GameManager instance;
	public Vector3 gravity = new Vector3(0, -4f, 0);

	private List<Transform> playerList = new List<Transform>();
	private float startTime;
	private float currTime;
	private AudioSource source;
	private bool timeActive = true;

	[HideInInspector] public bool isInit;

	void Awake() 
	{
		// The first instance to wake becomes the shared one; any later one destroys its game
		// object.
		if (GameManager.instance == null)
		{
			GameManager.instance = this;
		}
		else 
		{
			Debug.Log("More than one singletone, destroying this one.");
			Destroy(this.gameObject);
		}

		source = transform.GetComponent<AudioSource>();
	}

	public void ResetGame()
	{
		Debug.Log("resetting");
		if (GameRestarter != null)
		{
			GameRestarter();
		}
		path.removeWave();

		winText.gameObject.SetActive(false);
		title.enabled=true;
		StartCoroutine(NewStart());
		timeActive = true;
		genbomb.removeWave();
		genhealth.removeWave();

	}

	public void PlaySound(Sounds sound)
	{
		AudioClip soundToPlay = null;
		switch(sound)
		{
		case Sounds.die:
			soundToPlay = soundDie;
			break;
		case Sounds.healthcollect:
			soundToPlay = soundHealthCollect;
			break;
		case Sounds.hitwall:
			soundToPlay = soundHitWall;
			break;
		case Sounds.pulsebomb:
			soundToPlay = soundPulseBomb;
			break;
		case Sounds.pulsecollect:
			soundToPlay = soundPulseCollect;
			break;
		case Sounds.start:
			soundToPlay = soundStart;
			break;
		case Sounds.win:
			soundToPlay = soundWin;
			break;
		}

		// With one source, each call stops any sound still playing, so only the latest request is
		// heard.
		source.Stop();
		source.clip = soundToPlay;
		source.loop = false;
		source.Play();


	}

	private void AnnounceWinner(int playerID) 
	{
		timeActive = false;
		string winnerString = string.Empty;
		// Indexes follow the players array; any other index falls back to the message for index 0.
		switch(playerID)
		{
		case 0: winnerString = "Congratulations Foxy wins!";  break;
		case 1: winnerString = "Congratulations Hops wins!";  break;
		case 2: winnerString = "Congratulations Ping wins!";  break;
		default: winnerString = "Congratulations Foxy wins!"; break;
		}

		winText.gameObject.SetActive(true);
		winText.text = winnerString;
		PlaySound(Sounds.win);
	}

	public void PlayerDone(Transform player)
	{
		int playerID = System.Array.FindIndex<Transform>(players, x => x == player);

		playerList.Remove(player);

		// Played before the winner is announced, so that the win sound cuts it off and is heard.
		PlaySound(Sounds.die);

		// The round ends only when the list empties, so the player removed last is the one
		// announced.
		if (playerList.Count == 0)
		{
			AnnounceWinner(playerID);
		}

		playerTimes[playerID].gameObject.SetActive(true);
		playerTimes[playerID].text = string.Empty + currTime;
	}

	void Start() 
	{
		StartCoroutine(NewStart());
			
	}

	private IEnumerator NewStart()
	{
		Physics.gravity = gravity;
		playerList.Clear();
		playerList.AddRange(players);

		startTime = Time.realtimeSinceStartup;
		isInit = true;

		// The title stays up for 1.25 seconds of scaled time before the start sound plays.
		yield return new WaitForSeconds(1.25f);
		title.enabled = false;
		
		PlaySound(Sounds.start);
	}

	// Update is called once per frame
	void Update () 
	{
		// One press of R is one reset, however long it is held.
		if (Input.GetKeyDown(KeyCode.R)) 
		{
			ResetGame();
		}

		// No time updates before the first round starts or after a winner is announced.
		if (!isInit || !timeActive)
		{
			return;
		}

		// Truncates to hundredths: 12.3456 s elapsed gives 1234.56, floored to 1234, shown as
		// 12.34.
		currTime = Mathf.Floor((Time.realtimeSinceStartup - startTime) * 100) / 100;
		timer.text = string.Empty + currTime;
	}
}
