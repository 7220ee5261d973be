/*
 * Plays the title music 0.7 seconds after wake if the Database enables music.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class TitleMusic : MonoBehaviour
{
    public AudioSource music;
	public Database DB;
	
	void Awake()
	{
	 	StartCoroutine(startMusic());
	    // Assigned before the coroutine's wait ends, so the later check can read it.
	    DB = (Database)GameObject.Find("**DATABASE").GetComponent("Database");
	}
	
	IEnumerator startMusic()
	{
		yield return new WaitForSeconds(0.7f);
	    if (DB.musicEnabled == true) 
	        music.Play();
	}
}
