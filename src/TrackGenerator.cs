using System;
using UnityEngine;

// The class is a monobehaviour so it can be
// attached to a game object in the scene.
public class TrackGenerator : MonoBehaviour
{
	// The following variables are magic numbers,
	// that hit a usability sweet spot, determined through
	// play testing.
	static int speedUpLength = 40;
	static int speedUpSlowDownLength = 10;
	/// <summary>
	/// With the defaults this is 50 segments after a speed up during which track pacing stays
	/// altered.
	/// </summary>
	static int totalSpeedUpEffect = speedUpLength + speedUpSlowDownLength;
	static int speedUpChainingLength = 53;
	static int speedUpChainingSlowDownLength = 12;
	/// <summary>
	/// With the defaults this is 65 segments, used instead of the plain window while chaining speed
	/// ups.
	/// </summary>
	static int totalSpeedUpChainingEffect = speedUpChainingLength + speedUpChainingSlowDownLength;
	// We hold items used in the game here.
	public GameObject hayBox;
	public GameObject woodBox;
	public GameObject hayRoll;
	public GameObject dynamite;
	public GameObject speedUp;
	
	// Based on difficulty factors,
	// and proportional to the number of items previously generated.
	// The requested proportion of speed downs to be hard box type items.
	float speedDownRollProportion = 0.0f;
	/// <summary>
	/// Checked only after the dynamite and roll rolls fail, each with a fresh random value, so the
	/// real share of wood boxes is lower than this number.
	/// </summary>
	float speedDownHardProportion = 0.0f;

	// Use a structure to contain pooled items.
	struct ItemInstance
	{
		public GameObject go;
		public Item item;
	}

	// Preallocated objects, to help manage memory better.
	// No temporary items need to be created after the scene begins,
	// and the items just need resetting as needed.
	ItemInstance[] poolHayBox;
	ItemInstance[] poolWoodBox;
	ItemInstance[] poolHayRoll;
	ItemInstance[] poolDynamite;
	ItemInstance[] poolSpeedUp;
	/// <summary>
	/// Each pool cycles through its own index, so once a pool wraps around, the oldest instance of
	/// that type is reused even if it is still on the track.
	/// </summary>
	int indexHayBox = 0;
	int indexWoodBox = 0;
	int indexHayRoll = 0;
	int indexDynamite = 0;
	int indexSpeedUp = 0;

	// Number of segments remaining in the current part of the track.
	int incomingLength = 0;
	
	/// <summary>
	/// Countdowns in track segments until the next speed down or speed up may be placed.
	/// </summary>
	int incomingSpeedDown = 0;
	int incomingSpeedUp = 0;
	int incomingRocketBatchStart = 0;
	int incomingRocketBatchEnd = 0;

	// The x position of the last item placed.
	float lastItemX = 0.0f;

	// The baseline difficulty setting.
	int minHoleLength = 1;
	int maxHoleLength = 6;
	int minHoleLengthRocket = 1;
	int maxHoleLengthRocket = 12;
	int minSolidLength = 2;
	int maxSolidLength = 10;
	int minSolidLengthRocket = 1;
	int maxSolidLengthRocket = 6;
	int minSpeedDownDist = 3;
	int maxSpeedDownDist = 10;
	int minSpeedUpDist = 15;
	int maxSpeedUpDist = 20;
	int minRocketBatchDist = 80;
	int maxRocketBatchDist = 120;
	int minRocketBatchLength = 5;
	int maxRocketBatchLength = 50;
	float speedDownDynamiteProportion = 0.1f;
	int minDistBetweenSpeedUpDown = 5;
	// Distance since we last made these object types
	int lastSpeedUp = 1000;
	int lastSpeedDown = 1000;

	// We start solid, so the run does not open on a hole.
	bool incomingSolid = true;
	// We start off not being in a rocket batch
	bool inRocketBatch = false;
	// We start off not chaining speed ups,
	// we need to hit a speed up before doing that.
	bool chainingSpeedUp = false;

	// Active track items
	Item[] items;
	int itemCount = 0;
	
