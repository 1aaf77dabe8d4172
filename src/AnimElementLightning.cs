/*
 * Draws lightning by spawning LightningRay prefabs, one in Start and another each time the running
 * timer passes Frequency times the number already spawned. With Frequency 0.05, rays appear just
 * after 0, 0.05 and 0.10 seconds.
 */
using UnityEngine;

public class AnimElementLightning : MonoBehaviour
{
	public enum LightningType
	{
		CasterTargetArc,
		TargetLinear,
	}

	public float Frequency = 0.05f;
	
	public LightningType Type;
	public EOrientation CasterOrientation;
	public FloatRange Arc = new FloatRange(50.0f, 100.0f);
	public Vector3 StartOffset;
	public GameObject LightningRayPrefab;
	
	protected AnimElement animElement;
	protected int counter;
	protected float timer;
	
	void Start()
	{
		animElement = GetComponent<AnimElement>();
		
		CreateLightning();
	}
	
	void CreateLightning()
	{
		GameObject lightningRayGO = Instantiate(LightningRayPrefab);
		LightningRay lightningRay = lightningRayGO.GetComponent<LightningRay>();
		
		Vector3 offset = StartOffset;
		// Mirrors the x offset by the caster's facing, then starts at the caster's orientation
		// point for arcs or at the target for linear rays.
		offset.x *= animElement.Caster.Direction;
		
		Vector3 start;
		if (Type == LightningType.CasterTargetArc)
		{
			start = Utils.GetOrientationPosition(animElement.Caster, CasterOrientation) + offset;
		}
		else
		{
			start = animElement.TargetPosition + offset;
		}
		
		lightningRay.Init(start, animElement.TargetPosition, Arc.Random());
		
		counter++;
	}
	
	void Update()
	{
		timer += Time.deltaTime;
		
		if (timer > Frequency * counter)
		{
			CreateLightning();
		}
	}
}
