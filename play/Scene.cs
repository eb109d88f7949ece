using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds in code what the Unity scene file would hold. The art is blank: each texture and sound clip is a
/// placeholder named after the field that holds it.
/// </summary>
public static class Scene
{
	/// <summary>
	/// Empties the engine and builds the menu, the music, the portal, the wheel, the player and the item prefabs.
	/// </summary>
	public static void Build()
	{
		Engine.Reset();
		GameObject menuObject = new GameObject("Menu");
		GameObject ingameMusic = new GameObject("InGameMusic");
		ingameMusic.AddComponent<AudioSource>();
		GameObject outgameMusic = new GameObject("OutGameMusic");
		outgameMusic.AddComponent<AudioSource>();
		outgameMusic.AddComponent<PlayMusic>();
		GameObject kongregate = new GameObject("Kongregate");
		kongregate.AddComponent<Kongregate>();

		GameObject wheel = new GameObject("Wheel");
		GameObject track = Child(wheel, "Track", 0);
		TrackGenerator generator = track.AddComponent<TrackGenerator>();
		generator.hayBox = Prefab("HayBox", ItemType.HayBox);
		generator.woodBox = Prefab("WoodBox", ItemType.WoodBox);
		generator.hayRoll = Prefab("HayRoll", ItemType.HayRoll);
		generator.dynamite = Prefab("Dynamite", ItemType.Dynamite);
		generator.speedUp = Prefab("SpeedUp", ItemType.SpeedUp);
		track.AddComponent<Track>();
		GameObject border = Child(wheel, "Border", 0);
		border.AddComponent<TrackBorder>();
		GameObject spokesL = Child(wheel, "SpokesL", -7.7f);
		spokesL.AddComponent<WheelSpokes>();
		GameObject spokesR = Child(wheel, "SpokesR", 7.7f);
		spokesR.AddComponent<WheelSpokes>();

		GameObject playerObject = new GameObject("Player");
		GameObject reactor = Child(playerObject, "Reactor", 0);
		reactor.AddComponent<ParticleEmitter>();
		GameObject sound = Child(playerObject, "Sound", 0);
		sound.AddComponent<AudioSource>();
		GameObject soundReactor = Child(playerObject, "SoundReactor", 0);
		soundReactor.AddComponent<AudioSource>();
		Child(playerObject, "Model", 0).AddComponent<MeshRenderer>();
		Animation animation = playerObject.AddComponent<Animation>();
		foreach (string clip in new[] { "run", "jump-up", "jump-down", "rocket" })
		{
			animation.AddClip(clip, 1);
		}
		// Against the item triggers of radius 1.5, a trigger event fires once the centres come
		// closer than 1 + 1.5 = 2.5.
		playerObject.AddComponent<SphereCollider>().radius = 1;
		Player player = playerObject.AddComponent<Player>();
		// This runs after AddComponent, so any Awake of Player ran before these fields were
		// filled.
		Placeholders(player);
		player.trackObject = track;
		player.borderObject = border;
		player.spokesLObject = spokesL;
		player.spokesRObject = spokesR;
		player.reactor = reactor;
		player.soundSource = sound;
		player.soundReactor = soundReactor;

		GUIMenu menu = menuObject.AddComponent<GUIMenu>();
		Placeholders(menu);
		menu.screen = GUIMenu.ScreenMenu.Help;
		menu.skin = Skin();
		menu.ingameSkin = Skin();
		menu.colorLogo = Color.white;
		menu.apparitionTime = 1;
		menu.ingameMusic = ingameMusic;
		menu.outgameMusic = outgameMusic;
		menu.kongregateObject = kongregate;
		menu.playerObject = playerObject;
		menu.wheelObject = wheel;
		menu.trackObject = track;
	}

	/// <summary>
	/// Setting parent keeps the world pose, so localPosition is set afterwards to place the child
	/// at x along the parent's x axis. The spokes, for example, sit at -7.7 and 7.7 either side of
	/// the wheel.
	/// </summary>
	private static GameObject Child(GameObject parent, string name, float x)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		child.transform.localPosition = new Vector3(x, 0, 0);
		return child;
	}

	/// <summary>
	/// Fills each texture and sound clip field with a blank one named after the field.
	/// </summary>
	private static void Placeholders(MonoBehaviour behaviour)
	{
		// GetFields with no flags returns only public fields, so private texture or clip fields
		// stay null.
		foreach (FieldInfo f in behaviour.GetType().GetFields())
		{
			if (f.FieldType == typeof(Texture2D))
			{
				f.SetValue(behaviour, new Texture2D { name = f.Name });
			}
			else if (f.FieldType == typeof(AudioClip))
			{
				f.SetValue(behaviour, new AudioClip { name = f.Name });
			}
		}
	}

	private static GUISkin Skin()
	{
		GUISkin skin = new GUISkin();
		// GetStyle takes the first style of a name and throws when none matches, so each style the
		// GUI names by string must be in this list.
		skin.customStyles = new[] { "highscorename", "highscorevalue", "centered", "background" }
			.Select(n => new GUIStyle { name = n }).ToArray();
		return skin;
	}

	/// <summary>
	/// An item prefab: the Item with its trigger, a model and a shadow; boxes have impact particles.
	/// </summary>
	private static GameObject Prefab(string name, ItemType type)
	{
		// isPrefab keeps the prefab and its children out of play, with no Awake, Update or trigger
		// checks until Instantiate copies it.
		GameObject prefab = new GameObject(name) { isPrefab = true };
		SphereCollider trigger = prefab.AddComponent<SphereCollider>();
		trigger.radius = 1.5f;
		trigger.isTrigger = true;
		Item item = prefab.AddComponent<Item>();
		item.Type = type;
		item.Model = Child(prefab, "Model", 0);
		item.Model.AddComponent<MeshRenderer>();
		item.Shadow = Child(prefab, "Shadow", 0);
		item.Shadow.AddComponent<MeshRenderer>();
		if (type == ItemType.SpeedUp)
		{
			ColorPulse pulse = item.Model.AddComponent<ColorPulse>();
			pulse.TotalPeriod = 1;
			pulse.PulseDuration = 0.3f;
			pulse.Emissive = Color.white;
		}
		if (type == ItemType.HayBox || type == ItemType.WoodBox)
		{
			// The impact prefab is no child of the item prefab, so each copy of the item keeps
			// pointing at this prefab, not at a copy.
			item.ImpactPrefab = new GameObject("Impact") { isPrefab = true };
			item.ImpactPrefab.AddComponent<ParticleEmitter>();
			// ImpactPosition lies inside the hierarchy, so each copy's field is remapped to that
			// copy's own child.
			item.ImpactPosition = Child(prefab, "ImpactPosition", 0).transform;
		}
		return prefab;
	}
}