	/// <summary>
	/// Starts at -1 so the first SetDifficulty call never returns early.
	/// </summary>
	int lastDifficulty = -1;
	
	// Constructors

	public TrackGenerator ()
	{
		// At most 50 items are tracked at once; AddItem drops any request beyond this.
		items = new Item[50];
	}

	// Regenerator setup
	
	// Change all variables back to the default setup we start with when game is StartGame.
	public void StartGame()
	{
		// Restart our track control variables
		incomingLength = 0;
		incomingRocketBatchEnd = 0;

		// Reset far past every window so the run does not begin inside a speed up pacing window.
		lastSpeedUp = 1000;
		lastSpeedDown = 1000;
		lastItemX = 0.0f;
		incomingSolid = true;
		// We don't start in a rocket batch.
		inRocketBatch = false;

		// We don't start chaining speed ups
		chainingSpeedUp = false;

		// Put the speed down start off at maximum so
		// that we start out having to
		// wait for a set amount of distance before we start
		// getting item boxes.
		incomingSpeedDown = maxSpeedDownDist;
		// The first rocket batch cannot start before this many segments.
		incomingRocketBatchStart = maxRocketBatchDist;
		// Max speed ups so we don't start on top of a rocket boost
		incomingSpeedUp = 5000000;

		// Remove all items from the track, because we're starting a new run
		itemCount = 0;

		// Remove all items from pooled game objects
		ClearItems(poolHayBox);
		// Pools are null before Start has run; ClearItems skips them in that case.
		ClearItems(poolWoodBox);
		ClearItems(poolHayRoll);
		ClearItems(poolDynamite);
		ClearItems(poolSpeedUp);

		// Set baseline difficulty
		SetDifficulty(0);
		
	}

	// Preallocation

	// Prepare an item pool, regenerating it each time,
	// if we started a new game and we're returning to the play screen
	// and previously the scene already existed from an older game before
	// regeneration etc.
	void InitPool(ref ItemInstance[] pool, ref int index, GameObject go, int count)
	{
		// Reset index
		index = 0;
		// Destroy previously allocated items, if there were any.
		if (pool != null) {
			foreach (ItemInstance itemInstance in pool) {
				// Pooled objects are children of this object, so they must be destroyed explicitly
				// when a pool is rebuilt.
				Destroy(itemInstance.go);
			}
		}
		// Create a new array of items
		pool = new ItemInstance[count];
		// Populate it with instances of the given prefab

		// Remember, that because we want to pool these objects,
		// we have them start off inactive and then activate them
		// into play when needed.
		for (int i = 0; i < count; ++i)
		{
			pool[i].go = Instantiate(go) as GameObject;
			pool[i].item = pool[i].go.GetComponent<Item>();
			pool[i].go.transform.parent = transform;
			// Pooled items stay inactive until NewItem hands them out.
			pool[i].go.SetActiveRecursively(false);
		}
	}

	void ClearItems(ItemInstance[] pool)
	{
		// If we have previous instances of items
		// to deactivate
		if (pool != null) {
			foreach (ItemInstance itemInstance in pool)
			{
				itemInstance.go.SetActiveRecursively(false);
			}
		}
	}

	// Get a new item of the given type list and increment the list loop index
	// We're looping here, so a revolving pool of items is how this works
	ItemInstance NewItem(ItemInstance[] pool, ref int index)
	{
		ItemInstance theItem = pool[index];
		// Wraps round, so a pool of 15 hands out indices 0 to 14 and then 0 again.
		index = (index+1) % pool.Length;

		// Activate the pooled item
		theItem.go.SetActiveRecursively(true);
		// Reset its attributes to their defaults
		theItem.item.Reset();
		return theItem;
	}

	// Start the game
	void Start ()
	{
		// These magic numbers were determined through play tests.
		InitPool (ref this.poolHayBox, ref this.indexHayBox, this.hayBox, 5+10);
		// Each obstacle pool holds 15 instances; a speed up pool holds 6.
		InitPool (ref this.poolWoodBox, ref this.indexWoodBox, this.woodBox, 5+10);
		InitPool (ref this.poolHayRoll, ref this.indexHayRoll, this.hayRoll, 5+10);
		InitPool (ref this.poolDynamite, ref this.indexDynamite, this.dynamite, 5+10);
		InitPool (ref this.poolSpeedUp, ref this.indexSpeedUp, this.speedUp, 6);
		
		// Restart from beginning
		StartGame();
	}
	
