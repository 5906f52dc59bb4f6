/*
 * Keeps the VK button only on a Russian system language and the Facebook button only on others. A
 * click opens the matching page.
 */
using UnityEngine;

public class social_control : MonoBehaviour {
	public bool vk=false;
	public bool fb=false;

	// Use this for initialization
	void Start () {
		if (vk&&Application.systemLanguage != SystemLanguage.Russian)
			Destroy(gameObject);
		if (fb&&Application.systemLanguage == SystemLanguage.Russian)
				Destroy(gameObject);
	}
	
	void OnClick () {
		if (vk)
			Application.OpenURL ("http://www.vk.com/examplestudio");
		if (fb)
			Application.OpenURL ("http://www.facebook.com/examplegamepage");
	}
}
