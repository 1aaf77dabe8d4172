/// <summary>
/// Thirteen overridable anim element settings, numbered from 0 in declared order.
/// </summary>
public enum AnimElementOverrideType
{
	ParticleDelay,
	ParticleDuration,
	ProjectileDuration,
	ProjectileCurve,
	ScaleX,
	ScaleY,
	Alpha,
	PositionTweenDuration,
	ScaleTweenDuration,
	ColorTweenDuration,
	ScaleTweenMultiplicatorY,
	PositionTweenJumpOffset,
	SubElementRotation
}