	// Level generation
	
	// We start with a solid course.
	
	// A path is generated by using one of two states,
	// a "solid" path or a "hole" path,
	// and have either a minimum or a maximum part length
	// for part of the track.
	
	// For this type, we toggle the incomingSolid state
	// between holes and solids every incomingLength segment.
	protected void NextPart(int minSolid, int maxSolid, int minHole, int maxHole) {
		// We count down our current stretch,
		--incomingLength;
		// but the instant it runs out,
		if (incomingLength <= 0) {
			// We invert our state, say from incoming hole to incoming solid
			incomingSolid = !incomingSolid;
			// Unity's integer Random.Range excludes the maximum, so a range of 2 to 10 gives
			// stretches of 2 to 9 segments.
			if (incomingSolid) {
				// And add a new stretch according to whether we're on a
				// solid section of the track or a hole section.
				incomingLength = UnityEngine.Random.Range(minSolid, maxSolid);
			} else {
				incomingLength = UnityEngine.Random.Range(minHole, maxHole);
			}
		}
	}
	
	void AddItem (ItemType it, float x)
	{
		// When the active list is full the item is dropped, not placed.
		if (itemCount >= items.Length) {
			return;
		}
		ItemInstance i;
	    // Allocate bonus item (pulled out of the pool)
		switch (it) {
		  	// Any type without its own case, HayBox included, is taken from the hay box pool.
		  	default:
			  	i = NewItem(poolHayBox, ref indexHayBox);
				break;
		  	case ItemType.WoodBox:
			  	i = NewItem(poolWoodBox, ref indexWoodBox);
				break;
		  	case ItemType.HayRoll:
			  	i = NewItem(poolHayRoll, ref indexHayRoll);
				break;
		  	case ItemType.Dynamite:
			  	i = NewItem(poolDynamite, ref indexDynamite);
				break;
		  	case ItemType.SpeedUp:
				i = NewItem(poolSpeedUp, ref indexSpeedUp);
				break;
		}
		// Set a new x position
		Item item = i.item;
		item.X = x;
		switch(it) {
		  	case ItemType.HayBox:
		  	case ItemType.WoodBox:
				// Set a random angle for the item
		        item.Yaw = UnityEngine.Random.value*360f;
				// And place them on the ground
				item.Height = 0;
				break;
		  	case ItemType.SpeedUp:
		  	case ItemType.Dynamite:
				// No angle for these two item types
		        item.Yaw = 0f;
				// Place them on the ground
				item.Height = 0;
				break;
		  	case ItemType.HayRoll:
				// No angle for this item type
		        item.Yaw = 0f;
				// So rolls will either roll inners or outwards            
				if (UnityEngine.Random.value > 0.5)
				{
					item.DeltaX = 6.0f;
				} else {
					item.DeltaX = -6.0f;
				}
				// Rolls are lifted by their radius so they sit on the track.
				item.Height = 3.25f;
				// Restart with the roll rotating to suggest lateral movement, independent of the
				// track surface.            
				item.RollSpeed = -(item.DeltaX / item.Height) * Mathf.Rad2Deg;
				break;
		}

		// Restart the item, setting up
		// its animation or its default settings
		item.Restart();
		
		// Put it in the list
		items[itemCount] = item;
		// Count it
		++itemCount;
	}
	
