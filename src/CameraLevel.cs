/*
 * Lets a camera swap its rendered image for a fixed render texture while the level is paused,
 * optionally drawing it through a material, and exposes setters for perspective field of view and
 * orthographic size.
 */
using UnityEngine;

public class CameraLevel : MonoBehaviour 
{
	public RenderTexture renderTexture;
	public LevelBase mLevel;
	public Material mMaterial;

	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public void SetFOV(float fov)
	{
		camera.fieldOfView = fov;
	}

	public void SetSize(float size)
	{
		camera.orthographicSize = size;
	}

	void OnRenderImage(RenderTexture src, RenderTexture dest)
	{
		if(mLevel != null && mLevel.IsInPause() && renderTexture != null)
		{
			src.DiscardContents();
			if(mMaterial != null)
				Graphics.Blit(renderTexture, dest, mMaterial);
			else 
				Graphics.Blit(renderTexture, dest);
		}
		else
		{
			Graphics.Blit(src, dest);
		}
	}
}
