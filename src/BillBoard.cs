/*
 * At start, shows one randomly chosen texture on the renderer's second material.
 */
using UnityEngine;

public class BillBoard : MonoBehaviour {

	public Texture[] textures;
	
	void Awake(){
	}
	void Start () {
		ChangeImage();
	}
	
	void ChangeImage () {
		int imageNR = Random.Range(0,textures.Length);
      renderer.materials[1].mainTexture = textures[imageNR];
	}
	
}
