/*
 * Writes the float passed to Set into the named property of the assigned material.
 */
using UnityEngine;

public class SetMaterialFloat : MonoBehaviour
{
	public Material material;
	public string property;

	public void Set(float value)
	{
		material.SetFloat(property, value);
	}
}
