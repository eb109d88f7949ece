/*
 * Checks TrackGenerator and Track directly, calling Next, SetDifficulty, Advance, OnHole and
 * HasEnoughSpaceToLand and setting private fields by reflection. Generate steps the generator one
 * segment at a time, records the length of each solid stretch and each hole, and collects every
 * item placed. A hole is made by setting x of vertex s*4+1 in the track's positions to -1.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the run rests on: how the generator lays the track and its items, and how the track tells
/// holes and room to land.
/// </summary>
public class TrackTests
{
	/// <summary>
	/// The arc of one segment in degrees, with 440 segments round the wheel: about 0.818.
	/// </summary>
	private const float SegmentArc = 360f / 440f;

	/// <summary>
	/// Runs the generator for that many segments: the stretches of solid track and of holes, and each item
	/// placed with the segment it was placed on.
	/// </summary>
	private static (List<int> solids, List<int> holes, List<(int segment, ItemType type, bool solid)> items) Generate(int segments)
	{
		List<int> solids = new List<int>(), holes = new List<int>();
		List<(int, ItemType, bool)> placed = new List<(int, ItemType, bool)>();
		// The count starts as if on solid track, so the first change to a hole closes a stretch.
		bool last = true;
		int length = 0;
		for (int s = 0; s < segments; s++)
		{
			bool solid = Game.Generator.Next();
			Item[] items = Game.Get<Item[]>(Game.Generator, "items");
			for (int i = 0; i < Game.Get<int>(Game.Generator, "itemCount"); i++)
			{
				placed.Add((s, items[i].Type, solid));
				// Each item is marked dead so the generator drops it, and the next step then lists
				// only new items.
				items[i].IsAlive = false;
			}
			if (solid != last)
			{
				(last ? solids : holes).Add(length);
				length = 0;
				last = solid;
			}
			length++;
		}
		// The first stretch of each kind is dropped because its start is not seen, and the stretch
		// still open at the end is never added.
		return (solids.Skip(1).ToList(), holes.Skip(1).ToList(), placed);
	}

	[Theory]
	[InlineData(0, 3, 10, 12, false)]
	[InlineData(4, 5, 4, 7, true)]
	[InlineData(15, 5, 2, 3, true)]
	public void EachLevelGivesItsStretchesAndItemKinds(int level, int maxHole, int minSolid, int maxSolid, bool hard)
	{
		Game.Start();
		Game.Do("frames 1");
		// Moving incomingRocketBatchStart to int.MaxValue keeps speed-ups out of the kinds that
		// are compared.
		Game.Set(Game.Generator, "incomingRocketBatchStart", int.MaxValue);
		Game.Generator.SetDifficulty(level);
		var (solids, holes, items) = Generate(4000);
		// Over 4000 segments every length in the range appears and no other; for example, level 0
		// gives holes of 1 to 3 and solid stretches of 10 to 12, with hay and wood boxes only.
		Assert.Equal(Enumerable.Range(1, maxHole), holes.Distinct().OrderBy(n => n));
		Assert.Equal(Enumerable.Range(minSolid, maxSolid - minSolid + 1), solids.Distinct().OrderBy(n => n));
		ItemType[] kinds = hard ? new[] { ItemType.HayBox, ItemType.WoodBox, ItemType.HayRoll, ItemType.Dynamite } : new[] { ItemType.HayBox, ItemType.WoodBox };
		Assert.Equal(kinds, items.Select(i => i.type).Distinct().OrderBy(t => t));
	}

	[Fact]
	public void ItemsGoOnlyOnSolidSegmentsAndApartFromTheLastSpeedUpOrSpeedDown()
	{
		Game.Start();
		Game.Do("frames 1");
		var (_, _, items) = Generate(3000);
		Assert.All(items, i => Assert.True(i.solid));
		Assert.Contains(items, i => i.type == ItemType.SpeedUp);
		foreach (var (segment, type, _) in items)
		{
			bool up = type == ItemType.SpeedUp;
			// No item of the other group, speed-up or not, lies in the 8 segments up to and
			// including this one.
			Assert.DoesNotContain(items, i => (i.type == ItemType.SpeedUp) != up && i.segment <= segment && segment - i.segment < 8);
		}
	}

	[Fact]
	public void SettingTheSameLevelAgainChangesNothing()
	{
		Game.Start();
		Game.Do("frames 1");
		Game.Generator.SetDifficulty(3);
		Game.Set(Game.Generator, "minSolidLength", 99);
		// Setting the same level again changes nothing, so the 99 stays; a new level sets
		// minSolidLength again, to 4 at level 4.
		Game.Generator.SetDifficulty(3);
		Assert.Equal(99, Game.Get<int>(Game.Generator, "minSolidLength"));
		Game.Generator.SetDifficulty(4);
		Assert.Equal(4, Game.Get<int>(Game.Generator, "minSolidLength"));
	}

	[Fact]
	public void TheLevelRisesEvery150Segments()
	{
		Game.Start();
		Game.Do("frames 1");
		// 149.5 segments give score 149 at level 0, one more segment passes 150 and gives level 1,
		// and 150 more give level 2.
		Game.Track.Advance(SegmentArc * 149.5f);
		Assert.Equal(149, Game.Track.Score);
		Assert.Equal(0, Game.Get<int>(Game.Generator, "lastDifficulty"));
		Game.Track.Advance(SegmentArc);
		Assert.Equal(1, Game.Get<int>(Game.Generator, "lastDifficulty"));
		Game.Track.Advance(SegmentArc * 150);
		Assert.Equal(2, Game.Get<int>(Game.Generator, "lastDifficulty"));
	}

	[Fact]
	public void AHoleUnderThePlayerCountsLateInAStepOnlyWhenTheNextSegmentIsAHoleToo()
	{
		Game.Start();
		Game.Do("frames 1");
		Vector3[] positions = Game.Get<Vector3[]>(Game.Track, "positions");
		positions[1 * 4 + 1].x = -1;
		Game.Set(Game.Track, "pitch", 0.5f * SegmentArc);
		// Segment 1 is a hole: halfway into the step it counts, but at 0.8 of the step it counts
		// only once segment 2 is a hole as well.
		Assert.True(Game.Track.OnHole());
		Game.Set(Game.Track, "pitch", 0.8f * SegmentArc);
		Assert.False(Game.Track.OnHole());
		positions[2 * 4 + 1].x = -1;
		Assert.True(Game.Track.OnHole());
	}

	[Fact]
	public void RoomToLandNeedsThatManySolidSegmentsAhead()
	{
		Game.Start();
		Game.Do("frames 1");
		// A fresh track has 8 solid segments ahead; with segment 2 a hole, room for 2 is found but
		// not for 3.
		Assert.True(Game.Track.HasEnoughSpaceToLand(8));
		Game.Get<Vector3[]>(Game.Track, "positions")[2 * 4 + 1].x = -1;
		Assert.True(Game.Track.HasEnoughSpaceToLand(2));
		Assert.False(Game.Track.HasEnoughSpaceToLand(3));
	}
}
