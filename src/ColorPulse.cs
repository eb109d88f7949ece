/*
 * Makes a material's emission pulse: in each TotalPeriod-second cycle it flashes once in a sine
 * shape for PulseDuration seconds and then stays dark.
 */
using UnityEngine;

public class ColorPulse : MonoBehaviour {
	public float TotalPeriod;
	public float PulseDuration;
	public Color Emissive;

	private float elapsed;
	private Material mat;
	
	void Start()
	{
		elapsed = Random.value * TotalPeriod;
		mat = renderer.material;
	}
	
	void Update()
	{
		elapsed = (elapsed + Time.deltaTime) % TotalPeriod;
		float intensity = 0.0f; 
		if (elapsed < PulseDuration)
		{
			// This is half a sine wave. It is 0 at the start, peaks at 1 at PulseDuration/2 and
			// falls back to 0.
			intensity = Mathf.Sin(Mathf.PI * elapsed / PulseDuration);
		}
		Color emissive = intensity * Emissive; 
		mat.SetColor ("_Emission", emissive); 
	}
}