	// Run through the state and generate new items
	// during each track "tick" after moving forwards
	// with collision detection etc.
	public bool Next() {
		// Update all items in the world if they're moving (still alive)
		// or if they are dead, remove them
		for (int i = 0; i < itemCount; ) {
			// Dead items are removed by moving the last item into their slot, so order is not kept
			// and the same index is checked again.
			if (items[i].IsAlive) {
				items[i].Next();
				++i;
			} else {
				--itemCount;
				items[i] = items[itemCount];
				items[itemCount] = null;
			}
		}		
		
		// Advance the level
		// First deal with whether we're in the scope of rocket boosting
		if (chainingSpeedUp && lastSpeedUp <= totalSpeedUpChainingEffect) {
			// The final stretch of the chaining window, segments 53 to 65, forces solid track so
			// the boost ends on ground.
			if (lastSpeedUp >= speedUpChainingLength) {
				// If the chaining speed up hasn't finished its normal length,
				// don't change to holes yet
				incomingSolid = true;
			} else {
				NextPart(minSolidLengthRocket, maxSolidLengthRocket, minHoleLengthRocket, maxHoleLengthRocket);
			}
		} else if (lastSpeedUp <= totalSpeedUpEffect) {
			// The final stretch of the plain window, segments 40 to 50, forces solid track for the
			// same reason.
			if (lastSpeedUp >= speedUpLength) {
				// If the speed up hasn't finished its normal length,
				// don't change to holes yet
				incomingSolid = true;
			} else {
				NextPart(minSolidLengthRocket, maxSolidLengthRocket, minHoleLengthRocket, maxHoleLengthRocket);
			}
		} else {
			NextPart(minSolidLength, maxSolidLength, minHoleLength, maxHoleLength);
		}

		// Update the item box state etc.
		if (inRocketBatch) {
			--incomingSpeedUp;
			--incomingRocketBatchEnd;
			if(incomingRocketBatchEnd <= 0) {
				inRocketBatch = false;
				incomingRocketBatchStart = UnityEngine.Random.Range(minRocketBatchDist, maxRocketBatchDist);
			}
			// Speed ups go only on solid segments and not within minDistBetweenSpeedUpDown of the
			// last speed down.
			if (incomingSolid && incomingSpeedUp <= 0) {
				if (lastSpeedDown >= minDistBetweenSpeedUpDown) {
					// A speed up picked up before the last one finished its normal length starts a
					// chain, which uses the longer window.
					chainingSpeedUp = lastSpeedUp < speedUpLength;
					// Create a speed up item
					AddItem(ItemType.SpeedUp, getXBonus());
					incomingSpeedUp = UnityEngine.Random.Range(minSpeedUpDist, maxSpeedUpDist);
					lastSpeedUp = 0;
				}
			}
		} else {
			--incomingRocketBatchStart;
			if(incomingRocketBatchStart <= 0) {
				inRocketBatch = true;
				incomingRocketBatchEnd = UnityEngine.Random.Range(minRocketBatchLength, maxRocketBatchLength);
				// The first speed up of a batch can be placed on the next solid segment.
				incomingSpeedUp = 0;
			}
		}
		--incomingSpeedDown;
		// Like speed ups, speed downs go only on solid track and are kept apart from the last
		// speed up. If blocked, the countdown keeps falling so one is placed as soon as allowed.
		if (incomingSolid && incomingSpeedDown <= 0) {
			if (lastSpeedUp >= minDistBetweenSpeedUpDown) {
				if (UnityEngine.Random.value < speedDownDynamiteProportion) {
					AddItem(ItemType.Dynamite, getXBonus());
				} else if (UnityEngine.Random.value < speedDownRollProportion) {
					AddItem(ItemType.HayRoll, getXBonus());
				} else if (UnityEngine.Random.value < speedDownHardProportion) {
					AddItem(ItemType.WoodBox, getXBonus());
				} else {
					AddItem(ItemType.HayBox, getXBonus());
				}
				incomingSpeedDown = UnityEngine.Random.Range(minSpeedDownDist, maxSpeedDownDist);
				lastSpeedDown = 0;
			}
		}
		// Update counters
		++lastSpeedDown;
		++lastSpeedUp;
		// Tells the caller whether the next segment is solid or a hole.
		return incomingSolid;
	}

