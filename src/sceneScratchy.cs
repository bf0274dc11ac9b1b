/*
 * Start finds the Texture object and takes its UITexture's main texture; the as-cast leaves
 * ScratchTexture null for non-Texture2D textures.
 */
using UnityEngine;

public class sceneScratchy : MonoBehaviour {
	
	public GameObject ScratchSurface;
	public Texture2D ScratchTexture;
	
	public virtual void Start () {
		
		ScratchSurface = GameObject.Find("Texture");
		ScratchTexture = (((UITexture)ScratchSurface.GetComponent(typeof(UITexture))).mainTexture as Texture2D);
		
	}
	
	public virtual void Update () {
		
		Color ClearPixel = Color.white;
		ClearPixel.a = 0;
		
	}
}
