/*
 * Holds a table of music entries, nine string columns per row, which other scripts read through
 * GetCell, GetRowCount and IsLoaded. At Start it picks one of two sources. The first is the 40-row
 * table built into getData. The second is an encrypted XML list cached in persistent storage,
 * chosen when the list version saved in PlayerPrefs is above versaoArquivo. Unless the loaded
 * scene is MapSel, updateMusList then asks the server for the newest version number, downloads and
 * caches a newer list, and passes it to loadOffData, which replaces the table and sets atualizado.
 */
using UnityEngine;
using System.Collections;
using System.Xml;

public class musListX : MonoBehaviour {
	
	/// <summary>
	/// Rows of nine strings. Column 2 is always "0" from both sources, and columns 4 and 8 stay
	/// null for a downloaded row that lacks the i or l attribute. It is null until getData or
	/// loadOffData has filled it.
	/// </summary>
	private string[,] mSData;
	/// <summary>
	/// Minute of the hour (0 to 59) of the last update check, mirrored in PlayerPrefs so a new
	/// instance within the same minute skips the check.
	/// </summary>
	private int maxmSL;
	/// <summary>
	/// Version of the cached downloaded list, mirrored in PlayerPrefs. It is 0 or at most
	/// versaoArquivo when the built-in table is in use.
	/// </summary>
	private int curmSL;
	/// <summary>
	/// Set only after a whole table is in mSData, so readers must wait for it before calling
	/// GetCell or GetRowCount.
	/// </summary>
	private bool MusJaOK;
	/// <summary>
	/// Raised only when a list downloaded during this run has been parsed into mSData, not when the
	/// cached list is loaded at Start.
	/// </summary>
	public bool atualizado;
	/// <summary>
	/// Version of the built-in table in getData. A server list is fetched only when its version
	/// number is above this.
	/// </summary>
	private int versaoArquivo = 29;
	
	/// <summary>
	/// Base URL that the version query and the list download are appended to.
	/// </summary>
	private string site = "http://games.example/app/";
	
	void Start () {
		// PlayerPrefs.GetInt returns 0 for a missing key, so a first run has curmSL 0 and takes
		// the built-in branch.
		maxmSL = PlayerPrefs.GetInt("maxmSL");
		curmSL = PlayerPrefs.GetInt("curmSL");
		
		// A saved version of at most 29 means no downloaded list is newer than the built-in table.
		// The table is then filled at once, and only an update check may follow.
		if (curmSL <= versaoArquivo) {
			getData ();
			
			if (Application.loadedLevelName != "MapSel")
				StartCoroutine (updateMusList ());
		} else if (FileHelper.FileExists (Application.persistentDataPath + "/" + Codec.StringToMD5Hash ("mus") + ".chi")) {
			// With onStart true, loadOffData starts the update check itself once the cached list
			// is parsed.
			StartCoroutine (loadOffData (true));
		} else {
			// A saved version above 29 with no cache file on disk cannot be used, so the version
			// is reset. The next server list above 29 is then downloaded again.
			PlayerPrefs.SetInt ("curmSL", 0);
			curmSL = 0;
			getData();
				
			if (Application.loadedLevelName != "MapSel")
				StartCoroutine (updateMusList ());
		}
	}

	/// <summary>
	/// Runs another update check from outside. It is still limited by the minute throttle in
	/// updateMusList.
	/// </summary>
	public void Refresh(){
		
		if (Application.loadedLevelName != "MapSel")
			StartCoroutine (updateMusList ());
		
	}
	
