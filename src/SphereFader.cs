/*
 * Sets the material's _FadeIn float to whatever SetFade receives.
 */
using UnityEngine;

public class SphereFader : MonoBehaviour
{
	public Material Material;
	
	public void SetFade(float value)
	{
		Material.SetFloat("_FadeIn", value);
	}

	void Start()
	{
        
	}

	void Update()
	{
        
	}
}
