/*
 * Checks the game's behaviour from the outside, through the scene that Program.Build makes and the
 * frames that Program.Play runs. The constructor empties the engine, captures console output and
 * rebuilds the scene, so each test's clock starts at 0 and its random numbers repeat. Times passed
 * to Play are therefore absolute within a test: a later Play("2") continues from wherever the last
 * call stopped. Assertions read component fields directly, or count logged lines, which carry the
 * clock and the sound names.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The game's jobs, each through the scene that the example builds and the frames it
/// runs, then the faults that they rest on. The engine's state is static, so each test starts from
/// a clear engine.
/// </summary>
public class GameTests
{
	/// <summary>
	/// Everything written to the console lands here, including Debug.Log lines and sounds.
	/// </summary>
	readonly StringWriter output = new StringWriter();
	readonly GameManager game;

	public GameTests()
	{
		// Clear comes first so Build starts on empty lists, at frame 0, with the random seed back
		// at 1.
		Engine.Clear();
		// The field is static, so without this it would keep the manager from the previous test.
		GameManager.instance = null;
		// Redirected before Build so that anything logged during setup is captured too.
		System.Console.SetOut(output);
		game = Program.Build();
	}

	Player Player(int index) => game.players[index].GetComponent<Player>();

	/// <summary>
	/// Counts the output lines that contain the text; a time in front, such as "1.25 sound start",
	/// also pins the frame the line was logged in.
	/// </summary>
	int Lines(string text) => output.ToString().Split('\n').Count(line => line.Contains(text));

	/// <summary>A wall piece or pickup where a generator's piece has come to, as the generators make them.</summary>
	static GameObject Place(string prefab, Transform at)
	{
		// The copy joins the running scene and starts stepping on the next frame. Its mass keeps
		// the prefab's default of 0, so it stays where it is put, and time 10 keeps it alive for
		// the whole test.
		var piece = (GameObject)Object.Instantiate(Resources.Load(prefab, typeof(GameObject)));
		piece.transform.position = at.position;
		piece.GetComponent<step>().time = 10;
		return piece;
	}

	[Fact]
	public void TheTitleGivesWayToTheStartAndTheTimerCounts()
	{
		Program.Play("0.11");
		Assert.Equal("0.11", game.timer.text);   // 0.1167 s, cut to two decimals
		Assert.True(game.title.enabled);
		// The clock reaches 1.25 s at frame 75, and the closing frame then runs with the counter
		// still at 75, so its log lines carry "1.25".
		Program.Play("1.25");
		Assert.False(game.title.enabled);
		Assert.Equal(1, Lines("1.25 sound start"));
	}

	[Fact]
	public void SpaceAndArrowsFlyFoxy()
	{
		var foxy = Player(0);
		var body = foxy.GetComponent<Rigidbody>();
		Program.Play("0.1 press Space");
		Assert.True(body.useGravity && foxy.GetComponent<SphereCollider>().enabled);
		Assert.True(foxy.flame.gameObject.activeSelf);
		Program.Play("0.5 press RightArrow", "0.9");
		// Space has been held since 0.1 s and RightArrow since 0.5 s.
		Assert.True(body.velocity.y > 4 && body.velocity.x > 0);   // a tap alone would slow to 0.5
		Assert.Equal(-20, Program.Tilt(foxy.transform), 3);
		Program.Play("1 release Space", "1 release RightArrow", "1.4");
		Assert.Equal(0, Program.Tilt(foxy.transform), 3);
		Assert.False(foxy.flame.gameObject.activeSelf);
	}

	[Fact]
	public void GamepadsFlyHopsAndPingFallsWhenItsBlinkEnds()
	{
		Player hops = Player(1), ping = Player(2);
		Program.Play("0.1 press Player1_ButtonA", "0.2 axis Player1_DPadX -1", "0.6");
		Assert.True(hops.transform.position.y > 0 && hops.transform.position.x < -0.5f);
		Assert.Equal(20, Program.Tilt(hops.transform), 3);
		Assert.True(hops.flame.gameObject.activeSelf);
		Assert.False(ping.flame.gameObject.activeSelf);
		Program.Play("0.7 axis Player1_DPadX 0", "0.7 release Player1_ButtonA", "1.1");
		Assert.Equal(0, Program.Tilt(hops.transform), 3);
		Assert.False(hops.flame.gameObject.activeSelf);
		Program.Play("1.55");
		// A body moves only by its velocity, and gains gravity only once useGravity is on, so an
		// exact 0 means Ping has not started to move yet.
		Assert.Equal(0, ping.transform.position.y);
		Program.Play("2");
		Assert.True(ping.transform.position.y < 0);
	}

	[Fact]
	public void PathSpawnsRoadPiecesThatMoveLeftAndGo()
	{
		// The path's first timer is at most 5 s and drops 1/60 every frame, so at least one piece
		// exists by 5.1 s.
		Program.Play("5.1");
		var piece = game.path.transform.Cast<Transform>().First();
		Assert.Equal("Road", piece.gameObject.tag);
		// The int Range leaves out its max, so the offset falls between -6 and 5.
		Assert.InRange(piece.localPosition.y, -6, 5);
		float x = piece.position.x;
		Program.Play("6.1");
		// The path's mass of -1 moves each piece 1 unit left per second, and 60 frames pass
		// between 5.1 s and 6.1 s.
		Assert.Equal(x - 1, piece.position.x, 3);
		Program.Play("16");
		Assert.DoesNotContain(piece.gameObject, Engine.objects);
	}

	[Fact]
	public void AWallPieceCostsWallDamage()
	{
		var foxy = Player(0);
		Program.Play("0.1 press Space");
		// The wall sits exactly on Foxy, whose collider Space has switched on, so the next Touch
		// sees a new overlap between two non-triggers.
		Place("Road", foxy.transform);
		Program.Play("0.2");
		Assert.Equal(0.95f, foxy.hitPointsBar.fillAmount, 3);
		Assert.True(foxy.sprite.GetComponent<SpriteRenderer>().color.g < 1);   // flashing red
		Assert.Equal(1, Lines("sound hitwall"));
	}

	[Fact]
	public void TheLastPlayerOutWinsAndTheTimerStops()
	{
		Program.Play("0.5");
		// Hits are applied directly between frames, with no frame in between them.
		Player(0).GetHit(200);
		Player(2).GetHit(200);
		Assert.False(game.winText.gameObject.activeSelf);
		Player(1).GetHit(200);
		Assert.Equal("Congratulations Hops wins!", game.winText.text);
		Assert.Equal(1, Lines("sound win"));
		Assert.Same(game.soundWin, game.GetComponent<AudioSource>().clip);   // not cut off by the die sound
		string stopped = game.timer.text;
		// The timer keeps running frames after the win, but its text must not change.
		Program.Play("1");
		Assert.Equal(stopped, game.timer.text);
	}

	[Fact]
	public void AHitThatLeavesExactlyNoHealthLoses()
	{
		var ping = Player(2);
		Program.Play("2");
		for (int i = 0; i < 20; i++)
		{
			ping.GetHit(ping.wallDamage);
		}
		Program.Play("3.1");
		Assert.Equal(0, ping.transform.localScale.x);
		Assert.False(ping.GetComponent<SphereCollider>().enabled);
		Assert.True(game.playerTimes[2].gameObject.activeSelf);
		Assert.Equal(1, Lines("sound die"));
	}

	[Fact]
	public void AHealthPickupHealsAndGoes()
	{
		var foxy = Player(0);
		Program.Play("0.1 press Space");
		foxy.GetHit(30);
		var pickup = Place("Health", foxy.transform);
		Program.Play("0.2");
		Assert.Equal(0.8f, foxy.hitPointsBar.fillAmount, 3);
		Assert.Equal(1, Lines("sound healthcollect"));
		Assert.DoesNotContain(pickup, Engine.objects);
	}

	[Fact]
	public void HealingStopsAtHitPoints()
	{
		var foxy = Player(0);
		foxy.hitPoints = 60;
		Program.Play("0.1");
		foxy.GetHill(10);
		Assert.Equal(1, foxy.hitPointsBar.fillAmount);
	}

	[Fact]
	public void APulseBombHitsOthersButNeverItsOwner()
	{
		Player foxy = Player(0), hops = Player(1);
		var shield = foxy.pulseShield.GetComponent<Renderer>();
		var ring = foxy.ring.GetComponent<SpriteRenderer>();
		// Until 1.7 s, Foxy holds no pulse.
		Program.Play("1.7 press C");
		Assert.False(shield.enabled);   // no pulse held
		Place("PulseBomb", foxy.transform);
		Program.Play("2.3");
		Assert.Equal(1, ring.color.a);
		Assert.Equal(1, Lines("sound pulsecollect"));
		// C is released and pressed again so that a fresh key-down reaches Update.
		Program.Play("2.4 release C", "2.5 press C", "2.6");
		Assert.True(shield.enabled);
		Assert.Equal(1, Lines("sound pulsebomb"));
		Program.Play("5.1");
		Assert.False(shield.enabled);
		Assert.Equal(0, ring.color.a);
		Assert.Equal(1, foxy.hitPointsBar.fillAmount);
		Assert.InRange(hops.hitPointsBar.fillAmount, 0.96f, 0.98f);   // power × (1 − t) at t ≈ 0.7
		Assert.Equal(1, Player(2).hitPointsBar.fillAmount);
	}

	[Fact]
	public void RPutsTheRoundBackToItsStart()
	{
		Program.Play("0.1 press Space", "0.5 press RightArrow", "5 release Space", "5 release RightArrow", "5.5");
		Player(0).AddPulseBomb();
		for (int i = 0; i < game.players.Length; i++)
		{
			Player(i).GetHit(200);
		}
		Assert.NotEmpty(game.path.transform.Cast<Transform>());
		// The closing frame after the press is when the reset takes effect.
		Program.Play("7 press R");
		for (int i = 0; i < game.players.Length; i++)
		{
			var player = Player(i);
			// These are the start positions Build gave: -2, 0 and 2.
			Assert.Equal(new Vector3(2 * i - 2, 0, 0), player.transform.position);
			Assert.Equal(Vector3.one, player.transform.localScale);
			Assert.Equal(1, player.hitPointsBar.fillAmount);
			Assert.False(player.GetComponent<Rigidbody>().useGravity || player.GetComponent<SphereCollider>().enabled);
			Assert.Equal(0, player.ring.GetComponent<SpriteRenderer>().color.a);
		}
		Assert.Empty(game.path.transform.Cast<Transform>().Concat(game.genhealth.transform.Cast<Transform>())
			.Concat(game.genbomb.transform.Cast<Transform>()));
		Assert.False(game.winText.gameObject.activeSelf);
		Assert.True(game.title.enabled);
		Program.Play("7.5");
		// The timer counts from the reset at 7 s, not from the start of the run.
		Assert.Equal("0.5", game.timer.text);
		Program.Play("8.25");
		// The start sound comes 1.25 s after the reset, as it does after the first start.
		Assert.Equal(1, Lines("8.25 sound start"));
	}

	[Fact]
	public void HoldingRResetsOnce()
	{
		// R stays held for 30 frames, yet only one "resetting" line may appear.
		Program.Play("2 press R", "2.5 release R", "4");
		Assert.Equal(1, Lines("resetting"));
		// One start sound comes from the first start and one from the reset.
		Assert.Equal(2, Lines("sound start"));
	}

	[Fact]
	public void EachPlayerRestartsOnceAndLetsGoWhenItGoes()
	{
		Program.Play("2 press R");
		// Three lines are expected, one for each player.
		Assert.Equal(3, Lines("player reset"));
		Program.Play("2.1 menu");
		Assert.Null(game.GameRestarter);
	}

	[Fact]
	public void TheMenuButtonLoadsTheMenu()
	{
		Program.Play("1 menu");
		// UnloadScene destroys every object of a scene and flushes at once, and a scene with
		// nothing built in it loads empty.
		Assert.Equal(new[] { "Menu" }, SceneManager.loadedScenes);
		Assert.Empty(Engine.objects);
	}
}
