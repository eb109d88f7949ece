using UnityEngine;

/// <summary>
/// Kongregate.
/// </summary>
public class Kongregate : MonoBehaviour {

	/// <summary>
	/// Whether the API is loaded.
	/// </summary>
	public bool isLoaded;

	/// <summary>
	/// The user identifier.
	/// </summary>
	public string userId;

	/// <summary>
	/// The name of the user.
	/// </summary>
	public string userName;

	/// <summary>
	/// The game auth token.
	/// </summary>
	public string gameAuthToken;

	private void Awake()
	{
		isLoaded = false;
		// Runs script in the hosting page. The callback targets a GameObject named "Kongregate",
		// and isLoaded stays false when the support script is absent.
		Application.ExternalEval(@"
            if (typeof(kongregateUnitySupport) != 'undefined')
            {
                kongregateUnitySupport.initAPI('Kongregate', 'OnKongregateAPILoaded');
            }
        ");
	}

	public void SubmitStat(string statName, int value)
	{
		Application.ExternalCall("kongregate.stats.submit", statName, value);
	}

	/// <summary>
	/// Raises the kongregate user signed in event.
	/// </summary>
	/// <param name="userInfoString">User info string.</param>
	void OnKongregateUserSignedIn(string userInfoString) {
		// Expects "id|name|token". Fewer than three fields throws IndexOutOfRangeException.
		string[] userInfoParams = userInfoString.Split("|"[0]);
		userId = userInfoParams[0];
		userName = userInfoParams[1];
		gameAuthToken = userInfoParams[2];
	}

	/// <summary>
	/// Raises the kongregate API loaded event.
	/// </summary>
	/// <param name="userInfoString">User info string.</param>
	void OnKongregateAPILoaded(string userInfoString) {
		isLoaded = true;
		OnKongregateUserSignedIn(userInfoString);
      	// Registers a login listener so that a sign-in after load updates these fields through
      	// SendMessage.
      	Application.ExternalEval(@"
            kongregate.services.addEventListener('login', function()
                {
                    var services = kongregate.services;
                    var params=[services.getUserId(), services.getUsername(), services.getGameAuthToken()].join('|');
                    kongregateUnitySupport.getUnityObject().SendMessage('Kongregate', 'OnKongregateUserSignedIn', params);
                }
            );
        ");
    }
}
