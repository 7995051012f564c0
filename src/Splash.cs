/*
 * Spawns SplashPrefab at the first contact point of each new collision and destroys the spawned
 * copy one second later.
 */
using UnityEngine;

public class Splash : MonoBehaviour {

	public GameObject SplashPrefab;
	
	private ContactPoint lastContact;
	
	
	void OnCollisionEnter(Collision collisionInfo){
		lastContact = collisionInfo.contacts[0];
		MakeSplash(lastContact);
	}
	
	void MakeSplash (ContactPoint contact) {
		
		GameObject splashInstance;
		
		splashInstance = (GameObject)Instantiate(SplashPrefab, contact.point, Quaternion.identity);
		
		Destroy(splashInstance, 1.0f);
	}
}