	// Random function producing an x position
	// distinct enough form the prior item position
	// to force the player to distinguish two separate items.
	float getXBonus() {
		// Uniform across the track width, from -11.5 to 11.5.
		float result = 23.0f*UnityEngine.Random.value - 11.5f;
		float difference = Mathf.Abs(result - lastItemX);
		
		// If difference is less than six units
		if (difference < 6.0f) {
			if (result > lastItemX) {
				// Clamp it to be 6 units from the last item
				result = lastItemX + 6.0f;
				// Shift it to be within [-11.5, 11.5], loop left discontinuity
				if (result > 11.5f) {
					result -= 23.0f;
				}
			} else {
				// Clamp it to be 6 units from the last item
				result = lastItemX - 6.0f;
				// Shift it to be within [-11.5, 11.5], loop right discontinuity
				if (result < -11.5f) {
					result += 23.0f;
				}
			}
		}

		// Remembered so the next call keeps its distance from this one.
		lastItemX = result;
		return result;
	}

	/// <summary>
	/// Levels above 14 all use the default settings; results are cached by level, so calling again
	/// with the same level keeps the current values.
	/// </summary>
	public void SetDifficulty(int difficulty) {

		// If the input parameter hasn't changed, drop out early
		if (difficulty == lastDifficulty) {
			return;
		} else {
			// Or remember what was last chosen.
			lastDifficulty = difficulty;
		}

		// Do some case logic to choose the appropriate difficulty
		switch (difficulty) {
			// Easy level 0
			case 0:
				minHoleLength = 1;
				maxHoleLength = 4;
				minHoleLengthRocket = 1;
				maxHoleLengthRocket = 6;
				minSolidLength = 10;
				maxSolidLength = 13;
				minSolidLengthRocket = 4;
				maxSolidLengthRocket = 10;
				minSpeedDownDist = 10;
				maxSpeedDownDist = 14;
				minDistBetweenSpeedUpDown = 8;
				speedDownDynamiteProportion = 0.0f;
				speedDownRollProportion = 0.0f;
				speedDownHardProportion = 0.15f;
				break;
			// Easy level 1
			case 1:
				minHoleLength = 1;
				maxHoleLength = 4;
				minHoleLengthRocket = 1;
				maxHoleLengthRocket = 6;
				minSolidLength = 8;
				maxSolidLength = 12;
				minSolidLengthRocket = 4;
				maxSolidLengthRocket = 8;
				minSpeedDownDist = 8;
				maxSpeedDownDist = 12;
				minDistBetweenSpeedUpDown = 6;
				speedDownDynamiteProportion = 0.0f;
				speedDownRollProportion = 0.0f;
				speedDownHardProportion = 0.25f;
				break;
			// Medium level 2 and on, varying primarily by the number
			// of item boxes given to the player
			// that are hard boxes.
			case 2:
				minHoleLength = 1;
				maxHoleLength = 5;
				minHoleLengthRocket = 1;
				maxHoleLengthRocket = 8;
				minSolidLength = 7;
				maxSolidLength = 10;
				minSolidLengthRocket = 3;
				maxSolidLengthRocket = 7;
				minSpeedDownDist = 7;
				maxSpeedDownDist = 11;
				minDistBetweenSpeedUpDown = 6;
				speedDownDynamiteProportion = 0.0f;
				speedDownRollProportion = 0.15f;
				speedDownHardProportion = 0.35f;
				break;
			// Medium level 3
			case 3:
				minHoleLength = 1;
				maxHoleLength = 5;
				minHoleLengthRocket = 1;
				maxHoleLengthRocket = 9;
				minSolidLength = 5;
				maxSolidLength = 9;
				minSolidLengthRocket = 3;
				maxSolidLengthRocket = 6;
				minSpeedDownDist = 6;
				maxSpeedDownDist = 10;
				minDistBetweenSpeedUpDown = 6;
				speedDownDynamiteProportion = 0.0f;
				speedDownRollProportion = 0.15f;
				speedDownHardProportion = 0.35f;
				break;
			// Medium level 4
			case 4:
				minHoleLength = 1;
				maxHoleLength = 6;
				minHoleLengthRocket = 1;
				maxHoleLengthRocket = 10;
				minSolidLength = 4;
				maxSolidLength = 8;
				minSolidLengthRocket = 3;
				maxSolidLengthRocket = 6;
				minSpeedDownDist = 6;
				maxSpeedDownDist = 9;
				minDistBetweenSpeedUpDown = 6;
				speedDownDynamiteProportion = 0.15f;
				speedDownRollProportion = 0.2f;
				speedDownHardProportion = 0.35f;
				break;
			// Medium level 5
			case 5:
				minHoleLength = 1;
				maxHoleLength = 6;
				minHoleLengthRocket = 1;
				maxHoleLengthRocket = 11;
				minSolidLength = 4;
				maxSolidLength = 7;
				minSolidLengthRocket = 3;
				maxSolidLengthRocket = 5;
				minSpeedDownDist = 5;
				maxSpeedDownDist = 8;
				minDistBetweenSpeedUpDown = 6;
				speedDownDynamiteProportion = 0.2f;
				speedDownRollProportion = 0.25f;
				speedDownHardProportion = 0.45f;
				break;
			// Hard variants.
			case 6:
			case 7:
				minHoleLength = 1;
				maxHoleLength = 6;
				minHoleLengthRocket = 1;
				maxHoleLengthRocket = 12;
				minSolidLength = 3;
				maxSolidLength = 6;
				minSolidLengthRocket = 3;
				maxSolidLengthRocket = 5;
				minSpeedDownDist = 5;
				maxSpeedDownDist = 8;
				minDistBetweenSpeedUpDown = 6;
				speedDownDynamiteProportion = 0.25f;
				speedDownRollProportion = 0.3f;
				speedDownHardProportion = 0.5f;
				break;
			case 8:
			case 9:
				minHoleLength = 1;
				maxHoleLength = 6;
				minHoleLengthRocket = 1;
				maxHoleLengthRocket = 12;
				minSolidLength = 2;
				maxSolidLength = 6;
				minSolidLengthRocket = 2;
				maxSolidLengthRocket = 5;
				minSpeedDownDist = 5;
				maxSpeedDownDist = 8;
				minDistBetweenSpeedUpDown = 6;
				speedDownDynamiteProportion = 0.25f;
				speedDownRollProportion = 0.35f;
				speedDownHardProportion = 0.55f;
				break;
			case 10:
			case 11:
				minHoleLength = 1;
				maxHoleLength = 6;
				minHoleLengthRocket = 1;
				maxHoleLengthRocket = 12;
				minSolidLength = 2;
				maxSolidLength = 5;
				minSolidLengthRocket = 1;
				maxSolidLengthRocket = 5;
				minSpeedDownDist = 4;
				maxSpeedDownDist = 8;
				minDistBetweenSpeedUpDown = 6;
				speedDownDynamiteProportion = 0.3f;
				speedDownRollProportion = 0.45f;
				speedDownHardProportion = 0.6f;
				break;
			case 12:
			case 13:
			case 14:
				minHoleLength = 1;
				maxHoleLength = 6;
				minHoleLengthRocket = 1;
				maxHoleLengthRocket = 12;
				minSolidLength = 2;
				maxSolidLength = 5;
				minSolidLengthRocket = 1;
				maxSolidLengthRocket = 4;
				minSpeedDownDist = 4;
				maxSpeedDownDist = 7;
				minDistBetweenSpeedUpDown = 6;
				speedDownDynamiteProportion = 0.35f;
				speedDownRollProportion = 0.55f;
				speedDownHardProportion = 0.7f;
				break;
			default:
				minHoleLength = 1;
				maxHoleLength = 6;
				minHoleLengthRocket = 1;
				maxHoleLengthRocket = 12;
				minSolidLength = 2;
				maxSolidLength = 4;
				minSolidLengthRocket = 1;
				maxSolidLengthRocket = 4;
				minSpeedDownDist = 3;
				maxSpeedDownDist = 7;
				minDistBetweenSpeedUpDown = 6;
				speedDownDynamiteProportion = 0.35f;
				speedDownRollProportion = 0.65f;
				speedDownHardProportion = 0.75f;
				break;
		}
	}
}
