/*
 * Keeps the id of the logged-in user for analytics; reached through instance.
 */
using UnityEngine;

public class AnalyticsManager : MonoBehaviour
{
	public static AnalyticsManager instance;
	public string userID { get; private set; }

	void Awake()
	{
		instance = this;
	}

	public void SetUserID(string userID)
	{
		this.userID = userID;
	}
}
