/*
 * Assigns _alphaTexture to the UITexture material's _AlphaTex slot on Awake, also in edit mode,
 * and again whenever SetMainTexture swaps the main texture.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MaskingShaderController : MonoBehaviour 
{
	public Texture2D _alphaTexture;

	private void Awake()
	{
		if (gameObject.GetComponent<UITexture>().material != null)
		{
			gameObject.GetComponent<UITexture>().material.SetTexture("_AlphaTex", _alphaTexture);
		}
	}

	public void SetMainTexture(Texture mainTex)
	{
		gameObject.GetComponent<UITexture>().mainTexture = mainTex;
		gameObject.GetComponent<UITexture>().material.SetTexture("_AlphaTex", _alphaTexture);
	}

	private void Update()
	{
	}
}
