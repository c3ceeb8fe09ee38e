/*
 * Keeps one persistent GameStatus across scene loads and holds static friend lookups built from a
 * saved file. The file's records fill friendsFB (first field to second field) and mapIDs (third
 * field to first field). The player's own entry is added last. Name lookups chain through both
 * dictionaries: mapIDs turns the third-field id into the first-field id, and friendsFB gives its
 * value. It also caches avatar textures by id and reports how old a per-user save file is.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class GameStatus : MonoBehaviour {

	private static bool created = false;
	private static Dictionary<string, string> friendsFB = new Dictionary<string, string>();
	private static Dictionary<string, string> mapIDs = new Dictionary<string, string>();
	private static Dictionary<string, Texture> avatars = new Dictionary<string, Texture>();
	/// <summary>
	/// Set by Start. LoadFriends builds its file path from it, so it needs a Start to have run
	/// first.
	/// </summary>
	private static string path;
	public static GameStatus Instance = null;//The one instance of the class
	
	void Start () {
		path = Application.persistentDataPath;//TO USE IN SAVE FILE ON ANDROID

		// Only the first instance is kept and survives scene loads. Any later copy destroys its
		// GameObject and loads nothing.
		if( !created )
		{
			Instance = this;
			created = true;
			DontDestroyOnLoad ( this );
			
			//Load SavedFiles
			LoadFriends();
		}
		else
		{
			Destroy( this.gameObject );
		}
	}

	public static void LoadFriends()
	{
		//Load Data
		friendsFB.Clear();
		mapIDs.Clear();
		
        string myID = Codec.Encode("idGF");
        string myGameID = Codec.LoadInt(ResourceStringProvider.LookupString(14581)).ToString();

        if (FileHelper.FileExists(path + "/" + myID + ResourceStringProvider.LookupString(15780)))
		{
			string friendList = FileHelper.ReadAllText(path + "/" + myID + ResourceStringProvider.LookupString(15780));
			// Records are split on "/" and fields on ";". A record without exactly three fields,
			// such as the empty piece after a trailing "/", is skipped.
			string[] friends = friendList.Split(new string[]{"/"}, System.StringSplitOptions.None);
			for (int i = 0; i < friends.Length; i++)
			{
				string [] friend = friends[i].Split(new string[]{";"}, System.StringSplitOptions.None);
				if (friend.Length == 3)
				{
					friendsFB.Add(friend[0], friend[1]);
					mapIDs.Add(friend[2], friend[0]);
				}
			}
		}
		
		string friendIdFB = Codec.LoadString("idF");
		string nameFB     = Codec.LoadString("nameF");
		
		// Dictionary.Add throws if the key already exists, so a file record with the player's own
		// ids makes these adds throw.
		friendsFB.Add(friendIdFB, nameFB);
		mapIDs.Add(myGameID, friendIdFB);
    }

    public static string JoinFriendKeys()
    {
        string saida = string.Empty;

        foreach (KeyValuePair<string, string> friends in mapIDs)
        {
            // Joins the mapIDs keys in dictionary order: keys "7" and "12" give "7,12", and an
            // empty map gives "".
            if (saida != string.Empty)
            {
                saida += ",";
            }
            saida += friends.Key;
        }

        return saida;
    }

	public static string GetFriendName(string idGF)
	{
		string saida = string.Empty;
		string idFB = string.Empty;
		
		// A null or unknown idGF returns "". If the id is in mapIDs but its target is missing from
		// friendsFB, TryGetValue resets saida to null, and null is returned.
		if (idGF != null && mapIDs.TryGetValue( idGF, out idFB ))
		{
			friendsFB.TryGetValue( idFB, out saida );
		}
		
		return saida;
	}

    public static string GetFriendValue(string idFB)
    {
        string saida = string.Empty;

        if (idFB != null)
        {
            // A null id returns "", but an unknown one returns null, because a failed TryGetValue
            // sets its out value to null.
            friendsFB.TryGetValue(idFB, out saida);
        }   

        return saida;
    }

	public static string friendIdFB(string idGF)
	{
		string saida = string.Empty;
		if (idGF != null)
		{
			mapIDs.TryGetValue(idGF, out saida);
		}
		
		return saida;
	}
	
	/// <summary>
	/// Only the first texture for an id is kept. Later ones for the same id, and null ids or
	/// textures, are ignored.
	/// </summary>
	public static void CacheTexture(string idGF, Texture avatar)
	{
		if ( idGF != null
          && avatar != null
          && ! avatars.ContainsKey(idGF))
        {
			avatars.Add (idGF, avatar);
        }
	}
	
	public static Texture GetCachedTexture(string idGF)
	{
		if ( idGF != null
          && avatars.ContainsKey(idGF))
        {
			return avatars[idGF];
		}
		return null;
	}

    /// <summary>
    /// Gives the minutes since the user's file was last written, 0 to 1439. A null name, a missing
    /// file or an age of a day or more gives 1440. For example, 2 h 15 min old gives 2*60 + 15 =
    /// 135.
    /// </summary>
    public static int GetCacheAgeMinutes(string userSaveFile)
    {
        int minutes = 1440;
        string saveFile = userSaveFile;

        if (saveFile == null)
        {
            return minutes;
        }

        string idGF = "";
        idGF  = Codec.Encode("idGF_" + userSaveFile);

        if (FileHelper.FileExists(Application.persistentDataPath + "/" + idGF + ResourceStringProvider.LookupString(15780)))
        {

            FileInfo infoSave = new FileInfo(Application.persistentDataPath + "/" + idGF + ResourceStringProvider.LookupString(15780));
	        System.TimeSpan diffDateMin = System.DateTime.UtcNow - infoSave.LastWriteTimeUtc;
            if (diffDateMin.Days == 0)
            {
                minutes = (diffDateMin.Hours * 60) + diffDateMin.Minutes;
            }
        }

        return minutes;
    }
}
