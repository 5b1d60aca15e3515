/*
 * Keeps the first instance's object alive across scene loads and destroys every later instance,
 * using one static flag.
 */
using UnityEngine;

public class DontDestroy : MonoBehaviour 
{
	private static bool CREATED = false;
	void Awake () 
	{
		if (!CREATED) 
		{
			CREATED = true;
			DontDestroyOnLoad(this.gameObject);
		} else 
		{    
			Destroy(this.gameObject);
		}
	}
}
