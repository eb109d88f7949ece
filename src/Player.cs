/*
 * Drives the runner on the wheel track. While isPlaying is set, each frame reads input, moves the
 * runner sideways, steps a state machine (running, jumping up or down, rocket run, falling,
 * exploding), places the transform and times the animations. It then advances Track, TrackBorder
 * and both WheelSpokes by speed × dt: the runner never moves forward itself, the world turns under
 * it. Item sends PickUpItem here by SendMessage to change speed or state, and Track reports holes
 * and room to land. The static isGameOver becomes true once a fall or an explosion carries the
 * body far enough.
 */
using UnityEngine;

public class Player : MonoBehaviour {
	
	private enum State { Running, JumpingUp, JumpingDown, RocketRun, Falling, Booming };

	public bool isImmortal = false; 

	public bool isPlaying = false;  
	public Vector3 startPos = new Vector3(0.0f, -590.3f, 10.0f);
	public float minSpeed = 1.2f;
	public float maxSpeed = 7.2f;
	public float maxRocketSpeed = 21.599998f;
	public float acceleration = 1.2f;
	public float accelerationRocket = 9.6f;
	public float deceleration = 76.8f;
	public float horizontalSpeed = 30f;
	public float accelerometerSensibility = 4.0f;

	public GameObject trackObject;
	public GameObject borderObject; 
	public GameObject spokesLObject;
	public GameObject spokesRObject;
	
	public GameObject reactor; 
	public GameObject soundSource; 
	public GameObject soundReactor; 

	public AudioClip soundJump;
	public AudioClip soundHit;
	public AudioClip soundCryShort;
	public AudioClip soundFall;
	public AudioClip soundExplosion;
	public AudioClip soundCryLong;
	public AudioClip soundEngineStart;
	public AudioClip soundSpeedUp;

	public AudioSource soundSourceAudio; 
	
	public static bool isGameOver = false;

	public float bonusHighlightDuration = 0.5f;

	/// <summary>
	/// A new jump from Running needs the jump input to have been released first, so holding the
	/// button cannot chain jumps.
	/// </summary>
	private bool hasReleasedButtonSinceLastJump;
	private Vector3 ctrlAcceleration;
	private State state;
	private Vector3 posHamster;
	/// <summary>
	/// Vertical speed, in units per second, during jumps, falls and explosions.
	/// </summary>
	private float jumpDY;
	/// <summary>
	/// The height at which the upward phase ended. JumpingDown compares the remaining height with
	/// it to set the animation time.
	/// </summary>
	private float peakY;
	private float speed;
	private float rocketTime;
	private float yaw;
	private float pitch;
	private float bonusHighlight = 0.0f;
	private bool  bonusActivated = false; 
	private Material[] subMaterials; 
	private ParticleEmitter reactorTrailer; 
	
	private Track track;
	private TrackBorder border;
	private WheelSpokes spokesL;
	private WheelSpokes spokesR;

	// Animations
	private AnimationState animRun;
	private AnimationState animJumpUp;
	private AnimationState animJumpDown;
	
	private Transform trans;
	private AudioSource soundReactorAudio;

	void Start()
	{
		trans = transform;
		soundReactorAudio = soundReactor.audio; 
		soundSourceAudio = soundSource.GetComponent<AudioSource>(); 
		reactorTrailer = reactor.GetComponent<ParticleEmitter>(); 

		track = trackObject.GetComponent<Track>();
		border = borderObject.GetComponent<TrackBorder>();
		spokesL = spokesLObject.GetComponent<WheelSpokes>();
		spokesR = spokesRObject.GetComponent<WheelSpokes>();

		animRun = animation["run"];
		animJumpUp = animation["jump-up"];
		animJumpDown = animation["jump-down"];

		// Renderer.material gives each renderer its own material instance, so the emission flash
		// changes only this character.
		Renderer[] subRenderers = GetComponentsInChildren<Renderer>(); 
		subMaterials = new Material[subRenderers.Length]; 
		for (int i=0; i<subRenderers.Length; i++)
		{
			subMaterials[i] = subRenderers[i].material; 
		}

		StartGame(); 
	}

	private void PlaySound(AudioClip clip)
	{
		if (GameSettings.SoundOn)
		{
			soundSourceAudio.PlayOneShot(clip);
		}
	}
	/// <summary>
	/// Restores the start position, minimum speed, Running state and neutral rotation, and clears
	/// and stops the reactor particles.
	/// </summary>
	private void StartGame()
	{
		speed = minSpeed;
		state = State.Running;
		animation.Play ("run");
		posHamster = startPos;
		jumpDY = 0;
		peakY = 0;
		speed = minSpeed;
		rocketTime = 0.0f;
		yaw = 0.0f;
		pitch = 0.0f;
		isGameOver = false; 
		bonusHighlight = 0.0f; 
		bonusActivated = false; 
		hasReleasedButtonSinceLastJump = false; 
		ctrlAcceleration = Vector3.zero; 
		reactorTrailer.ClearParticles(); 
		reactorTrailer.emit = false; 
		isGameOver = false; 
	}
	
