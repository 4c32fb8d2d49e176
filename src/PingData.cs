/*
 * Serializable record of ping timestamps, with a flag marking server-origin pings.
 */
using System;
using UnityEngine.Networking;


[System.Serializable]
public class PingData  // can't send a class thats not serializable...
{
	public bool isFromServer;
	public float startTime;
	public float receivedTime;
	public float returnTime;
}
