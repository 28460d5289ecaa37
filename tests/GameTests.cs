/*
 * Drives the game through the host: each test loads a scene, runs frames with Host.Run commands
 * and then checks the engine's static state, such as tagged objects, the scene name and
 * PlayerPrefs. Because that state is shared, each test loads its own scene first, and tests run
 * one at a time. Frame counts follow the fixed 60 frames per second, so a 60-second limit is 3600
 * frames.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
	// Loads the Game scene with the host's scene code and runs its first frame.
	static string Game(int timeLimit = 60)
	{
		Host.Start();
		Engine.Load("Game");
		// Set between Load and the first Step, so the UI's first Start and Update already see the
		// new limit.
		GameObject.Find("UI").GetComponent<UIScript>().TimeLimit = timeLimit;
		return Host.Run("wait 1");
	}

	static GameObject[] Tagged(string tag) => GameObject.FindGameObjectsWithTag(tag);

	static string Pixel(Vector3 p)
	{
		// With orthographic size 5 the camera maps 720 / 10 = 72 pixels to one unit, so world (1,
		// 0) gives "712 360". Rounding keeps a click within half a pixel of the point.
		var at = Camera.main.WorldToScreenPoint(p);
		return $"{at.x:0} {at.y:0}";
	}

	static void Away(string tag)
	{
		foreach (var o in Tagged(tag))
		{
			// Moves every object with the tag to one point far from the field, so they stay out of
			// contact with the objects under test.
			o.transform.position = new Vector3(100, 100, 0);
		}
	}

	/// <summary>
	/// Find gives null for an inactive object, and the implicit bool turns that into false.
	/// </summary>
	static bool Shown(string name) => GameObject.Find(name);

	static Vector2 Velocity(GameObject o) => o.GetComponent<Rigidbody2D>().velocity;

	[Fact]
	public void Title_shows_synopsis_on_its_button_then_a_click_starts_the_game()
	{
		Host.Start();
		Assert.DoesNotContain("Synopsis", Host.Run("click 640 360"));
		Assert.Equal("Title", Engine.Scene);
		var screen = Host.Run("button");
		Assert.Contains("Synopsis", screen);
		Assert.Contains("sounds: ButtonSE", screen);
		Host.Run("click 640 360");
		Assert.Equal("Game", Engine.Scene);
	}

	[Fact]
	public void Round_starts_with_citizens_and_strange_ones_in_the_field()
	{
		Game();
		Assert.Equal(10, Tagged("Normal").Length);
		Assert.Equal(3, Tagged("AbNormal").Length);
		Assert.All(Tagged("Normal").Concat(Tagged("AbNormal")), o =>
		{
			Assert.InRange(o.transform.position.x, -6.1f, 3.9f);
			Assert.InRange(o.transform.position.y, -4.6f, 4.6f);
		});
	}

	[Fact]
	public void Citizens_wander_at_speed_facing_their_way_and_turn_every_31_frames()
	{
		Game();
		var citizens = Tagged("Normal");
		var first = citizens.Select(Velocity).ToArray();
		Assert.All(citizens, c =>
		{
			Assert.Equal(2, Vector2.Distance(Velocity(c), new Vector2(0, 0)), 3);
			Assert.Equal(Velocity(c).x > 0 ? 180 : 0, c.transform.FindChild("NormalSprite").rotation.eulerAngles.y);
		});
		Away("AbNormal");
		// Frame 1 ran in Game(), so this reaches frame 30 with every velocity unchanged; frame 31
		// must change them all.
		Host.Run("wait 29");
		Assert.Equal(first, citizens.Select(Velocity));
		Host.Run("wait 1");
		Assert.All(citizens.Zip(first), p => Assert.NotEqual(p.Second, Velocity(p.First)));
	}

	[Fact]
	public void Citizen_touched_by_a_strange_one_turns_strange_unless_just_made()
	{
		Game();
		Away("AbNormal");
		var citizen = Tagged("Normal")[0];
		var strange = Tagged("AbNormal")[0];
		strange.transform.position = citizen.transform.position;
		// This first touch comes on frame 2 and must leave the citizen alive.
		Host.Run("wait 1");
		Assert.True(citizen);
		// Breaking contact is needed because the engine sends OnCollisionEnter2D only when a
		// contact begins.
		strange.transform.position = new Vector3(100, 100, 0);
		Host.Run("wait 25");
		strange.transform.position = citizen.transform.position;
		// The second touch, on frame 28, must replace the citizen with a new strange one at its
		// position.
		Host.Run("wait 1");
		Assert.False(citizen);
		Assert.Contains(Tagged("AbNormal"), a => a != strange && Vector3.Distance(a.transform.position, citizen.transform.position) < 0.01f);
	}

	[Fact]
	public void Strange_one_chases_the_nearest_citizen_shows_its_effect_then_becomes_a_statue()
	{
		Game();
		var strange = Tagged("AbNormal")[0];
		var p = strange.transform.position;
		var nearest = Tagged("Normal").OrderBy(c => Vector3.Distance(c.transform.position, p)).First().transform.position;
		// Unit vector from the strange one to the nearest citizen; with speed 1 its velocity
		// should match this vector.
		var toward = new Vector2((nearest.x - p.x) / Vector3.Distance(nearest, p), (nearest.y - p.y) / Vector3.Distance(nearest, p));
		Assert.InRange(Vector2.Distance(Velocity(strange), toward), 0, 0.01f);
		var effect = strange.transform.FindChild("Effect").gameObject;
		// By frame 420 the effect must still be off, it must be on by frame 421, and by frame 601
		// the strange one must have turned into a Jizo at its position.
		Host.Run("wait 419");
		Assert.False(effect.activeSelf);
		Host.Run("wait 1");
		Assert.True(effect.activeSelf);
		Host.Run("wait 180");
		Assert.False(strange);
		Assert.Contains(Tagged("Jizo"), j => Vector3.Distance(j.transform.position, strange.transform.position) < 0.1f);
	}

	[Fact]
	public void Click_or_tap_cures_a_strange_one_and_the_effect_leaves_after_two_seconds()
	{
		Game();
		// Moving the citizens away ensures that the citizen found near p is the one made by the
		// cure.
		Away("Normal");
		var strange = Tagged("AbNormal");
		var p = strange[0].transform.position;
		Host.Run("click " + Pixel(p));
		Assert.False(strange[0]);
		Assert.Contains(Tagged("Normal"), c => Vector3.Distance(c.transform.position, p) < 0.1f);
		// Find skips the inactive Effect children of the strange ones, so it returns the effect
		// made by the cure.
		var effect = GameObject.Find("Effect");
		// After 120 frames (two seconds) the effect must still exist; it must be gone after the
		// next frame.
		Host.Run("wait 120");
		Assert.True(effect);
		Host.Run("touch " + Pixel(strange[1].transform.position) + " 1");
		Assert.False(strange[1]);
		Assert.False(effect);
	}

	[Fact]
	public void Click_on_a_citizen_or_empty_ground_changes_nothing()
	{
		Game();
		Away("AbNormal");
		var citizen = Tagged("Normal")[0];
		Host.Run("click " + Pixel(citizen.transform.position));
		Host.Run("click 0 0");
		Assert.True(citizen);
		Assert.Equal(10, Tagged("Normal").Length);
		Assert.Equal(3, Tagged("AbNormal").Length);
		Assert.False(Shown("Effect"));
	}

	[Fact]
	public void Right_button_or_held_touch_shows_the_ring_and_draws_citizens_near()
	{
		Game();
		Away("AbNormal");
		var citizen = Tagged("Normal")[0];
		var point = citizen.transform.position;
		// The pointer sits half a unit to the right of the citizen. After 30 frames the ring must
		// be shown at the pointer's pixel, and the citizen must be within 0.1 of the pointer.
		point.x += 0.5f;
		var screen = Host.Run("right " + Pixel(point) + " 30");
		Assert.Contains("AreaRing [Untagged] " + Pixel(point).Replace(' ', ','), screen);
		Assert.InRange(Vector3.Distance(citizen.transform.position, point), 0, 0.1f);
		// After the button is released, the ring must be hidden on the very next frame.
		Host.Run("wait 1");
		Assert.False(Shown("AreaRing"));
		point = citizen.transform.position;
		point.x += 0.5f;
		Host.Run("touch " + Pixel(point) + " 90");
		Assert.True(Shown("AreaRing"));
		Assert.InRange(Vector3.Distance(citizen.transform.position, point), 0, 0.1f);
	}

	[Fact]
	public void Display_shows_time_and_counts()
	{
		var screen = Game();
		// Every label shows at 640,360 because it stands at the origin, where the camera also
		// stands.
		Assert.Contains("TimeText [Untagged] 640,360 \"60秒\"", screen);
		Assert.Contains("NormalText [Untagged] 640,360 \"10人\"", screen);
		Assert.Contains("AbNormalText [Untagged] 640,360 \"3人\"", screen);
		Assert.Contains("JizoText [Untagged] 640,360 \"0人\"", screen);
		Assert.Contains("\"59秒\"", Host.Run("wait 60"));
	}

	[Theory]
	[InlineData(7, "Player1")]
	[InlineData(6, "Player2")]
	[InlineData(4, "Player2")]
	[InlineData(3, "Player3")]
	public void Player_image_follows_the_citizen_count(int citizens, string image)
	{
		Game();
		foreach (var c in Tagged("Normal").Skip(citizens))
		{
			Object.Destroy(c);
		}
		// Destroy takes effect only at the end of the frame, so one frame runs first. Player1 is
		// then hidden by hand, so the next frame must show exactly the image for the count: 7
		// gives Player1, 4 to 6 give Player2, and 3 gives Player3.
		Host.Run("wait 1");
		GameObject.Find("Player1").SetActive(false);
		Host.Run("wait 1");
		Assert.Equal(new[] { image }, new[] { "Player1", "Player2", "Player3" }.Where(Shown));
	}

	[Fact]
	public void Round_ends_when_time_is_up_or_no_strange_one_is_left()
	{
		Game(timeLimit: 1);
		Away("AbNormal");
		// A limit of 1 second is 60 frames: at frame 59 the round must still be on, and at frame
		// 60 the citizen count must be saved.
		Host.Run("wait 58");
		Assert.False(GameObject.Find("GameManager").GetComponent<GameManager>().isGameOver);
		Host.Run("wait 1");
		var count = Tagged("Normal").Length;
		Assert.Equal(count, PlayerPrefs.GetInt("NormalNumber"));
		Host.Run("wait 1");
		Assert.All(Tagged("Normal").Concat(Tagged("AbNormal")), o => Assert.Equal(0, Velocity(o).x));
		// The scene must still be Game at frame 179 and switch to Result at the end of frame 180.
		Host.Run("wait 118");
		Assert.Equal("Game", Engine.Scene);
		Host.Run("wait 1");
		Assert.Equal("Result", Engine.Scene);

		// The display may also update after GameManager, as Unity sets no order between objects.
		Host.Start();
		Engine.Load("Game");
		var ui = GameObject.Find("UI");
		// Moving UI to the end makes it update after GameManager, and the first frame must still
		// not end the round.
		Engine.Objects.Remove(ui);
		Engine.Objects.Add(ui);
		Host.Run("wait 1");
		Assert.False(GameObject.Find("GameManager").GetComponent<GameManager>().isGameOver);

		Game();
		foreach (var s in Tagged("AbNormal"))
		{
			Object.Destroy(s);
		}
		// The destroys apply only at the end of the first frame, so the round ends by the second.
		Host.Run("wait 2");
		Assert.True(GameObject.Find("GameManager").GetComponent<GameManager>().isGameOver);
	}

	[Theory]
	[InlineData(7, "PerfectClear", "NormalEndSE")]
	[InlineData(6, "Clear", "NormalEndSE")]
	[InlineData(4, "Clear", "NormalEndSE")]
	[InlineData(3, "BadEnd", "BadEndSE")]
	public void Result_shows_the_ending_for_the_survivors(int survivors, string ending, string sound)
	{
		// PlayerPrefs is static, so the value survives the scene load, as if it had been saved by
		// a round.
		PlayerPrefs.SetInt("NormalNumber", survivors);
		Host.Start();
		Engine.Load("Result");
		Assert.Contains("sounds: " + sound + "\n", Host.Run("wait 1"));
		Assert.Equal(new[] { ending }, new[] { "PerfectClear", "Clear", "BadEnd" }.Where(Shown));
	}

	[Theory]
	[InlineData("click 640 360")]
	[InlineData("touch 640 360 1")]
	public void Result_returns_to_title_three_seconds_after_a_click_or_touch(string command)
	{
		Host.Start();
		Engine.Load("Result");
		Host.Run(command);
		// The click's frame is frame 1: the scene must still be Result at frame 180 and switch to
		// Title at the end of frame 181.
		Host.Run("wait 179");
		Assert.Equal("Result", Engine.Scene);
		Host.Run("wait 1");
		Assert.Equal("Title", Engine.Scene);
	}
}
