using UnityEngine;

/// <summary>
/// Facebook side of the song list: jogData reloads the friends' data that GameStatus holds.
/// </summary>
public class FacebookController : MonoBehaviour {

	public void jogData () {
		GameStatus.LoadFriends ();
	}
}