	void Update ()
	{
		if (!isPlaying)
		{
			// Clearing this while not playing means a jump needs a fresh release after play
			// resumes.
			hasReleasedButtonSinceLastJump = false;
			return;
		}

		// Get inputs (keyboard or multiple touch).
		bool jump;

		ctrlAcceleration.x = Input.GetAxis("Horizontal");
		// Any touch counts as jump input.
		jump = Input.GetButton("Jump") || Input.touchCount > 0;
		float dt = Time.deltaTime;
		bool canCtrl = state != State.Falling && state != State.Booming; 
		// When dt is 0, jumpPressed is false, which also sets the release flag below.
		bool jumpPressed = jump && dt > 0.0f;
		bonusHighlight = Mathf.Max (0, bonusHighlight - dt); 

		// Control horizontal movement.
		if (canCtrl)
		{
			// The sideways step is the axis value times accelerometerSensibility, capped at
			// horizontalSpeed × dt. For example, axis 1 at dt 0.02 asks for 4 but is capped to
			// 0.6. The position is then clamped to ±11.
			posHamster.x += Mathf.Clamp(ctrlAcceleration.x * accelerometerSensibility, -horizontalSpeed * dt, horizontalSpeed * dt);
			posHamster.x = Mathf.Clamp (posHamster.x, -11f, 11f);
		}
		
		// Handle rocket.
		rocketTime = Mathf.Max (0, rocketTime - dt);
		hasReleasedButtonSinceLastJump = hasReleasedButtonSinceLastJump || !jumpPressed; 

		switch (state)
		{
			case State.Running:
				// Speed eases toward maxSpeed. Above it, speed drops by deceleration per second;
				// below it, speed rises by acceleration per second, so going from 1.2 to 7.2 takes
				// 5 s.
				if (speed > maxSpeed) 
				{
					speed = Mathf.Max (maxSpeed, speed - deceleration * dt);
				} 
				else if (speed < maxSpeed)
				{							
					speed = Mathf.Min (maxSpeed, speed + acceleration * dt);
				}		
				posHamster.y = startPos.y;
				if (jumpPressed && hasReleasedButtonSinceLastJump)
				{
					PlaySound(soundJump);
					state = State.JumpingUp;
					jumpDY = 9.0f;
					animation.Play ("jump-up");
					hasReleasedButtonSinceLastJump = false;
				}
				break;
			case State.JumpingUp:
				if (speed > maxSpeed) 
				{
					speed = Mathf.Max (maxSpeed, speed - deceleration * dt);
				} 
				else if (speed < maxSpeed)
				{				
					speed = Mathf.Min (maxSpeed, speed + acceleration * dt);
				}
				// Holding jump applies a gentle gravity of 13.5 and letting go applies 81, so
				// holding longer jumps higher. Held throughout, the upward speed of 9 lasts 9/13.5
				// ≈ 0.67 s.
				if (jumpPressed) 
				{
					jumpDY -= 13.5f * dt; 
				}
				else
				{
					jumpDY -= 81*dt;
				}

				if (jumpDY < 0.0f)
				{
					// The peak is recorded before this frame's move, so the descent starts from
					// that height.
					peakY = posHamster.y;
					state = State.JumpingDown;
					animation.Play ("jump-down");
				}
				posHamster.y += jumpDY * dt; 
				break;
			case State.JumpingDown:
				// jump down.
				if (speed > maxSpeed) 
				{
					speed = Mathf.Max (maxSpeed, speed - deceleration * dt);
				} 
				else if (speed < maxSpeed)
				{				
					speed = Mathf.Min (maxSpeed, speed + acceleration * dt);
				}
				// The descent uses a gravity of 67.5, and landing snaps the body back to the track
				// height startPos.y.
				jumpDY -= 67.5f*dt;
				posHamster.y += jumpDY * dt;
				if (posHamster.y < startPos.y)
				{
					posHamster.y = startPos.y;
					state = State.Running;
					animation.Play ("run");
				}
				break;
			case State.Falling:
				speed = 0.0f;
				jumpDY -= 67.5f*dt;
				posHamster.y += jumpDY * dt;
				// The game ends once the body has dropped 15 units below the track.
				isGameOver = posHamster.y < startPos.y - 15; 
				break; 
			case State.Booming: 
				speed = 0.0f;
				jumpDY -= 67.5f*dt;
				posHamster.y += jumpDY * dt; 
				// The explosion throws the body back along z while spinning it. The game ends when
				// it is 15 below or 150 above the track height.
				posHamster.z -= 60*dt; 
				yaw += 270*dt;
				pitch += 90*dt;
				isGameOver = posHamster.y < startPos.y - 15 || posHamster.y > startPos.y + 150; 
				break; 
			case State.RocketRun:
				posHamster.y = startPos.y;
				// When rocketTime runs out, speed eases down, but Running resumes only if Track
				// reports enough solid segments ahead. Until then the state stays RocketRun at
				// ground height. The space needed grows with speed: at 21.6, additionalSpeed is 6,
				// so 2 + 6 = 8 segments are checked.
				if (rocketTime <= 0)
				{
					// we are at the end of rocket, we stop rocket mode
					speed = Mathf.Max(maxSpeed, speed - deceleration * dt);
					float additionalSpeed = 6.0f * speed / maxRocketSpeed; 
					int landingSize = 2 + (int) additionalSpeed; 
					if (track.HasEnoughSpaceToLand(landingSize)) 
					{
						state = State.Running; 
						animation.Play ("run");
						reactorTrailer.emit = false; 
					}
				}
				else
				{
					// Particle emission stops during the last half second of the rocket.
					if (rocketTime <  0.5f)
					{
						reactorTrailer.emit = false; 
					}
					// Handle acceleration.
					speed = Mathf.Min(maxRocketSpeed, speed + accelerationRocket * dt);
				}
				break; 
		}
		// manage sound for reactor. 
		if (state != State.RocketRun && soundReactorAudio.isPlaying)
		{
			soundReactorAudio.Stop(); 	
		}

		// Update hamster transform.
		trans.position = posHamster;
		trans.rotation = Quaternion.Euler (new Vector3(pitch,yaw,0));

		// Update animation speed.
		float animSpeed; 
		switch (state)
		{
			case State.Running:
				// The run animation plays at 1× at minSpeed and 2× at maxSpeed. It plays faster
				// while speed comes down from rocket levels.
				animSpeed = 1.0f +(speed - minSpeed)/(maxSpeed - minSpeed);
				animRun.speed = animSpeed;
				break;
			case State.JumpingUp:
				// The jump-up animation is set by the remaining upward speed: 9 maps to its start
				// and 0 to its end. It is capped just below the end.
				float timeUp = Mathf.Clamp(1.0f - jumpDY / 9f, 0.0f, 0.99f);
				animJumpUp.time = animJumpUp.length * timeUp;
				break;
			case State.JumpingDown:
				// The jump-down animation is set by how much of the peak height has been lost: the
				// start at the peak, the end at the ground.
				float timeDown = Mathf.Clamp(1.0f - (posHamster.y - startPos.y)/(peakY-startPos.y), 0.0f, 0.99f);
				animJumpDown.time = animJumpDown.length * timeDown;
				break;
		}
	
		// Update world movement.
		float d = speed * dt;
		// All four moving parts advance by the same distance, speed × dt.
		track.Advance(d);
		border.Advance(d);
		spokesL.Advance(d);
		spokesR.Advance(d);
		
		// Begin falling if on a hole.
		if (track.OnHole() && state == State.Running)
		{
			if (isImmortal)
			{
				track.Score = 0; 
			}
			else
			{
				state = State.Falling;
				animation.Play ("jump-down");
				// Setting the time to the clip length shows its last frame.
				animJumpDown.time = animJumpDown.length;
				PlaySound(soundCryShort);
				PlaySound(soundFall);
			}
		}


		// bonusHighlight counts down from bonusHighlightDuration, so the sine covers half a
		// period: dark at both ends and 0.75 in the middle. bonusActivated allows one more pass
		// once the timer reaches 0, and that pass writes zero emission to clear the glow.
		if (bonusHighlight > 0.0f || bonusActivated)
		{
			float c = 0.75f * Mathf.Abs(Mathf.Sin(bonusHighlight * Mathf.PI / bonusHighlightDuration)); 
			Color emission = new Color(c, c, c, 1.0f); 
			foreach(Material mat in subMaterials)
			{
				mat.SetColor("_Emission", emission);
			}
			bonusActivated = bonusHighlight > 0.0f; 
		} 
	}

