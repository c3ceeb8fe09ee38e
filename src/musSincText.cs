using UnityEngine;

[RequireComponent (typeof (GUITexture))]
public class musSincText : MonoBehaviour {

	private Texture2D webimage;

	// Use this for initialization
	void Start () {
	
		int fase = 0;
		int i = Codec.LoadInt ("fase");
		
		// Runs at most once. It only copies a positive stored value into fase, so 0 or a negative
		// value loads nothing.
		while (i > 0) {
			fase = i;
				
			break;
		}
			
		if (fase > 0) {
		
			// The cache name is the hash of "letra" + fase + ".png". For example, fase 3 hashes
			// "letra3.png".
			string hash = Codec.StringToMD5Hash ("letra" + fase + ".png");
			WWW www = new WWW ("file://" + Application.persistentDataPath + "/" + hash + ".chi");	
			// The texture is a placeholder until the read is done.
			while (!www.isDone) {
			}
			guiTexture.texture = www.texture;
		}
		
	}
	
	public void ReloadImage(){
	
		int fase = 0;
		int i = Codec.LoadInt ("fase");
		
		while (i > 0) {
			fase = i;
				
			break;
		}
			
		if (fase > 0) {
			
			string hash = Codec.StringToMD5Hash ("letra" + fase + ".png");
			WWW www = new WWW ("file://" + Application.persistentDataPath + "/" + hash + ".chi");	
			// The texture is a placeholder until the read is done.
			while (!www.isDone) {
			}
			guiTexture.texture = www.texture;
		
		}
	
	}
}
