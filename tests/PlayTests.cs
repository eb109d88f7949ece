/*
 * Plays runs through the same command channel and, by reflection through Game.Get, Set and Call,
 * reads and sets private fields of Player, Track and TrackGenerator to see the state and speed or
 * to plant items and holes. Sounds and audio events are checked as lines in Game.Output, and they
 * are counted by splitting the output on the event text. Place adds an item through the
 * generator's own AddItem, then overrides its pitch so that it sits at a chosen angle.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The run: the wheel, steering, jumping, holes, items, sound and effects.
/// </summary>
public class PlayTests
{
	private static Player Player => Game.Find<Player>("Player");
	/// <summary>
	/// The private state field is compared through its ToString text, such as Running, RocketRun,
	/// Booming or Falling.
	/// </summary>
	private static string State => Game.Get<object>(Player, "state").ToString();
	private static float Speed => Game.Get<float>(Player, "speed");

	/// <summary>
	/// Places an item of that kind through the generator, right in front of the player.
	/// </summary>
	private static Item Place(ItemType type, float pitch = -1.2f)
	{
		Game.Call(Game.Generator, "AddItem", type, Player.transform.position.x);
		// AddItem appends to items, so the newest item sits at itemCount - 1.
		Item item = Game.Get<Item[]>(Game.Generator, "items")[Game.Get<int>(Game.Generator, "itemCount") - 1];
		// Pitch is kept relative to Item.GlobalPitch, so subtracting it places the item at the
		// absolute pitch asked for.
		item.Pitch = pitch - Item.GlobalPitch;
		return item;
	}

	[Fact]
	public void PlayTurnsTheWheelCountsSegmentsAndLaysTrackAndItemsAhead()
	{
		Game.Start();
		// Right after Play the HUD shows score 0 and then the best score, 100 from the default
		// table.
		Assert.Equal("0  100", Game.Play());
		Game.Do("frames 300");
		int score = Game.Track.Score;
		Assert.True(score > 0);
		// The first field of the HUD is the score, and it keeps rising.
		Assert.True(int.Parse(Game.Do("frames 30").Split("  ")[0]) > score);
		foreach (string wheelPart in new[] { "Track", "Border", "SpokesL", "SpokesR" })
		{
			Assert.NotEqual(0, GameObject.Find(wheelPart).transform.rotation.x);
		}
		Vector3[] vertices = Game.Track.GetComponent<MeshFilter>().sharedMesh.vertices;
		// Vertex s*4+1 is the one the hole tests set to a negative x, so some segment among the
		// first 50 is laid as a hole.
		Assert.Contains(Enumerable.Range(0, 50), s => vertices[s * 4 + 1].x < 0);
		Assert.True(Game.Get<int>(Game.Generator, "itemCount") > 0);
		Assert.True(Game.Find<AudioSource>("InGameMusic").isPlaying);
		Assert.False(Game.Find<AudioSource>("OutGameMusic").isPlaying);
	}

	[Fact]
	public void TheHamsterSteersWithinTheTrackAndJumpsHigherWhileJumpIsHeld()
	{
		Game.Start();
		Game.Play();
		Game.Do("axis Horizontal 1", "frames 60");
		// Steering right for 60 frames stops at x = 11 and steering left stops at -11.
		Assert.Equal(11, Player.transform.position.x);
		Game.Do("axis Horizontal -1", "frames 60", "axis Horizontal 0");
		Assert.Equal(-11, Player.transform.position.x);

		float ground = Player.startPos.y;
		float held = 0, tapped = 0;
		Game.Do("hold Jump");
		for (int i = 0; i < 80; i++)
		{
			Game.Do("frames 1");
			held = Mathf.Max(held, Player.transform.position.y - ground);
		}
		// Holding jump for 80 frames plays the jump sound only once.
		Assert.Equal(1, Game.Output.ToString().Split("sound: soundJump").Length - 1);
		// A release followed by a one-frame press makes a tap.
		Game.Do("release Jump", "frames 1", "hold Jump", "frames 1", "release Jump");
		for (int i = 0; i < 30; i++)
		{
			Game.Do("frames 1");
			tapped = Mathf.Max(tapped, Player.transform.position.y - ground);
		}
		// A held jump peaks 2.5 to 3.1 above the ground, while a tap peaks only 0.3 to 0.8.
		Assert.InRange(held, 2.5f, 3.1f);
		Assert.InRange(tapped, 0.3f, 0.8f);

		// A touch also jumps, which gives the third jump sound.
		Game.Do("touch 1", "frames 1", "touch 0", "frames 60");
		Assert.Equal(3, Game.Output.ToString().Split("sound: soundJump").Length - 1);
		// While paused, holding jump makes no jump and no sound, and the hamster stays on the
		// ground.
		Game.Do("key Escape", "hold Jump", "frames 30");
		Assert.Equal(3, Game.Output.ToString().Split("sound: soundJump").Length - 1);
		Assert.Equal(ground, Player.transform.position.y);
	}

	[Fact]
	public void RunningOntoAHoleFallsAndEndsTheRun()
	{
		Game.Start();
		Game.Play();
		string overlay = Game.RunToGameOver();
		Assert.Equal("Falling", State);
		// A fall plays the short cry and then the fall sound, in that order; carriage returns are
		// removed so the lines match.
		Assert.Contains("sound: soundCryShort\nsound: soundFall", Game.Output.ToString().Replace("\r", ""));
		Assert.True(Player.transform.position.y < Player.startPos.y - 15);
		Assert.Contains("Your name :  Your score :  Best score :  {Player}", overlay);
	}

	[Fact]
	public void ItemsSlowBlowUpOrSpeedUpTheHamster()
	{
		Game.Start();
		Game.Play();
		foreach (ItemType box in new[] { ItemType.HayBox, ItemType.WoodBox, ItemType.HayRoll })
		{
			// Each box is met at maxSpeed; one frame later the speed is near minSpeed, and the
			// box's model has shrunk 10 frames after that.
			Game.Set(Player, "speed", Player.maxSpeed);
			Item item = Place(box);
			Game.Do("frames 1");
			Assert.True(Speed < Player.minSpeed + 0.1f);
			Game.Do("frames 10");
			Assert.True(item.Model.transform.localScale.x < 1);
		}
		Assert.Equal(3, Game.Output.ToString().Split("sound: soundHit").Length - 1);
		// Exactly one ParticleEmitter is found among the children of the live hay boxes.
		Assert.Single(Game.Get<Item[]>(Game.Generator, "items").Where(i => i != null && i.Type == ItemType.HayBox).SelectMany(i => i.GetComponentsInChildren<ParticleEmitter>()));

		Place(ItemType.SpeedUp);
		Game.Do("frames 10");
		// A speed-up first makes the hamster glow through its emission colour; 60 frames in, it is
		// in RocketRun above maxSpeed with the reactor emitting.
		Assert.NotEqual(0, Player.GetComponentsInChildren<Renderer>()[0].material.GetColor("_Emission").r);
		Game.Do("frames 50");
		Assert.Equal("RocketRun", State);
		Assert.True(Speed > Player.maxSpeed);
		Assert.True(Player.reactor.GetComponent<ParticleEmitter>().emit);
		Assert.Contains("sound: soundEngineStart\nsound: soundSpeedUp\naudio SoundReactor: play", Game.Output.ToString().Replace("\r", ""));
		Game.Set(Game.Track, "pitch", 0f);
		Vector3[] positions = Game.Get<Vector3[]>(Game.Track, "positions");
		// With pitch 0 and segment 5 made a hole, a rocket run passes over it without falling.
		positions[5].x = -1;
		Game.Do("frames 1");
		Assert.Equal("RocketRun", State);
		positions[5].x = 1;
		// The rocket run ends by itself within 600 frames, back to Running with the reactor sound
		// stopped.
		for (int i = 0; i < 600 && State == "RocketRun"; i++)
		{
			Game.Do("frames 1");
		}
		Assert.Equal("Running", State);
		Assert.Contains("audio SoundReactor: stop", Game.Output.ToString());

		Place(ItemType.Dynamite);
		Game.Do("frames 1");
		// Dynamite gives Booming with the explosion and then the long cry, and the run still
		// reaches the game-over overlay.
		Assert.Equal("Booming", State);
		Assert.Contains("sound: soundExplosion\nsound: soundCryLong", Game.Output.ToString().Replace("\r", ""));
		Assert.Contains("[Restart]", Game.RunToGameOver());
	}

	[Theory]
	[InlineData(ItemType.HayBox, false)]
	[InlineData(ItemType.WoodBox, true)]
	public void OnlyAHayBoxLeavesARocketRunAtSpeed(ItemType box, bool slows)
	{
		Game.Start();
		Game.Play();
		// SendMessage calls PickUpItem directly, so no item has to be placed.
		Player.gameObject.SendMessage("PickUpItem", ItemType.SpeedUp);
		Game.Do("frames 30");
		Place(box);
		Game.Do("frames 1");
		// After the speed-up, a hay box leaves the speed at or above maxSpeed, while a wood box
		// brings it below.
		Assert.Equal(slows, Speed < Player.maxSpeed);
	}

	[Fact]
	public void ItemsComeTowardThePlayerShadowsFadeWithDistanceAndItemsBehindArePutAway()
	{
		Game.Start();
		Game.Play();
		Item far = Place(ItemType.WoodBox, -40);
		Item near = Place(ItemType.WoodBox, -10);
		// Both boxes get the same x, so only their pitch differs.
		near.X = far.X = Player.transform.position.x + 5;
		float z = far.transform.position.z;
		Game.Do("frames 20");
		Assert.True(far.transform.position.z < z);
		// The farther box's shadow has a lower opacity.
		Assert.True(far.Shadow.renderer.material.GetColor("_Opacity").a < near.Shadow.renderer.material.GetColor("_Opacity").a);
		// A pitch of 10.5 lies behind the player; one frame later the item is dead and no active
		// Item is found on it.
		near.Pitch = 10.5f;
		Game.Do("frames 1");
		Assert.False(near.IsAlive);
		Assert.False(near.GetComponentsInChildren<Item>().Any());
		int count = Game.Get<int>(Game.Generator, "itemCount");
		// The next step of the generator takes the dead item out of the list, leaving one fewer.
		Game.Generator.Next();
		Assert.Equal(count - 1, Game.Get<int>(Game.Generator, "itemCount"));
	}

	[Fact]
	public void AHayRollTurnsBackAtEitherEnd()
	{
		Game.Start();
		Game.Play();
		Item roll = Place(ItemType.HayRoll, -30);
		// The roll is set past 9.95 moving right, and later past -11.95; at each end both DeltaX
		// and RollSpeed change sign.
		roll.X = 9.95f;
		roll.DeltaX = 6;
		roll.RollSpeed = -1;
		Game.Do("frames 2");
		Assert.True(roll.DeltaX < 0 && roll.RollSpeed > 0);
		roll.X = -11.95f;
		Game.Do("frames 2");
		Assert.True(roll.DeltaX > 0 && roll.RollSpeed < 0);
	}

	[Fact]
	public void SoundsAndMusicFollowTheSettings()
	{
		Game.Start();
		Game.Do("frames 1", "click backHelp", "click Settings", "click Music On", "frames 2");
		// Music off stops the menu music and plays it again at volume 0, and music on plays it at
		// volume 1.
		Assert.Contains("audio OutGameMusic: stop\naudio OutGameMusic: play, volume 0", Game.Output.ToString().Replace("\r", ""));
		Game.Do("click Music Off", "frames 1");
		Assert.EndsWith("audio OutGameMusic: play, volume 1", Game.Output.ToString().Trim());
		Game.Do("click Music On", "click Sounds On", "click Menu", "click Play", "hold Jump", "frames 5");
		Player.gameObject.SendMessage("PickUpItem", ItemType.SpeedUp);
		// With sound and music both off, jumping and a speed-up print no sound lines, the reactor
		// stays silent and the in-game music plays at volume 0.
		Assert.DoesNotContain("sound:", Game.Output.ToString());
		Assert.False(Game.Find<AudioSource>("SoundReactor").isPlaying);
		Assert.Contains("audio InGameMusic: play, volume 0", Game.Output.ToString());
	}

	[Fact]
	public void ASpeedUpPulsesAHalfSineOncePerPeriod()
	{
		Game.Start();
		Game.Play();
		Material material = Place(ItemType.SpeedUp, -30).Model.renderer.material;
		// Over 120 frames the emission is above zero on 35 to 37 of them and peaks near 1.
		float[] flash = Enumerable.Range(0, 120).Select(i => { Game.Do("frames 1"); return material.GetColor("_Emission").r; }).ToArray();
		Assert.InRange(flash.Count(f => f > 0), 35, 37);
		Assert.InRange(flash.Max(), 0.95f, 1f);
		int rise = System.Array.FindIndex(flash, f => f > 0);
		// Four frames after it rises the glow is higher, and at rise+17 it is lower than at
		// rise+13, which is the rise and fall of a half sine.
		Assert.True(flash[rise] < flash[rise + 4] && flash[rise + 17] < flash[rise + 13]);
	}
}
