/*
 * Places an obstacle or pickup on the rim of a wheel of radius WheelRadius. Its position is a base
 * point rotated about X by its own Pitch plus the static GlobalPitch, which Track updates. Next
 * moves Pitch by one segment, and once Pitch passes 10 degrees the object deactivates itself. On a
 * trigger hit it sends PickUpItem with its ItemType to the other object, stops colliding and
 * shrinks its model to zero. HayRoll items also roll from side to side.
 */
using UnityEngine;

public class Item : MonoBehaviour {
	/// <summary>
	/// Degrees per track segment: 360/440 = 0.8181818.
	/// </summary>
	private const float segmentArc = 0.8181818f;

	public ItemType Type = ItemType.HayBox;
	public GameObject Model;
	public GameObject Shadow;
	public GameObject ImpactPrefab; 
	public Transform ImpactPosition; 
	public float ShadowFallOffStart = 50.0f; 
	public float ShadowFallOffEnd = 500.0f; 
	
	public float X;
	public float DeltaX;
	public float DeltaScale;
	public float Pitch = -40.5f;
	public float Height;
	public float Yaw;
	public float Roll;
	public float RollSpeed;
	public float TotalTime;
	public float Scale = 1.0f;
	public float WheelRadius = 590.0f;
	public bool IsAlive = true;

	static public float GlobalPitch;

	private Vector3 basePos;
	private Transform trans;
	private Transform modelTrans;
	private bool CollisionOn = true;
	private float lastShadowOpacityUpdate;

	/// <summary>
	/// Resets motion and state fields to their defaults but leaves X and the transforms alone.
	/// Restart applies these values to the transforms.
	/// </summary>
	public void Reset()
	{
		DeltaX = 0.0f; 
		Pitch = -40.5f;
		Scale = 1.0f;
		DeltaScale = 0.0f;
		Height = 0.0f;
		Yaw = 0.0f;
		Roll = 0.0f;
		RollSpeed = 0.0f;
		TotalTime = 0.0f;
		IsAlive = true;
		CollisionOn = true; 
		lastShadowOpacityUpdate = 0.0f; 
 	}

	void Awake()
	{
		trans = transform;
		modelTrans = Model.transform;
		Restart();
	}
	
	public void Restart()
	{
		// The base point sits straight below the wheel centre at distance WheelRadius. Rotating it
		// about X moves it along the rim.
		basePos = new Vector3(X, -WheelRadius, 0.0f);
		modelTrans.localRotation = Quaternion.Euler(new Vector3(0,Yaw,0));
		modelTrans.localPosition = new Vector3(0,Height,0);
		modelTrans.localScale = new Vector3(Scale, Scale, Scale); 
		UpdateTransform();
	}
	
	private void UpdateTransform()
	{
		Quaternion rot = Quaternion.Euler(new Vector3(Pitch+GlobalPitch,0,0));
		Matrix4x4 mat = Matrix4x4.TRS(Vector3.zero, rot, Vector3.one);
		trans.position = mat.MultiplyPoint3x4(basePos);
		trans.rotation = rot;
	}

	private void UpdateShadowOpacity()
	{
		lastShadowOpacityUpdate += Time.deltaTime; 
		// Runs at most once per 0.25 s of accumulated time. Opacity fades linearly from full at z
		// = ShadowFallOffStart to zero at ShadowFallOffEnd. With the defaults, z = 275 gives a
		// falloff of 0.5, and at Scale 1 the opacity is 0.3.
		if (lastShadowOpacityUpdate > 0.25f)
		{
			Material mat = Shadow.renderer.material; 
			float z = trans.position.z; 
			float fallOff = Mathf.Clamp( 1.0f - (z - ShadowFallOffStart) / (ShadowFallOffEnd - ShadowFallOffStart), 0.0f, 1.0f); 
			float opacity = 0.60f * Scale * fallOff; 
			mat.SetColor("_Opacity", new Color (1, 1, 1, opacity)); 
			lastShadowOpacityUpdate = 0.0f; 
		}
	}
	
	void Update () 
	{
		float dt = Time.deltaTime; 
		TotalTime += dt;

		// After a hit the model scales by DeltaScale per second, which is set to -2 on impact.
		// From scale 1 it reaches 0 after 0.5 s and is clamped there.
		if (!CollisionOn)
		{	
			Scale = Mathf.Max (0.0f, Scale + DeltaScale * dt);
			modelTrans.localScale = new Vector3(Scale, Scale, Scale);
		}

		UpdateShadowOpacity();

		switch (Type) 
		{
		case ItemType.HayRoll:
			Roll += dt * RollSpeed; 
			// The roll bounces between X = 10 and X = -12, flipping both sideways speed and roll
			// direction at each bound. A DeltaX of 0, as set on a hit, leaves X where it is.
			if (DeltaX > 0.0f)
			{
				X += dt * DeltaX; 
				if (X > 10)
				{
					DeltaX = -DeltaX; 
					RollSpeed = -RollSpeed; 
				}
			}
			else
			{
				X += dt * DeltaX; 
				if (X < -12)
				{
					DeltaX = -DeltaX; 
					RollSpeed =	-RollSpeed; 
				}
			}
			basePos.x = X;
			modelTrans.localRotation = Quaternion.Euler(new Vector3(0,0,Roll));
			break; 
		}

		// Once Pitch passes 10 degrees the item is marked dead and its whole hierarchy is
		// deactivated, so Update stops running for it.
		if (Pitch > 10)
		{
			IsAlive = false; 
			this.gameObject.SetActiveRecursively(false); 
		}
		UpdateTransform();
	}
	
	public void Next()
	{
		Pitch += segmentArc;
	}

	void OnTriggerEnter(Collider other) 
	{
		// Only the first contact counts. Clearing CollisionOn makes later contacts do nothing
		// until Reset. SendMessage calls PickUpItem on the scripts of the other object.
		if (CollisionOn)
		{
			other.gameObject.SendMessage ("PickUpItem", Type);
			DeltaScale = -2.0f; 
			DeltaX = 0.0f; 
			CollisionOn = false;

			if (ImpactPrefab != null)
			{
				// The particles are parented to the item so they move with it, and placed at
				// ImpactPosition's local offset.
				GameObject particles = Instantiate(ImpactPrefab, trans.position, Quaternion.identity) as GameObject;
				particles.transform.parent = transform;
				particles.transform.localPosition = ImpactPosition.localPosition;
			}
		}
	}

}