	/// <summary>
	/// Every path through the loop breaks, so the body runs at most once. The loop only gives the
	/// early exits a single form.
	/// </summary>
	private IEnumerator updateMusList ()
	{
		int lastUpdateM = System.DateTime.Now.Minute;
		
		while (true) {
			
			// Only the minute of the hour is compared. For example, a check at 10:15 stores 15, so
			// later calls at 10:15 or at 11:15 return without a request, while a call at 10:16
			// goes ahead.
			if (maxmSL == lastUpdateM || Application.internetReachability.ToString() == "NotReachable") {
				break;
			}
			// The minute is stored before the request, so a failed request also blocks further
			// checks during that minute.
			PlayerPrefs.SetInt ("maxmSL", lastUpdateM);
			maxmSL = lastUpdateM;
			
			WWW numUpdt = new WWW (site + "musv1.php");
			
			// Yields one frame at a time until the request ends, with or without an error.
			while (numUpdt.isDone == false) {
					yield return null;
				}
		
			if (string.IsNullOrEmpty (numUpdt.error)){
			
				int numPrUpdt;
			
				// A reply that is not an integer ends the check without any change.
				if (int.TryParse (numUpdt.text, out numPrUpdt)) {
					
					int numAtt = int.Parse(numUpdt.text);
				
					// For example, a server reply of 31 with curmSL 30 downloads the list. A reply
					// of 29, or of 30 with curmSL 30, does nothing.
					if (numAtt > versaoArquivo && numAtt > curmSL) {
						
						WWW www = new WWW (site + "musv2.php");
						
						while (www.isDone == false) {
							yield return null;
						}
				
						if (string.IsNullOrEmpty (www.error)) {
							// The cache file name is the MD5 hash of "mus" plus ".chi". Start and
							// loadOffData build the same name to find it.
							string hash = Codec.StringToMD5Hash ("mus");
							string path = Application.persistentDataPath + "/" + hash + ".chi";
					
							FileHelper.WriteAllBytes(path, www.bytes);
							// The version is saved only after the file is written, so a failed
							// download leaves the old version and cache in place.
							PlayerPrefs.SetInt ("curmSL", numAtt);
							curmSL = numAtt;
					
							// With onStart false, the parsed list sets atualizado instead of
							// starting another check.
							StartCoroutine (loadOffData (false));
						}
						break;
					}
				
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// Reads the cache file, decrypts it to XML, and rebuilds mSData from the children of its last
	/// top-level node. onStart chooses whether to follow up with an update check or to set
	/// atualizado.
	/// </summary>
	private IEnumerator loadOffData (bool onStart)
	{
		XmlDocument doc;
		bool arquivoOK = false;
		string data = "";
		string hash = Codec.StringToMD5Hash ("mus");
			
		doc = new XmlDocument ();
		// With no resolver, LoadXml does not fetch external resources such as DTDs named in the
		// document.
		doc.XmlResolver = null;
			
		// A missing file leaves arquivoOK false, which leads to the built-in fallback below.
		if (FileHelper.FileExists (Application.persistentDataPath + "/" + hash + ".chi")) {
			WWW www = new WWW ("file://" + Application.persistentDataPath + "/" + hash + ".chi");
			while (www.isDone == false) {
					yield return null;
				}
			data = www.text;
				
			string returnData = "";
			string key = "CHANGE_ME_DECRYPTION_KEY";
			XmlResponseParser decrypt = new XmlResponseParser();
			// Decrypt fills returnData with the plain XML text that the checks below test.
			decrypt.Decrypt(data, key, out returnData);

			// Text without both mES markers is treated as a failed decryption and is not parsed.
			if (returnData.Contains ("<mES>") && returnData.Contains ("</mES>")) {
				doc.LoadXml (returnData);
				
				// Uses the document's last top-level node, which must be named m4mi to count as a
				// list.
				XmlNode mapList = doc.LastChild;
					
				if (mapList.Name != "m4mi"){
					arquivoOK = false;
				}
				else{
					arquivoOK = true;
				}
					
				if (arquivoOK == true) {
				
					// The number of rows equals the number of child nodes. Each child must carry
					// m, n, c, o, p and s, while i and l are read only when present.
					mSData = new string[mapList.ChildNodes.Count,9];
						
					int i = 0;
					while (i < mapList.ChildNodes.Count) {
							
						mSData[i, 0] = mapList.ChildNodes.Item (i).Attributes ["m"].Value;
						mSData[i, 1] = mapList.ChildNodes.Item (i).Attributes ["n"].Value;
						// Column 2 is not read from the file. It starts at "0" as in the built-in
						// table.
						mSData[i, 2] = "0";
						mSData[i, 3] = mapList.ChildNodes.Item (i).Attributes ["c"].Value;
						if (mapList.ChildNodes.Item (i).Attributes ["i"] != null) {
							mSData[i, 4] = mapList.ChildNodes.Item (i).Attributes ["i"].Value;
						}
						mSData[i, 5] = mapList.ChildNodes.Item (i).Attributes ["o"].Value;
						mSData[i, 6] = mapList.ChildNodes.Item (i).Attributes ["p"].Value;
						mSData[i, 7] = mapList.ChildNodes.Item (i).Attributes ["s"].Value;
						if (mapList.ChildNodes.Item (i).Attributes ["l"] != null) {
							mSData[i, 8] = mapList.ChildNodes.Item (i).Attributes ["l"].Value;
						}
							
						i++;
					}
						
					// Set only after every row is filled, so IsLoaded never reports a half-built
					// table.
					MusJaOK = true;
						
					// In MapSel neither the update check nor the atualizado flag is triggered.
					if (Application.loadedLevelName != "MapSel") {
						if (onStart) {
							StartCoroutine (updateMusList ());
						} else {
							atualizado = true;
						}
					}
				}
			} else {
				arquivoOK = false;
			}
		}
		
		// Any failed check above replaces a previous table with the built-in one.
		if (arquivoOK == false) {
			// Only the saved preference is reset here. The curmSL field keeps its value for the
			// rest of this run.
			PlayerPrefs.SetInt ("curmSL", 0);
			getData ();
			
			if (Application.loadedLevelName != "MapSel")
				StartCoroutine (updateMusList ());
		}

	}
	
	/// <summary>
	/// Fills mSData with the fixed 40-row table at version versaoArquivo. Column 2 is "0" in every
	/// row, and column 4 is an empty string in all rows but the last.
	/// </summary>
	private void getData ()
	{
		// A new array replaces any downloaded table, so rows from an earlier list do not remain.
		mSData = new string[40, 9];
			mSData [0, 0] = "10";
			mSData [0, 1] = "Kitty Cat Caper";
			mSData [0, 2] = "0";
			mSData [0, 3] = "0";
			mSData [0, 4] = "";
			mSData [0, 5] = "1";
			mSData [0, 6] = "0";
			mSData [0, 7] = "0";
			mSData [0, 8] = "0";
			mSData [1, 0] = "2";
			mSData [1, 1] = "Scotland";
			mSData [1, 2] = "0";
			mSData [1, 3] = "0";
			mSData [1, 4] = "";
			mSData [1, 5] = "2";
			mSData [1, 6] = "5";
			mSData [1, 7] = "0";
			mSData [1, 8] = "0";
			mSData [2, 0] = "3";
			mSData [2, 1] = "Forest";
			mSData [2, 2] = "0";
			mSData [2, 3] = "0";
			mSData [2, 4] = "";
			mSData [2, 5] = "3";
			mSData [2, 6] = "1";
			mSData [2, 7] = "0";
			mSData [2, 8] = "0";
			mSData [3, 0] = "1";
			mSData [3, 1] = "Middle Ages";
			mSData [3, 2] = "0";
			mSData [3, 3] = "0";
			mSData [3, 4] = "";
			mSData [3, 5] = "10";
			mSData [3, 6] = "2";
			mSData [3, 7] = "0";
			mSData [3, 8] = "0";
			mSData [4, 0] = "9";
			mSData [4, 1] = "Battle with Chimes";
			mSData [4, 2] = "0";
			mSData [4, 3] = "1";
			mSData [4, 4] = "";
			mSData [4, 5] = "B";
			mSData [4, 6] = "A";
			mSData [4, 7] = "1";
			mSData [4, 8] = "0";
			mSData [5, 0] = "13";
			mSData [5, 1] = "Kitty Assault";
			mSData [5, 2] = "0";
			mSData [5, 3] = "6";
			mSData [5, 4] = "";
			mSData [5, 5] = "A";
			mSData [5, 6] = "0";
			mSData [5, 7] = "1";
			mSData [5, 8] = "0";
			mSData [6, 0] = "16";
			mSData [6, 1] = "Lucha Libre";
			mSData [6, 2] = "0";
			mSData [6, 3] = "3";
			mSData [6, 4] = "";
			mSData [6, 5] = "T";
			mSData [6, 6] = "0";
			mSData [6, 7] = "A";
			mSData [6, 8] = "0";
			mSData [7, 0] = "19";
			mSData [7, 1] = "Boss Battle Gym";
			mSData [7, 2] = "0";
			mSData [7, 3] = "3";
			mSData [7, 4] = "";
			mSData [7, 5] = "S";
			mSData [7, 6] = "H";
			mSData [7, 7] = "1";
			mSData [7, 8] = "0";
			mSData [8, 0] = "22";
			mSData [8, 1] = "Chess Panic";
			mSData [8, 2] = "0";
			mSData [8, 3] = "3";
			mSData [8, 4] = "";
			mSData [8, 5] = "C";
			mSData [8, 6] = "0";
			mSData [8, 7] = "1";
			mSData [8, 8] = "0";
			mSData [9, 0] = "24";
			mSData [9, 1] = "Hearts For Sale";
			mSData [9, 2] = "0";
			mSData [9, 3] = "3";
			mSData [9, 4] = "";
			mSData [9, 5] = "H";
			mSData [9, 6] = "A";
			mSData [9, 7] = "1";
			mSData [9, 8] = "0";
			mSData [10, 0] = "26";
			mSData [10, 1] = "Miracle Star";
			mSData [10, 2] = "0";
			mSData [10, 3] = "10";
			mSData [10, 4] = "";
			mSData [10, 5] = "E";
			mSData [10, 6] = "0";
			mSData [10, 7] = "A";
			mSData [10, 8] = "0";
			mSData [11, 0] = "28";
			mSData [11, 1] = "Hat Trick";
			mSData [11, 2] = "0";
			mSData [11, 3] = "10";
			mSData [11, 4] = "";
			mSData [11, 5] = "G";
			mSData [11, 6] = "T";
			mSData [11, 7] = "1";
			mSData [11, 8] = "0";
			mSData [12, 0] = "30";
			mSData [12, 1] = "At the Races";
			mSData [12, 2] = "0";
			mSData [12, 3] = "10";
			mSData [12, 4] = "";
			mSData [12, 5] = "B";
			mSData [12, 6] = "1";
			mSData [12, 7] = "1";
			mSData [12, 8] = "0";
			mSData [13, 0] = "32";
			mSData [13, 1] = "It Came from the Toilet";
			mSData [13, 2] = "0";
			mSData [13, 3] = "10";
			mSData [13, 4] = "";
			mSData [13, 5] = "k";
			mSData [13, 6] = "0";
			mSData [13, 7] = "1";
			mSData [13, 8] = "0";
			mSData [14, 0] = "34";
			mSData [14, 1] = "Robotic Future";
			mSData [14, 2] = "0";
			mSData [14, 3] = "10";
			mSData [14, 4] = "";
			mSData [14, 5] = "P";
			mSData [14, 6] = "1";
			mSData [14, 7] = "0";
			mSData [14, 8] = "0";
			mSData [15, 0] = "37";
			mSData [15, 1] = "Fright Night";
			mSData [15, 2] = "0";
			mSData [15, 3] = "10";
			mSData [15, 4] = "";
			mSData [15, 5] = "Q";
			mSData [15, 6] = "1";
			mSData [15, 7] = "1";
			mSData [15, 8] = "0";
			mSData [16, 0] = "39";
			mSData [16, 1] = "Fright Sham";
			mSData [16, 2] = "0";
			mSData [16, 3] = "10";
			mSData [16, 4] = "";
			mSData [16, 5] = "M";
			mSData [16, 6] = "1";
			mSData [16, 7] = "1";
			mSData [16, 8] = "0";
			mSData [17, 0] = "41";
			mSData [17, 1] = "Stone Gargoyles";
			mSData [17, 2] = "0";
			mSData [17, 3] = "10";
			mSData [17, 4] = "";
			mSData [17, 5] = "j";
			mSData [17, 6] = "0";
			mSData [17, 7] = "1";
			mSData [17, 8] = "0";
			mSData [18, 0] = "44";
			mSData [18, 1] = "It's Not Fair!";
			mSData [18, 2] = "0";
			mSData [18, 3] = "10";
			mSData [18, 4] = "";
			mSData [18, 5] = "%";
			mSData [18, 6] = "C";
			mSData [18, 7] = "0";
			mSData [18, 8] = "0";
			mSData [19, 0] = "49";
			mSData [19, 1] = "Chives Repair";
			mSData [19, 2] = "0";
			mSData [19, 3] = "10";
			mSData [19, 4] = "";
			mSData [19, 5] = "u";
			mSData [19, 6] = "1";
			mSData [19, 7] = "1";
			mSData [19, 8] = "0";
			mSData [20, 0] = "51";
			mSData [20, 1] = "Enemy's Turf";
			mSData [20, 2] = "0";
			mSData [20, 3] = "10";
			mSData [20, 4] = "";
			mSData [20, 5] = "w";
			mSData [20, 6] = "C";
			mSData [20, 7] = "1";
			mSData [20, 8] = "0";
			mSData [21, 0] = "53";
			mSData [21, 1] = "Twilight Zone";
			mSData [21, 2] = "0";
			mSData [21, 3] = "10";
			mSData [21, 4] = "";
			mSData [21, 5] = "3";
			mSData [21, 6] = "0";
			mSData [21, 7] = "1";
			mSData [21, 8] = "0";
			mSData [22, 0] = "55";
			mSData [22, 1] = "Ruined City";
			mSData [22, 2] = "0";
			mSData [22, 3] = "10";
			mSData [22, 4] = "";
			mSData [22, 5] = ":";
			mSData [22, 6] = "A";
			mSData [22, 7] = "1";
			mSData [22, 8] = "0";
			mSData [23, 0] = "57";
			mSData [23, 1] = "Roskaball";
			mSData [23, 2] = "0";
			mSData [23, 3] = "10";
			mSData [23, 4] = "";
			mSData [23, 5] = "=";
			mSData [23, 6] = "0";
			mSData [23, 7] = "1";
			mSData [23, 8] = "0";
			mSData [24, 0] = "69";
			mSData [24, 1] = "Wild West";
			mSData [24, 2] = "0";
			mSData [24, 3] = "10";
			mSData [24, 4] = "";
			mSData [24, 5] = "M";
			mSData [24, 6] = "1";
			mSData [24, 7] = "1";
			mSData [24, 8] = "0";
			mSData [25, 0] = "71";
			mSData [25, 1] = "Just Me";
			mSData [25, 2] = "0";
			mSData [25, 3] = "10";
			mSData [25, 4] = "";
			mSData [25, 5] = "E";
			mSData [25, 6] = "0";
			mSData [25, 7] = "1";
			mSData [25, 8] = "0";
			mSData [26, 0] = "74";
			mSData [26, 1] = "Forest Temple?";
			mSData [26, 2] = "0";
			mSData [26, 3] = "10";
			mSData [26, 4] = "";
			mSData [26, 5] = "9";
			mSData [26, 6] = "1";
			mSData [26, 7] = "1";
			mSData [26, 8] = "0";
			mSData [27, 0] = "76";
			mSData [27, 1] = "Little One";
			mSData [27, 2] = "0";
			mSData [27, 3] = "10";
			mSData [27, 4] = "";
			mSData [27, 5] = "\\";
			mSData [27, 6] = "G";
			mSData [27, 7] = "1";
			mSData [27, 8] = "0";
			mSData [28, 0] = "78";
			mSData [28, 1] = "Invisible Chevrons";
			mSData [28, 2] = "0";
			mSData [28, 3] = "10";
			mSData [28, 4] = "";
			mSData [28, 5] = "]";
			mSData [28, 6] = "0";
			mSData [28, 7] = "1";
			mSData [28, 8] = "0";
			mSData [29, 0] = "91";
			mSData [29, 1] = "Statues Surprise";
			mSData [29, 2] = "0";
			mSData [29, 3] = "10";
			mSData [29, 4] = "";
			mSData [29, 5] = "b";
			mSData [29, 6] = "1";
			mSData [29, 7] = "1";
			mSData [29, 8] = "0";
			mSData [30, 0] = "94";
			mSData [30, 1] = "Fright Night Night";
			mSData [30, 2] = "0";
			mSData [30, 3] = "10";
			mSData [30, 4] = "";
			mSData [30, 5] = "X";
			mSData [30, 6] = "1";
			mSData [30, 7] = "1";
			mSData [30, 8] = "0";
			mSData [31, 0] = "101";
			mSData [31, 1] = "Forest Boss";
			mSData [31, 2] = "0";
			mSData [31, 3] = "10";
			mSData [31, 4] = "";
			mSData [31, 5] = "j";
			mSData [31, 6] = "C";
			mSData [31, 7] = "1";
			mSData [31, 8] = "0";
			mSData [32, 0] = "105";
			mSData [32, 1] = "Seasons of Discontent";
			mSData [32, 2] = "0";
			mSData [32, 3] = "10";
			mSData [32, 4] = "";
			mSData [32, 5] = "I";
			mSData [32, 6] = "A";
			mSData [32, 7] = "1";
			mSData [32, 8] = "0";
			mSData [33, 0] = "107";
			mSData [33, 1] = "If at first you don't...";
			mSData [33, 2] = "0";
			mSData [33, 3] = "10";
			mSData [33, 4] = "";
			mSData [33, 5] = "S";
			mSData [33, 6] = "0";
			mSData [33, 7] = "1";
			mSData [33, 8] = "0";
			mSData [34, 0] = "109";
			mSData [34, 1] = "Sinking Ship";
			mSData [34, 2] = "0";
			mSData [34, 3] = "10";
			mSData [34, 4] = "";
			mSData [34, 5] = "K";
			mSData [34, 6] = "J";
			mSData [34, 7] = "1";
			mSData [34, 8] = "0";
			mSData [35, 0] = "111";
			mSData [35, 1] = "Final Level?";
			mSData [35, 2] = "0";
			mSData [35, 3] = "10";
			mSData [35, 4] = "";
			mSData [35, 5] = "O";
			mSData [35, 6] = "0";
			mSData [35, 7] = "1";
			mSData [35, 8] = "0";
			mSData [36, 0] = "114";
			mSData [36, 1] = "When Rains Were Diamonds...";
			mSData [36, 2] = "0";
			mSData [36, 3] = "10";
			mSData [36, 4] = "";
			mSData [36, 5] = "S";
			mSData [36, 6] = "1";
			mSData [36, 7] = "1";
			mSData [36, 8] = "0";
			mSData [37, 0] = "116";
			mSData [37, 1] = "Good vs. Best";
			mSData [37, 2] = "0";
			mSData [37, 3] = "10";
			mSData [37, 4] = "";
			mSData [37, 5] = "Q";
			mSData [37, 6] = "0";
			mSData [37, 7] = "1";
			mSData [37, 8] = "0";
			mSData [38, 0] = "122";
			mSData [38, 1] = "10000 Years War";
			mSData [38, 2] = "0";
			mSData [38, 3] = "10";
			mSData [38, 4] = "";
			mSData [38, 5] = "W";
			mSData [38, 6] = "1";
			mSData [38, 7] = "1";
			mSData [38, 8] = "0";
			mSData [39, 0] = "124";
			mSData [39, 1] = "Bdsyhhe";
			mSData [39, 2] = "0";
			mSData [39, 3] = "10";
			mSData [39, 4] = "dhshsh131.mp3";
			mSData [39, 5] = "sb";
			mSData [39, 6] = "C";
			mSData [39, 7] = "1";
			mSData [39, 8] = "";
				
				
				
		// The built-in table is complete at this point, so it counts as loaded right away.
		MusJaOK = true;
	}
	
	/// <summary>
	/// Returns the raw string with no conversion. An index outside the table throws
	/// IndexOutOfRangeException, and the call fails while mSData is still null.
	/// </summary>
	public string GetCell(int row, int column){
		return (mSData[row,column]);
	}
	
	/// <summary>
	/// Gives 40 for the built-in table, or the child count of m4mi for a downloaded list.
	/// </summary>
	public int GetRowCount(){
		return (mSData.GetLength(0));
	}
	
	/// <summary>
	/// False while Start is still reading the cached file, so callers should check it before
	/// reading cells.
	/// </summary>
	public bool IsLoaded(){
		return (MusJaOK);
	}
}