	private void PickUpItem(ItemType it)
	{
		// Pickups are ignored during an explosion or a fall, or once the game is over.
		if (state == State.Booming || state == State.Falling || isGameOver)
		{
			return;
		}

		switch(it)
		{
			case ItemType.HayBox:
				// A hay box does not slow a rocket run, but a wood box or a hay roll always drops
				// speed to minSpeed.
				if (state != State.RocketRun)
    			{
					speed = minSpeed;
				}
				PlaySound(soundHit);
				break;
			case ItemType.WoodBox:
			case ItemType.HayRoll:
				speed = minSpeed;
				PlaySound(soundHit);
				break;
			case ItemType.Dynamite:
				// Dynamite launches the body upward at 60 in the Booming state, which ends the
				// game once the body falls 15 below the track.
				state = State.Booming; 
				reactorTrailer.emit = false; 
				speed = 0.0f; 
				jumpDY = 60; 
				animation.Play ("jump-up");
				PlaySound(soundExplosion);
				PlaySound(soundCryLong);
				break;
			case ItemType.SpeedUp:
				// Setup speed.
				if (rocketTime > 0)
				{
					speed = maxRocketSpeed;
				}
				else
				{
					speed = Mathf.Max(speed, maxSpeed);
				}
				rocketTime = 2;
				if (state != State.RocketRun)
				{
					PlaySound(soundEngineStart);
				}
				state = State.RocketRun;
				bonusHighlight = bonusHighlightDuration; 

				animation.Play ("rocket");
				reactorTrailer.emit = true; 
				PlaySound(soundSpeedUp);
				if (GameSettings.SoundOn)
				{
					soundReactorAudio.Play(); 
				}
				break;
		}
	}
}
