/*
 * Samples per-axis animation curves at a time t into position and rotation vectors. The duration
 * and relocation mode are only stored and exposed here.
 */
using UnityEngine;

public class TransformCurves : MonoBehaviour {

	public enum RelocationType
	{
		Translate,
		Position
	}

	public RelocationType position_changing_type = RelocationType.Translate;

	[SerializeField] float time;
	[Header("Position")]
	[SerializeField] AnimationCurve position_x;
	[SerializeField] AnimationCurve position_y;
	[SerializeField] AnimationCurve position_z;

	[Header("Rotation")]
	[SerializeField] AnimationCurve rotation_x;
	[SerializeField] AnimationCurve rotation_y;
	[SerializeField] AnimationCurve rotation_z;

	public float Time 
	{
		get
		{
			return time;
		}
	}

	/// <summary>
	/// Each axis is evaluated separately at the same t. For example, flat x and z curves with a
	/// varying y curve give vertical-only motion.
	/// </summary>
	public Vector3 GetPosition(float t)
	{
		return new Vector3(position_x.Evaluate(t),position_y.Evaluate(t),position_z.Evaluate(t));
	}

	public Vector3 GetRotation(float t)
	{
		return new Vector3(rotation_x.Evaluate(t),rotation_y.Evaluate(t),rotation_z.Evaluate(t));
	}
}
