/*
 * Finds the scene's Master in Awake, then asks it on Start to save data remotely.
 */
using UnityEngine;

public class ServerCheckIn : MonoBehaviour
{
	public Master master;
	
	private void Awake ()
	{
		master = (Master) FindObjectOfType(typeof(Master));	
	}
	
	private void Start ()
	{
		master.SaveDataToRemote();
	}
}
