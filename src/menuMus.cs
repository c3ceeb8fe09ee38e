/*
 * Runs a song-selection menu. It waits for the song list component to finish loading, then builds
 * a scrolling column of row objects. It reads single touches each frame to scroll, tap rows and
 * press buttons, lets the player spend coins to unlock more rows, and downloads a song's files in
 * a coroutine before starting it. It also shows a leaderboard panel filled from a server or a
 * local cache. Fields carry state between these steps: `visibleCount` and `hiddenOffset` place
 * rows and bound scrolling, `selectedSong` decides whether `Update` handles the list (0) or a
 * panel (nonzero), and `inputBlockedUntil` pauses list input. `Start` must run first, because it
 * fetches the components and starts `loadAppList`, which sets `menuReady` only after the rows
 * exist.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System;

/// <summary>
/// Most scene objects are found by name through `GameObject.Find` with names from
/// `ResourceStringProvider.LookupString`, so renaming an object in the scene breaks the lookup with
/// a null reference at the point of use.
/// </summary>
public class menuMus : MonoBehaviour {
	protected fadeUI clFade;
	public Texture listaES;
	public Texture listaEN;
	public GameObject musList;
	public GameObject musListD;
	public GameObject musListBot;
	private musListX songList;
	/// <summary>
	/// Added to the bottom marker's local y to set how far the list may scroll.
	/// `UpdateUnlockButton` lowers it to 3 in one case, and `changeListMode` raises it back to 6 in
	/// steps.
	/// </summary>
	private float scrollMargin = 6.0f;
	/// <summary>
	/// Stays true until a single touch moves more than 5 pixels from where it began while no lock
	/// row is open. It is reset to true when the touch ends, so each new touch starts as a tap.
	/// </summary>
	private bool isTap = true;
	/// <summary>
	/// Number of row objects built, which is also the index in `songList` of the first row that is
	/// still locked. `UpdateUnlockButton` and the unlock handler read the price from that index.
	/// </summary>
	private int visibleCount;
	private int spareCount;
	/// <summary>
	/// Correction to the row index when computing a row's y as `(i - hiddenOffset) * -2.5 - 1.5`.
	/// It goes up for each row pushed sideways in list mode 2, so the next row takes that slot. It
	/// goes down for each double-height row, so the next row drops by an extra 2.5. It can be
	/// negative.
	/// </summary>
	private int hiddenOffset;
	/// <summary>
	/// Indexed by row number up to `visibleCount`. It is reallocated whenever the row count
	/// changes, because `Update` indexes it for every visible row each frame.
	/// </summary>
	private bool[] highlighted;
	/// <summary>
	/// Set during a frame while a touch that is still a tap is past its first frame. It is cleared
	/// at the start of each list-input frame.
	/// </summary>
	private bool touchHeld;
	/// <summary>
	/// True only on the frame a tap ends. Handlers set it back to false once they act, so a second
	/// handler in the same frame doesn't run too.
	/// </summary>
	private bool tapReleased;
	/// <summary>
	/// 0 means the list takes input. -1 means the menu is leaving or a popup is up. Any other value
	/// is the `songList` row being opened. `unloadSongPanel` and `HideRankPainel` set it back to 0.
	/// </summary>
	private int selectedSong;
	/// <summary>
	/// 999 marks that no touch has begun since the last one ended. The drag test requires a
	/// different value, so a drag can't start from a touch whose beginning was missed.
	/// </summary>
	private float touchStartY = 999.0f;
	/// <summary>
	/// Row index under the finger this frame, or -1 for none. It is recomputed every list-input
	/// frame.
	/// </summary>
	private int tappedIndex = -1;
	private Vector3 touchPos;
	private Vector3 touchStart;
	private bool touchBegan;
	private bool touchEnded;
	private bool facebookTapped;
	/// <summary>
	/// Lock overlay index picked by the current touch. -1 means none, and -99 asks for the open
	/// lock to close.
	/// </summary>
	private int pendingLock = -1;
	/// <summary>
	/// Index of the lock overlay currently opened, or -1. While one is open, dragging doesn't
	/// scroll and the menu buttons are skipped.
	/// </summary>
	private int openLock = -1;
	private bool spareFlag;
	private GameObject openedLock;
	/// <summary>
	/// A `Time.realtimeSinceStartup` deadline. List input is ignored until it passes, which keeps
	/// taps from landing mid-animation.
	/// </summary>
	private float inputBlockedUntil;
	private float scrollDelta;
	private float scrollSpeed;
	private Animator spareAnimator;
	public GameObject audioSrc;
	/// <summary>
	/// Set by `unloadSongPanel` for about 0.8 seconds. Every wait loop in `getMusData` checks it
	/// each frame and stops the coroutine when it is set.
	/// </summary>
	private bool cancelDownload;
	/// <summary>
	/// Invariant-culture format used for every `int.Parse` and `float.Parse` here, so numbers such
	/// as "1.5" parse the same on any device locale.
	/// </summary>
	private System.Globalization.NumberFormatInfo numberFormat = System.Globalization.CultureInfo.InvariantCulture.NumberFormat;
	/// <summary>
	/// Stops the panel's two close buttons from starting another `unloadSongPanel` while one is
	/// running. `getMusData` also sets it before opening details.
	/// </summary>
	private bool panelBusy;
	/// <summary>
	/// `PathProvider.GetDataPath()` with one looked-up substring removed. Pack folders and the two
	/// directories made in `Start` sit under it.
	/// </summary>
	private string basePath;
	/// <summary>
	/// Folder name built from row cells 0 and 1. `BuildList` and `StartSong` both recompute it for
	/// the row they handle, so it holds whichever row was handled last.
	/// </summary>
	private string packFolder;
	/// <summary>
	/// Persisted number of unlocked rows. A stored value of 0 is treated as 4 visible rows.
	/// </summary>
	private int unlockedCount;
	/// <summary>
	/// Slot count used to place a marker object after an unlock. 0 means the marker was never
	/// placed, and then the scroll code leaves it alone.
	/// </summary>
	private int lockedOffset;
	/// <summary>
	/// Text form of `Application.internetReachability`, taken once in `loadAppList` and compared
	/// against a looked-up value before downloads and on errors.
	/// </summary>
	private string reachability = string.Empty;
	/// <summary>
	/// Appended to every best-score key. `Start` replaces it with a stored mode when that stored
	/// string isn't empty.
	/// </summary>
	private string scoreSuffix = ResourceStringProvider.LookupString(15827);
	/// <summary>
	/// `BuildList` compares this with `remoteSaveVersion`. An empty or differing value makes it
	/// copy local bests to remote storage.
	/// </summary>
	private string localSaveVersion = string.Empty;
	private string remoteSaveVersion = string.Empty;
	private bool listLoaded;
	private bool menuReady;
	private string language = ResourceStringProvider.LookupString(15825);
	/// <summary>
	/// 0, 1 or 2, persisted through `Codec`. In mode 2, rows whose column 7 matches a looked-up
	/// value are moved 20 units sideways and give up their vertical slot, and unlocking one unlocks
	/// the next row with it.
	/// </summary>
	private int listMode;
	public GameObject adMob;
	/// <summary>
	/// Song key of the leaderboard now built. `LoadRank` rebuilds rows only when the key changes or
	/// a refresh is forced.
	/// </summary>
	private string lastRankKey = "0";
	public GameObject ReignServices;
	public GameObject rankPainelGO;
	private Button closeRankButton;
	private Button playButton;
	private Button spareButton;
	private Button refreshRankButton;
	/// <summary>
	/// While true, `Update` skips all list and panel input. `ShowSongDetails` sets it and
	/// `HideRankPainel` clears it.
	/// </summary>
	private bool rankPanelOpen;
	/// <summary>
	/// Song key of the leaderboard being shown. Photo coroutines compare against it before
	/// painting.
	/// </summary>
	private string currentRankKey = "0";
	/// <summary>
	/// Set by the first Play press and never cleared here, so further presses only play the click
	/// sound.
	/// </summary>
	private bool playStarted;
	public GameObject rankObj;
	/// <summary>
	/// Number of leaderboard row objects in use. `LoadRank` hides and reuses them, then destroys
	/// any left over.
	/// </summary>
	private int rankRowCount;
	public Texture rankFoto;
	/// <summary>
	/// Height used to size the leaderboard content. 0 means it hasn't been measured or measured
	/// below 300, so it is measured again on the next `LoadRank`.
	/// </summary>
	private int rankPanelHeight;
	private FacebookController clCtrlFB;
	private string FBconvida = ResourceStringProvider.LookupString(12764);
	private string FBconvidaTit = ResourceStringProvider.LookupString(12580);
	/// <summary>
	/// Orientation remembered by `FBshare` so `convFriendsCB` can restore the same landscape side.
	/// </summary>
	private bool wasLandscapeLeft;
	/// <summary>
	/// Time of the last `clCtrlFB.jogData` call check. `Update` compares it against a threshold,
	/// and `Start` loads it from PlayerPrefs when possible.
	/// </summary>
	private DateTime attFB = System.DateTime.UtcNow;
	/// <summary>
	/// Time of the last `songList.Refresh()`. `Update` refreshes when at least one whole hour has
	/// passed.
	/// </summary>
	private DateTime lastListRefresh = System.DateTime.UtcNow;
	/// <summary>
	/// Set when a row with the special column-8 value exists. `BuildList` clears it once it has
	/// inserted that row in mode 3.
	/// </summary>
	private bool hasSpecialRow;
	/// <summary>
	/// Set by `BuildList` from how many rows are still locked: 1 when none are, 2 when one is, 3
	/// otherwise.
	/// </summary>
	private int specialMode;
	private int specialIndex;
	private bool isDoubleRow;
	/// <summary>
	/// Carries from the row loop to the end of `BuildList(true)` that a double row was added, so
	/// `lockedOffset` is one less.
	/// </summary>
	private bool reloadDoubleRow;
	/// <summary>
	/// Compared with the exact string "true" in `ShowSongDetails`. Any other stored value means no
	/// leaderboard.
	/// </summary>
	private string fbLoggedIn = "false";
	private string serverUrl = ResourceStringProvider.LookupString(15838);

	void Start() {

		// Read before `ApplyLanguage` and kept in the field, because later messages choose their
		// language by comparing it again.
		language	= PlayerPrefs.GetString(ResourceStringProvider.LookupString(15812));

		ApplyLanguage(language);

		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;

		// Screen sleep after 60 seconds idle. `getMusData` switches to never sleep and
		// `unloadSongPanel` sets 60 back.
		Screen.sleepTimeout = 60;
	
		if (Application.platform!=RuntimePlatform.WindowsEditor){
			AdBanner.Initialize(true);
		}
	
		// An empty stored mode keeps the default, as GameController does when it saves records.
		if (Codec.LoadString(ResourceStringProvider.LookupString(15730)) != string.Empty) {
			scoreSuffix	= Codec.LoadString(ResourceStringProvider.LookupString(15730));
		}
		// These two versions decide in `BuildList` whether rows show remote scores or push local
		// ones, so they must be read after `scoreSuffix` is final.
		localSaveVersion	= Codec.LoadString(ResourceStringProvider.LookupString(15091) + scoreSuffix);
		remoteSaveVersion	= RemoteSave.LoadString(ResourceStringProvider.LookupString(15091) + scoreSuffix);

		fbLoggedIn = Codec.LoadString("fbLogado");
	
		// These components are used by `loadAppList`, `Update` and the download code. None of them
		// checks for null, so they must be on the same object.
		songList	= GetComponent<musListX>();
		clCtrlFB = GetComponent<FacebookController>();
		clFade	= GetComponent<fadeUI>();

		basePath = PathProvider.GetDataPath();
		// The second directory is created only on the pass that creates the first one. If the
		// first already exists, the second is not checked.
		basePath = basePath.Replace (ResourceStringProvider.LookupString(14213), String.Empty);

		if (!DirectoryHelper.DirectoryExists (basePath + ResourceStringProvider.LookupString(13804))) {		
			DirectoryHelper.CreateDirectory (basePath + ResourceStringProvider.LookupString(13804));
			if (!DirectoryHelper.DirectoryExists (basePath + ResourceStringProvider.LookupString(13790))) {
				DirectoryHelper.CreateDirectory(basePath + ResourceStringProvider.LookupString(13790));
			}
		}

		// The rank panel starts scaled to zero and is shown by `ShowSongDetails` setting scale 1.
		// It is hidden by scale rather than deactivation.
		rankPainelGO.transform.localScale	= new Vector3(0f, 0f, 0f);
		rankPainelGO.GetComponent<Animator>().Play(ResourceStringProvider.LookupString(12565));
		GameObject.Find(ResourceStringProvider.LookupString(12571)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15367));
		closeRankButton = GameObject.Find(ResourceStringProvider.LookupString(12556)).GetComponent<Button>();
		// The close button runs `HideRankPainel` as a coroutine so its 0.4-second wait can finish
		// before the panel is shrunk.
		closeRankButton.onClick.AddListener(() =>{base.StartCoroutine(HideRankPainel());});

		playButton = GameObject.Find(ResourceStringProvider.LookupString(12657)).GetComponent<Button>();
		playButton.onClick.AddListener(() =>{  OnPlayPressed();});

		refreshRankButton = GameObject.Find(ResourceStringProvider.LookupString(12647)).GetComponent<Button>();
		refreshRankButton.onClick.AddListener(() =>{  RefreshRank();});

		if (FB.IsLoggedIn) {
			GameObject.Find(ResourceStringProvider.LookupString(12649)).SetActive(false);

			// The stored value is `DateTime.ToBinary` text. If it is missing or doesn't parse, the
			// current time is stored instead, so the hours check in `Update` counts from this
			// start.
			long savedTime;
			if (long.TryParse(PlayerPrefs.GetString("attFB"), out savedTime)) {
				attFB = DateTime.FromBinary(savedTime); 
			}else{
				PlayerPrefs.SetString("attFB", attFB.ToBinary().ToString());
			}

		} else {
			GameObject.Find(ResourceStringProvider.LookupString(12649)).SetActive(false);
		}

		// Row building waits in a coroutine until `songList` has data, so `Start` returns at once.
		StartCoroutine(loadAppList());
	} 
	
	private IEnumerator loadAppList(){
		// Polls once per frame. `menuReady` is still false, so `Update` doesn't touch rows
		// meanwhile.
		while (!listLoaded) {
			listLoaded = songList.IsLoaded ();
			yield return null;
		}

		unlockedCount = Codec.LoadInt (ResourceStringProvider.LookupString(14567));
		listMode = Codec.LoadInt (ResourceStringProvider.LookupString(12323));
		
		// A player with more than 7 rows unlocked who is still in mode 0 is moved to mode 1, and
		// the change is persisted.
		if (unlockedCount > 7 && listMode == 0) {
			listMode = 1;
			Codec.SetValue(ResourceStringProvider.LookupString(12323), listMode);
		}
		GameObject.Find(ResourceStringProvider.LookupString(13587)).GetComponent<Animator>().Play (ResourceStringProvider.LookupString(15367));

		// Mode 2 and mode 0 each move one indicator object to a fixed local position. Mode 1
		// leaves both where the scene has them.
		if (listMode == 2) {
			GameObject.Find (ResourceStringProvider.LookupString(11785)).transform.localPosition = new Vector3 (0.82f, 0.67f, 1.21f);
		} else if (listMode == 0) {
			GameObject.Find (ResourceStringProvider.LookupString(9838)).transform.localPosition = new Vector3 (1.0f, 0.00f, 0.12f);
		}

		// `visibleCount` is the smaller of the unlocked count and the row count. For example, 10
		// unlocked with 8 rows gives 8. A stored 0 gives 4 without checking the row count.
		if (unlockedCount != 0) {
			if ((unlockedCount <= songList.GetRowCount ())) {
				visibleCount = unlockedCount;
			} else {
				visibleCount = songList.GetRowCount ();
			}
		} else {
			visibleCount = 4;
		}

		// Sized before `BuildList` because the build writes entries up to `visibleCount`.
		highlighted = new bool[visibleCount];
		BuildList (false);

		GameObject.Find(ResourceStringProvider.LookupString(12157)).GetComponent<Animator>().Play (ResourceStringProvider.LookupString(15561));
		GameObject.Find(ResourceStringProvider.LookupString(11825)).GetComponent<Animator>().Play (ResourceStringProvider.LookupString(15561));

		// `PlaySong` stores the list's y before leaving. A value above 0 restores that scroll
		// position and the matching indicator, and 0 keeps the top.
		if (PlayerPrefs.GetFloat(ResourceStringProvider.LookupString(12771)) > 0) {
			transform.position = new Vector3 (0, PlayerPrefs.GetFloat(ResourceStringProvider.LookupString(12771)), 0);
			GameObject.Find (ResourceStringProvider.LookupString(12296)).transform.position = new Vector3 (0.5f, PlayerPrefs.GetFloat(ResourceStringProvider.LookupString(12771)) + 0.74f, 0.0f);
		}

		// Indicator y is the clamped scroll times 0.1 plus `-(visibleCount - hiddenOffset) * 0.25
		// + 0.62`. With 8 slots at the top of the list that is 0 + (-2 + 0.62) = -1.38.
		GameObject.Find (ResourceStringProvider.LookupString(12527)).transform.position = new Vector3 (0.5f, Mathf.Clamp (transform.position.y, 0.0f, (transform.Find (ResourceStringProvider.LookupString(15603)).localPosition.y + scrollMargin) * (-1)) * 0.1f + (-(visibleCount - hiddenOffset) * 0.25f + 0.62f), 0.0f);

		if (Codec.LoadInt(ResourceStringProvider.LookupString(15314)) > 0) {
			// The coin text is written only for a positive balance. At 0 the scene's text stays.
			GameObject.Find (ResourceStringProvider.LookupString(12375)).guiText.text = String.Empty + Codec.LoadInt(ResourceStringProvider.LookupString(15314));
		}
		reachability = Application.internetReachability.ToString ();

		// Set last so `Update` starts handling input only after the rows and markers exist.
		menuReady = listLoaded;
		yield break;
	}

	/// <summary>
	/// With `reload` false, rows 0 to `visibleCount - 1` are built and `hiddenOffset` starts at 0.
	/// With `reload` true, called after a purchase, only rows from the old `visibleCount` up to
	/// `unlockedCount - 1` are added, continuing from the current `hiddenOffset` so new rows land
	/// below the old ones.
	/// </summary>
	private void BuildList(bool reload) {
		if (!reload) {
			hiddenOffset = 0;
		}

		int count;
		if (!reload) {
			count = visibleCount;
		} else {
			count = unlockedCount;
			// Reallocated to the new unlocked count because `Update` will index rows up to it once
			// `visibleCount` is raised at the end.
			highlighted = new bool[count];
		}
		
		// Scans every row, locked or not, for the special column-8 value. If several match, the
		// last one sets `specialIndex`.
		for (int i=0; i<songList.GetRowCount(); i++) {
			if (songList.GetCell (i, 8) == ResourceStringProvider.LookupString(12637)) {

				if (songList.GetRowCount() - unlockedCount == 0) {
					specialMode = 1;
				} else if (songList.GetRowCount() - unlockedCount == 1) {
					specialMode = 2;
				} else {
					specialMode = 3;
				}
				hasSpecialRow = true;
				specialIndex = i;
			}

		}
		
		for (int i=0; i<count; i++) {
			// Rows whose object already exists by name are not built again. This lets a second
			// `BuildList(false)` after a list update add only missing rows.
			if (!reload || i >= visibleCount) {
				if (GameObject.Find (ResourceStringProvider.LookupString(12635) + i) == null) {
					highlighted [i] = false;

					Vector3 newPos = new Vector3 (0, 0, 0);

					// In special mode 3 an extra double row is inserted before row 2. `i--` makes
					// the loop visit index 2 again next pass. The two decrements give the inserted
					// row slots 2 and 3: starting from `hiddenOffset` 0 it sits at (1+1)*-2.5-1.5
					// = -6.5, and row 2 then lands at (2+2)*-2.5-1.5 = -11.5.
					if (hasSpecialRow && i == 2 && specialMode == 3) {
						i--;
						hiddenOffset--;
						// Cleared so the insertion happens once per build.
						hasSpecialRow = false;
						
						newPos = new Vector3 (0, (i - hiddenOffset) * - 2.5f - 1.5f, 0);
						GameObject newMusGame = (GameObject)Instantiate(musListD, new Vector3(0,0,0), Quaternion.identity);
						hiddenOffset--;
						newMusGame.transform.parent =  this.transform;
						newMusGame.name = ResourceStringProvider.LookupString(12614);
						newMusGame.transform.localPosition = newPos;
						
						newMusGame.transform.Find(ResourceStringProvider.LookupString(15462)).GetComponent<TextMesh> ().text = songList.GetCell (specialIndex, 0) + ResourceStringProvider.LookupString(15943) + songList.GetCell (specialIndex, 1);
						// The inserted row's picture comes from `specialIndex`'s column 4 and
						// loads in the background by object name.
						StartCoroutine (loadFotoMusCat (ResourceStringProvider.LookupString(12614), songList.GetCell (specialIndex, 4)));
						
					} else {
						// In mode 2 a matching row is built 20 units to the side at its own y, and
						// `hiddenOffset` rises so the next row takes the same y. For example, row
						// 2 goes to x 20 and row 3 sits at (3-1)*-2.5-1.5 = -6.5.
						if (songList.GetCell (i, 7) == ResourceStringProvider.LookupString(12637) && listMode == 2) {
							newPos = new Vector3 (20, (i - hiddenOffset) * -2.5f - 1.5f, 0);
							hiddenOffset++;	
						} else {
							newPos = new Vector3 (0, (i - hiddenOffset) * -2.5f - 1.5f, 0);
						}
						isDoubleRow = false;

						// A row is double-height when column 8 is "1", or when it is the special
						// row and no rows are locked.
						if (songList.GetCell (i, 8) == "1" || (songList.GetCell (i, 8) == ResourceStringProvider.LookupString(12637) && specialMode == 1)) {
							isDoubleRow = true;
							if (reload) {
								reloadDoubleRow = true;
							}
						}
						
						GameObject newMusGame;

						if (!isDoubleRow) {
							newMusGame = (GameObject)Instantiate (musList, new Vector3 (0, 0, 0), Quaternion.identity);
							newMusGame.transform.Find (ResourceStringProvider.LookupString(15462)).GetComponent<TextMesh> ().text = songList.GetCell (i, 0);
							newMusGame.transform.Find (ResourceStringProvider.LookupString(12623)).GetComponent<TextMesh> ().text = songList.GetCell (i, 1);
						} else {
							newMusGame = (GameObject)Instantiate (musListD, new Vector3 (0, 0, 0), Quaternion.identity);
							newMusGame.transform.Find (ResourceStringProvider.LookupString(15462)).GetComponent<TextMesh> ().text = songList.GetCell (i, 0) + ResourceStringProvider.LookupString(15943) + songList.GetCell (i, 1);
							// A double row takes two slots, so the next row is pushed down by 2.5
							// more.
							hiddenOffset--;

							// Only double rows load a picture, keyed by the row's column-4 value.
							StartCoroutine (loadFotoMusCat (ResourceStringProvider.LookupString(12635) + i, songList.GetCell (i, 4)));
						}

						newMusGame.transform.parent = this.transform;
						// The name is a prefix plus the row index. `Update` and `RepositionList`
						// find rows by this name, and the tap code parses the index back out of
						// it.
						newMusGame.name = ResourceStringProvider.LookupString(12635) + i;
						newMusGame.transform.localPosition = newPos;

						if (!isDoubleRow) {

							// If the local and remote save versions differ, or no local version
							// exists, every nonzero local best is copied to remote storage. On the
							// last row, the version is written and `RemoteSave.Save` is called
							// once. Otherwise scores are read from remote storage.
							if (localSaveVersion == string.Empty || localSaveVersion != remoteSaveVersion) {
								// The local best for this row's column-5 key is used both for
								// display and as the value copied to remote storage.
								int bestScore = Codec.LoadInt (ResourceStringProvider.LookupString(15944) + songList.GetCell (i, 5) + scoreSuffix);

								if (bestScore != 0) {
									RemoteSave.SetValue(ResourceStringProvider.LookupString(15944) + songList.GetCell (i, 5) + scoreSuffix, bestScore);
								}
								
								// The version write and `Save` call happen only once, after the
								// final row's score has been queued.
								if (i + 1 == count) {
									// A stored local version is copied as is. With none, "1" is
									// written to both local and remote storage so the two hold the
									// same version.
									if (localSaveVersion != string.Empty) {
										RemoteSave.SetValue(ResourceStringProvider.LookupString(15091) + scoreSuffix, localSaveVersion);
									} else {
										Codec.SetValue (ResourceStringProvider.LookupString(15091) + scoreSuffix, "1");
										RemoteSave.SetValue(ResourceStringProvider.LookupString(15091) + scoreSuffix, "1");
									}
									RemoteSave.Save();
								}
								
								newMusGame.transform.Find (ResourceStringProvider.LookupString(12617)).GetComponent<TextMesh> ().text = string.Empty + bestScore;
							} else {
								newMusGame.transform.Find (ResourceStringProvider.LookupString(12617)).GetComponent<TextMesh> ().text = string.Empty + RemoteSave.LoadInt(ResourceStringProvider.LookupString(15944) + songList.GetCell (i, 5) + scoreSuffix);
							}

							// Set when this pack row isn't ready to be played directly: its folder
							// was missing and has just been created, a file named from the folder
							// is missing, or the downloaded file with the 12454 suffix is missing.
							bool isCustom = false;
							string musId = string.Empty;
							
							if (songList.GetCell (i, 7) == ResourceStringProvider.LookupString(12637)) {
								// Cells 0 and 1 joined, with one looked-up substring removed and
								// every "/" replaced by a separator so the result is one folder
								// name, not a path.
								packFolder = songList.GetCell (i, 0) + ResourceStringProvider.LookupString(15943) + songList.GetCell (i, 1);
								packFolder = packFolder.Replace (ResourceStringProvider.LookupString(12466), string.Empty);
								packFolder = packFolder.Replace ("/", ResourceStringProvider.LookupString(14385));

								if (!DirectoryHelper.DirectoryExists (basePath + ResourceStringProvider.LookupString(14302) + packFolder) ) {
									DirectoryHelper.CreateDirectory (basePath + ResourceStringProvider.LookupString(14302) + packFolder);
									isCustom = true;
								} else if (!FileHelper.FileExists (basePath + ResourceStringProvider.LookupString(14302) + packFolder + ResourceStringProvider.LookupString(12464))) {
									isCustom = true;
								} else {
									// This hash name is the one `getMusData` mode 2 writes for its
									// second extra download, so the check finds whether that
									// download finished.
									musId = Codec.StringToMD5Hash (ResourceStringProvider.LookupString(15944) + songList.GetCell (i, 5) + ResourceStringProvider.LookupString(12454));
									
									if (!FileHelper.FileExists (Application.persistentDataPath + ResourceStringProvider.LookupString(15803) + musId + ResourceStringProvider.LookupString(15780)) ) {
										isCustom = true;
									}
								}
							}
							
							// Ready pack rows get a lock overlay at the same position, named with
							// another prefix plus the index. Tapping it opens it through
							// `pendingLock` in `Update`.
							if (songList.GetCell (i, 7) == ResourceStringProvider.LookupString(12637) && !isCustom) {	
								GameObject thmLock = (GameObject)Instantiate(musListBot, new Vector3(0,0,0), Quaternion.identity);
								thmLock.name = ResourceStringProvider.LookupString(12449) + i;
								thmLock.transform.parent =  this.transform;
								thmLock.transform.localPosition = newPos;
							} else if (songList.GetCell (i, 7) == ResourceStringProvider.LookupString(12637)) {
								// For pack rows that aren't ready, the folder is searched with a
								// looked-up pattern. No match puts a localized message, in red,
								// where the score would be.
								string[] mmfiles = DirectoryHelper.GetFiles (basePath + ResourceStringProvider.LookupString(14302) + packFolder + "/", ResourceStringProvider.LookupString(12459));

								if (mmfiles.Length == 0) {
									string placeholder = ResourceStringProvider.LookupString(12534);
									if (language == ResourceStringProvider.LookupString(15069)) {
										placeholder = ResourceStringProvider.LookupString(12437);
									} else if (language == ResourceStringProvider.LookupString(15284)) {
										placeholder = ResourceStringProvider.LookupString(12420);
									}

									newMusGame.transform.Find (ResourceStringProvider.LookupString(12617)).GetComponent<TextMesh> ().text = placeholder;
									newMusGame.transform.Find (ResourceStringProvider.LookupString(12617)).GetComponent<TextMesh> ().color = new Color (255, 0, 0);
								}
							}							
						}
					}
						
				} else {
					// An existing sideways row in mode 2 still raises `hiddenOffset`, so rows
					// built after it in this pass keep the right spacing.
					if (songList.GetCell (i, 7) == ResourceStringProvider.LookupString(12637) && listMode == 2) {
						hiddenOffset++;	
					}
				}
			}
		}
		
		// After a reload `visibleCount` takes the new unlocked count. `lockedOffset` becomes the
		// number of slots, one less if the reload added a double row.
		if (reload) {
			visibleCount = unlockedCount;
			lockedOffset = visibleCount - hiddenOffset;
			if (!reloadDoubleRow) {
				lockedOffset = visibleCount - hiddenOffset;
			} else {
				lockedOffset = visibleCount - hiddenOffset - 1;
				reloadDoubleRow =false;
			}

		}
		
		Vector3 newPos2 = new Vector3 (0, 0, 0);
		// The bottom marker goes one slot below the last row. For 8 slots it sits at 8*-2.5-1.5 =
		// -21.5, and every scroll clamp reads its y.
		newPos2 = new Vector3 (0, (visibleCount - hiddenOffset) * -2.5f - 1.5f, 0);
		GameObject.Find(ResourceStringProvider.LookupString(12517)).transform.Find(string.Empty + ResourceStringProvider.LookupString(15603)).localPosition = newPos2;
		
		GameObject.Find(ResourceStringProvider.LookupString(12527)).transform.localPosition = new Vector3 (0.5f, Mathf.Clamp (transform.position.y, 0.0f, (transform.Find(ResourceStringProvider.LookupString(15603)).localPosition.y + scrollMargin) * (-1)) * 0.1f + (-(visibleCount - hiddenOffset) * 0.25f + 0.62f), 0.0f);
		
		if (reload) {
			// This marker is placed only after a purchase, which is also what makes `lockedOffset`
			// nonzero for the scroll code.
			GameObject.Find(ResourceStringProvider.LookupString(12520)).transform.position = new Vector3 (0.816f, Mathf.Clamp (transform.position.y, 0.0f, (transform.Find(ResourceStringProvider.LookupString(15603)).localPosition.y + scrollMargin) * (-1)) * 0.1f + ((-lockedOffset) * 0.25f + 0.9f), 0.0f);
		}
		
		UpdateUnlockButton ();	
	}

	/// <summary>
	/// Repositions existing rows after a mode change without creating objects. `offset` counts only
	/// rows pushed sideways in mode 2, using the same y formula as `BuildList`.
	/// </summary>
	private void RepositionList() {
		int offset = 0;

		for (int i=0; i<visibleCount; i++) {
			bool isMus = songList.GetCell(i,7) != ResourceStringProvider.LookupString(12637);
			Vector3 newPos;

			if (isMus) {
				newPos = new Vector3 (0, (i - offset) * -2.5f - 1.5f, 0);
			} else if (listMode == 2) {
				newPos = new Vector3 (20, (i - offset) * -2.5f - 1.5f, 0);
				offset++;
			} else {
				newPos = new Vector3 (0, (i - offset) * -2.5f - 1.5f, 0);
			}

			transform.Find (ResourceStringProvider.LookupString(12635) + i).gameObject.transform.localPosition = newPos;
			
			// A row's lock overlay, if it has one, moves with the row so taps on it still line up.
			if (transform.Find (ResourceStringProvider.LookupString(12449) + i)) {
				transform.Find(ResourceStringProvider.LookupString(12449) + i).transform.localPosition = newPos;
			}
		}
		
		hiddenOffset = offset;
		Vector3 newPos2 = new Vector3 (0, 0, 0);
		newPos2 = new Vector3 (0, (visibleCount - hiddenOffset) * -2.5f - 1.5f, 0);
		GameObject.Find(ResourceStringProvider.LookupString(12517)).transform.Find(string.Empty + ResourceStringProvider.LookupString(15603)).localPosition = newPos2;
		
		// The list can get shorter when rows move sideways, so the current scroll is clamped again
		// to the new bottom.
		transform.position = new Vector3 (0.0f, Mathf.Clamp (transform.position.y, 0.0f, (transform.Find(ResourceStringProvider.LookupString(15603)).localPosition.y + scrollMargin) * (-1)), 0.0f);
		GameObject.Find(ResourceStringProvider.LookupString(12527)).transform.localPosition = new Vector3 (0.5f, Mathf.Clamp (transform.position.y, 0.0f, (transform.Find(ResourceStringProvider.LookupString(15603)).localPosition.y + scrollMargin) * (-1)) * 0.1f + (-(visibleCount - hiddenOffset) * 0.25f + 0.62f), 0.0f);
		
		// The marker is repositioned only if a purchase placed it. Otherwise `lockedOffset` stays
		// 0.
		if (lockedOffset != 0) {
			lockedOffset = visibleCount - hiddenOffset;
			GameObject.Find(ResourceStringProvider.LookupString(12520)).transform.position = new Vector3 (0.816f, Mathf.Clamp (transform.position.y, 0.0f, (transform.Find(ResourceStringProvider.LookupString(15603)).localPosition.y + scrollMargin) * (-1)) * 0.1f + ((-lockedOffset) * 0.25f + 0.9f), 0.0f);
		}

		UpdateUnlockButton ();	
	}

	/// <summary>
	/// Places one of three button objects at local (0,0,0) and the other two at x 1, and sets the
	/// price text for the next locked row.
	/// </summary>
	private void UpdateUnlockButton() {
		int shown = visibleCount;
		int total = songList.GetRowCount();
		
		// All rows unlocked.
		if (shown >= total) {
			GameObject.Find(ResourceStringProvider.LookupString(12496)).transform.localPosition = new Vector3 (1, 0, 0);
			GameObject.Find(ResourceStringProvider.LookupString(12487)).transform.localPosition = new Vector3 (0, 0, 0);
			GameObject.Find(ResourceStringProvider.LookupString(12351)).transform.localPosition = new Vector3 (1, 0, 0);
		} else if (listMode == 0 && unlockedCount == 6) {
			scrollMargin = 3f;
			GameObject.Find(ResourceStringProvider.LookupString(12496)).transform.localPosition = new Vector3 (1, 0, 0);
			GameObject.Find(ResourceStringProvider.LookupString(12487)).transform.localPosition = new Vector3 (1, 0, 0);
			GameObject.Find(ResourceStringProvider.LookupString(12351)).transform.localPosition = new Vector3 (0, 0, 0);
		} else {
			GameObject.Find(ResourceStringProvider.LookupString(12496)).transform.localPosition = new Vector3 (0, 0, 0);
			GameObject.Find(ResourceStringProvider.LookupString(12487)).transform.localPosition = new Vector3 (1, 0, 0);
			
			// The price is the next locked row's column 3. In mode 2, when that row is a sideways
			// one, the next two prices are summed because the purchase unlocks both. For example,
			// "50" and "30" show 80. With no following row, the all-unlocked layout is used.
			if (listMode != 2 || songList.GetCell (visibleCount, 7) != ResourceStringProvider.LookupString(12637)) {
				GameObject.Find(ResourceStringProvider.LookupString(12494)).guiText.text = string.Empty + songList.GetCell (visibleCount, 3);
			} else {
				if ((visibleCount + 1) < songList.GetRowCount()) {
					GameObject.Find(ResourceStringProvider.LookupString(12494)).guiText.text = string.Empty + (int.Parse(songList.GetCell (visibleCount, 3), numberFormat) + int.Parse(songList.GetCell (visibleCount + 1, 3), numberFormat));
				} else {
					GameObject.Find(ResourceStringProvider.LookupString(12496)).transform.localPosition = new Vector3 (1, 0, 0);
					GameObject.Find(ResourceStringProvider.LookupString(12487)).transform.localPosition = new Vector3 (0, 0, 0);
					GameObject.Find(ResourceStringProvider.LookupString(12351)).transform.localPosition = new Vector3 (1, 0, 0);
				}
			}
			
			// Like `loadAppList`, moves mode 0 to mode 1 once more than 6 rows are unlocked.
			if (unlockedCount > 6 && listMode == 0) {
				listMode = 1;
				Codec.SetValue(ResourceStringProvider.LookupString(12323), listMode);
			}
		}
	} 

	void Update() {

		// The cast drops the fraction, so the check fires only after at least 6 whole hours. For
		// example, 5.9 hours gives 5. In that case the list timer is reset too. `attFB` is updated
		// only in memory here.
		TimeSpan attTime = System.DateTime.UtcNow - attFB;

		if  ((int)attTime.TotalHours > 5) {
			attFB = System.DateTime.UtcNow;
			lastListRefresh = System.DateTime.UtcNow;

			if (FB.IsLoggedIn) {
				clCtrlFB.jogData();
			}
		} else {
			TimeSpan movTime = System.DateTime.UtcNow - lastListRefresh;

			int intMovTime = (int)movTime.TotalHours;
			
			// Otherwise the list refreshes after each whole hour. The refresh is skipped on a
			// frame where the 6-hour branch runs.
			if (intMovTime > 0) {
				lastListRefresh = System.DateTime.UtcNow;
				songList.Refresh();
			}
		}

		// The flag is cleared before rebuilding so the rebuild runs once per update. The visible
		// count is recomputed as in `loadAppList`.
		if(songList.atualizado){
			songList.atualizado = false;
			
			if(unlockedCount!= 0){
				if((unlockedCount<= songList.GetRowCount())){
					visibleCount = unlockedCount;
				}else{
					visibleCount = songList.GetRowCount();
				}
			}else{
				visibleCount = 4;
			}
			
			highlighted = new bool[visibleCount];
			BuildList(false);
		}
		
		// List and panel input is handled only after the rows exist and while the leaderboard is
		// closed.
		if ((menuReady) && rankPanelOpen == false) {
			tapReleased = false;
			touchHeld = false;
			Color btnColor;
			
			// Every visible row is dimmed to alpha 0.66 each frame. A row under the finger is set
			// back to 1 later in the same frame, so a row stays bright only while held.
			for(int i=0; i<visibleCount; i++){
				if ((!highlighted [i]) && transform.Find(ResourceStringProvider.LookupString(12635) + i).Find(ResourceStringProvider.LookupString(12623)) != null) {
					btnColor = transform.Find(ResourceStringProvider.LookupString(12635) + i).Find(ResourceStringProvider.LookupString(12331)).renderer.material.color;
					btnColor.a = 0.66f;
					transform.Find(ResourceStringProvider.LookupString(12635) + i).Find(ResourceStringProvider.LookupString(12331)).renderer.material.color = btnColor;
				}
				if (GameObject.Find (ResourceStringProvider.LookupString(12309)) != null) {
					btnColor = GameObject.Find (ResourceStringProvider.LookupString(12309)).renderer.material.color;
					btnColor.a = 0.0f;
					GameObject.Find (ResourceStringProvider.LookupString(12309)).renderer.material.color = btnColor;
				}
				if (GameObject.Find (ResourceStringProvider.LookupString(12313)) != null) {
					btnColor = GameObject.Find (ResourceStringProvider.LookupString(12313)).renderer.material.color;
					btnColor.a = 0.0f;
					GameObject.Find (ResourceStringProvider.LookupString(12313)).renderer.material.color = btnColor;
				}
			}

			// Only a single touch is read. With zero or several fingers, the last touch values
			// stay as they were.
			if (Input.touchCount == 1){
				Touch touch = Input.GetTouch(0);
				
				// Scroll moves by the finger's vertical delta times 0.06 each frame, and is
				// applied only once the touch is a drag.
				scrollDelta = touch.deltaPosition.y;
				scrollSpeed = 0.06f;
				
				touchPos = touch.position;
				
				touchBegan = false;
				touchEnded = false;
				
				if(touch.phase == TouchPhase.Began ){
					touchStart = touchPos;
					touchBegan = true;
					touchStartY = transform.position.y;
				}
				
				float dist = Vector3.Distance (touchPos, touchStart);

				// A touch becomes a drag only after it moves more than 5 pixels, its start was
				// seen and no lock is open.
				if(touch.phase == TouchPhase.Moved && touchStartY != 999.0f && dist > 5 && openLock == -1){
					isTap = false;
				}
				
				// This also holds on the release frame, so the raycast below still runs on the
				// frame that sets `tapReleased`.
				if(touch.phase != TouchPhase.Began && isTap){
					touchHeld = true;
				}

				if(touch.phase == TouchPhase.Ended){
					touchEnded = true;
					if (isTap) {
						tapReleased = true;
					}
					isTap = true;
					touchStartY = 999.0f;
				}
			}
			
			// List input runs only while no song is selected and the input block has passed.
			// Everything else falls to the panel branch.
			if(selectedSong==0 && inputBlockedUntil<Time.realtimeSinceStartup){
				
				if(openLock==-1){	
					if(isTap == false){
						transform.Translate (new Vector3 (0, 1, 0) * scrollDelta * scrollSpeed);
						// Clamps y between 0 and -(bottom marker y + `scrollMargin`). With the
						// marker at -21.5 and margin 6 the list can scroll from 0 to 15.5.
						transform.position = new Vector3 (0, Mathf.Clamp (transform.position.y, 0.0f, (transform.Find(ResourceStringProvider.LookupString(15603)).localPosition.y + scrollMargin) * (-1)), 0.0f);
						// Both indicators move at one tenth of the list's scroll.
						GameObject.Find(ResourceStringProvider.LookupString(12296)).transform.position = new Vector3 (0.5f, Mathf.Clamp (transform.position.y, 0.0f, (transform.Find(ResourceStringProvider.LookupString(15603)).localPosition.y + scrollMargin) * (-1)) * 0.1f + 0.74f, 0.0f);
						GameObject.Find(ResourceStringProvider.LookupString(12527)).transform.position = new Vector3 (0.5f, Mathf.Clamp (transform.position.y, 0.0f, (transform.Find(ResourceStringProvider.LookupString(15603)).localPosition.y + scrollMargin) * (-1)) * 0.1f + (-(visibleCount - hiddenOffset) * 0.25f + 0.62f), 0.0f);
						if (lockedOffset != 0) {
							GameObject.Find(ResourceStringProvider.LookupString(12520)).transform.position = new Vector3 (0.816f, Mathf.Clamp (transform.position.y, 0.0f, (transform.Find(ResourceStringProvider.LookupString(15603)).localPosition.y + scrollMargin) * (-1)) * 0.1f + ((-lockedOffset) * 0.25f + 0.9f), 0.0f);
						}
					}
					
					// Back leaves the menu. Setting -1 stops list input while the fade runs.
					if (Input.GetKeyDown (KeyCode.Escape)){
						clFade.FadeToLevel(ResourceStringProvider.LookupString(13910));
						selectedSong = -1;
					}
				
					// Each button works the same way. The press must begin on it. If the finger
					// slides off, `touchStart` moves to (1000,1000) so the release can't trigger
					// it. The action runs when the touch ends over the button.
					if (GameObject.Find(ResourceStringProvider.LookupString(12414)).guiTexture.HitTest(touchStart)) {   
						if (!GameObject.Find(ResourceStringProvider.LookupString(12414)).guiTexture.HitTest(touchPos)){
							touchStart = new Vector3 (1000, 1000, 0);
							touchEnded = true;
						}
						
						if (touchEnded && GameObject.Find(ResourceStringProvider.LookupString(12414)).guiTexture.HitTest(touchPos)) {
							tapReleased = false;
							audioSrc.audio.Play();
							clFade.FadeToLevel(ResourceStringProvider.LookupString(13910));
							selectedSong = -1;
						}
					}

					if (GameObject.Find(ResourceStringProvider.LookupString(12388)).guiTexture.HitTest(touchStart)) {   
						if (!GameObject.Find(ResourceStringProvider.LookupString(12388)).guiTexture.HitTest(touchPos)){
							touchStart = new Vector3 (1000, 1000, 0);
							touchEnded = true;
						}
						
						if (touchEnded && GameObject.Find(ResourceStringProvider.LookupString(12388)).guiTexture.HitTest(touchPos)) {
							tapReleased = false;
							selectedSong = -1;
							audioSrc.audio.Play();
							// Opens another panel by moving it to the origin and playing its
							// animations. -1 keeps list taps from passing through it.
							GameObject.Find(ResourceStringProvider.LookupString(15136)).transform.position = new Vector3 (0, 0, 0);
							GameObject.Find(ResourceStringProvider.LookupString(13675)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15618));
							GameObject.Find(ResourceStringProvider.LookupString(13587)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15104));
						}
					}
					
					if (GameObject.Find(ResourceStringProvider.LookupString(12496)).guiTexture.HitTest(touchStart)) {   
						if (!GameObject.Find(ResourceStringProvider.LookupString(12496)).guiTexture.HitTest(touchPos)){
							touchStart = new Vector3 (1000, 1000, 0);
							touchEnded = true;
						}
						
						if (touchEnded && GameObject.Find(ResourceStringProvider.LookupString(12496)).guiTexture.HitTest(touchPos)) {
							tapReleased = false;
							// The press is cancelled, so the release can't buy again once the
							// input block ends.
							touchStart = new Vector3 (1000, 1000, 0);
							if (visibleCount < songList.GetRowCount()) {
								int coins = Codec.LoadInt (ResourceStringProvider.LookupString(15314));
								int price = int.Parse (songList.GetCell (visibleCount, 3), numberFormat);
								int unlockStep = 1;

								// In mode 2, if the next locked row is a sideways one and another
								// row follows, the price covers both rows and two are unlocked.
								if (songList.GetCell (visibleCount, 7) == ResourceStringProvider.LookupString(12637) && listMode == 2) {
									if ((visibleCount + 1) < songList.GetRowCount()) {
										price = int.Parse(songList.GetCell(visibleCount, 3), numberFormat) + int.Parse(songList.GetCell(visibleCount+1, 3), numberFormat);
										unlockStep = 2;
									}
								}

								// With enough coins, the new count and balance are stored first,
								// then `reloadList` builds the new rows. For example,
								// `visibleCount` 5, price 80 and 100 coins give 6 unlocked and 20
								// coins left.
								if (coins >= price) {
									unlockedCount = visibleCount + unlockStep;
									Codec.SetValue(ResourceStringProvider.LookupString(14567), unlockedCount);
									Codec.SetValue(ResourceStringProvider.LookupString(15314), coins - price);

									GameObject.Find(ResourceStringProvider.LookupString(12375)).guiText.text = string.Empty + (Codec.LoadInt(ResourceStringProvider.LookupString(15314)));

									StartCoroutine(reloadList());
								} else {
									// Too few coins shows a localized popup. -1 blocks the list
									// until the popup's close button runs `unloadSongPanel`, which
									// sets 0 again.
									selectedSong = -1;
									GameObject.Find(ResourceStringProvider.LookupString(12383)).guiText.text = ResourceStringProvider.LookupString(12377);
									if (language == ResourceStringProvider.LookupString(15069)) {
										GameObject.Find(ResourceStringProvider.LookupString(12383)).guiText.text = ResourceStringProvider.LookupString(12164);
									} else if (language == ResourceStringProvider.LookupString(15284)) {
										GameObject.Find(ResourceStringProvider.LookupString(12383)).guiText.text = ResourceStringProvider.LookupString(12236);
									}

									GameObject.Find(ResourceStringProvider.LookupString(12034)).transform.localScale = new Vector3 (0.00f, 1, 1);
									GameObject.Find(ResourceStringProvider.LookupString(12043)).transform.position = new Vector3 (0, 0, 0);
									GameObject.Find(ResourceStringProvider.LookupString(12149)).GetComponent<Animator>().Play("pauseEsc");
									GameObject.Find(ResourceStringProvider.LookupString(12383)).GetComponent<Animator>().Play("sairShow");
									GameObject.Find(ResourceStringProvider.LookupString(12157)).GetComponent<Animator>().Play (ResourceStringProvider.LookupString(15301));
								}
							}
						}
					}
					
					// Only mode 0 offers these two buttons. Each picks a mode and runs
					// `changeListMode`, which persists it.
					if (listMode == 0) {
						if (GameObject.Find(ResourceStringProvider.LookupString(12130)).guiTexture.HitTest(touchStart)) {   
							if (!GameObject.Find(ResourceStringProvider.LookupString(12130)).guiTexture.HitTest(touchPos)){
								touchStart = new Vector3 (1000, 1000, 0);
								touchEnded = true;
							}
							
							if (touchEnded && GameObject.Find(ResourceStringProvider.LookupString(12130)).guiTexture.HitTest(touchPos)) {
								tapReleased = false;
								
								touchStart = new Vector3 (1000, 1000, 0);
								touchEnded = true;
								listMode = 1;
								StartCoroutine(changeListMode(listMode));
							}
						}
						if (GameObject.Find(ResourceStringProvider.LookupString(12117)).guiTexture.HitTest(touchStart)) {   
							if (!GameObject.Find(ResourceStringProvider.LookupString(12117)).guiTexture.HitTest(touchPos)){
								touchStart = new Vector3 (1000, 1000, 0);
								touchEnded = true;
							}
							
							if (touchEnded && GameObject.Find(ResourceStringProvider.LookupString(12117)).guiTexture.HitTest(touchPos)) {
								tapReleased = false;
								
								touchStart = new Vector3 (1000, 1000, 0);
								touchEnded = true;
								listMode = 2;
								StartCoroutine(changeListMode(listMode));
							}
						}
					}
				}
				
				tappedIndex = -1;
				if(touchHeld){
					// The object hit is identified by its parent's name. Hits on the collider with
					// the excluded name are ignored.
					Ray ray = Camera.main.ScreenPointToRay(touchPos);
					RaycastHit hit = new RaycastHit();
					if (Physics.Raycast(ray, out hit)) {
						if(hit.collider.transform.name != ResourceStringProvider.LookupString(12120)){
							string hitName = hit.collider.transform.parent.name;
							
							// The inserted special row maps to `specialIndex`, since its name
							// carries no index.
							if(hitName.Contains(ResourceStringProvider.LookupString(12614))){
								tappedIndex = specialIndex;
							}
							if(hitName.Contains(ResourceStringProvider.LookupString(12635))){
								if (transform.Find(hitName).Find(ResourceStringProvider.LookupString(12623)) != null) {
									btnColor = transform.Find(hitName).Find(ResourceStringProvider.LookupString(12331)).renderer.material.color;
									btnColor.a = 1f;
									transform.Find(hitName).Find(ResourceStringProvider.LookupString(12331)).renderer.material.color = btnColor;
								}
								
								// The row index is the name without its prefix, parsed with the
								// invariant format.
								tappedIndex = int.Parse(hitName.Replace(ResourceStringProvider.LookupString(12635), string.Empty), numberFormat);
							}
							
							if(hitName.Contains(ResourceStringProvider.LookupString(12449))){
								// Tapping the lock that is already open doesn't open it again.
								if(openLock != int.Parse(hitName.Replace(ResourceStringProvider.LookupString(12449), string.Empty), numberFormat)){
									pendingLock = int.Parse(hitName.Replace(ResourceStringProvider.LookupString(12449), string.Empty), numberFormat);
								}
							}
							
							if(hitName == ResourceStringProvider.LookupString(12105)){
								btnColor = GameObject.Find(ResourceStringProvider.LookupString(12309)).renderer.material.color;
								btnColor.a = 0.1f;
								GameObject.Find(ResourceStringProvider.LookupString(12309)).renderer.material.color = btnColor;
								
							}
							if(hitName == ResourceStringProvider.LookupString(11967)){
								btnColor = GameObject.Find(ResourceStringProvider.LookupString(12313)).renderer.material.color;
								btnColor.a = 0.1f;
								GameObject.Find(ResourceStringProvider.LookupString(12313)).renderer.material.color = btnColor;
								
								facebookTapped = true;
							}
							
							// A hit on this object asks for the open lock to close. -99 tells this
							// apart from a lock index.
							if(hitName.Contains (ResourceStringProvider.LookupString(11936))){
								pendingLock = -99;
							}
						}
					}
				}
				
				// This button starts the open lock's song with `skipDifficulty` true, so
				// `StartSong` goes straight to the level without reading the pack's settings file.
				if (tapReleased && facebookTapped) {
					selectedSong = openLock;
					StartSong (false, true);
				}
				facebookTapped = false;
				
				// Opening a lock blocks input for 0.5 seconds, moves two objects to the lock's y,
				// plays the open animations and hides that overlay. The -99 branch reverses this
				// and shows the overlay again.
				if(tapReleased && pendingLock!=-1){
					if(pendingLock!=-99){
						
						inputBlockedUntil = Time.realtimeSinceStartup + 0.5f;
						float cachedY = GameObject.Find(ResourceStringProvider.LookupString(12449) + pendingLock).transform.position.y;
						
						GameObject.Find(ResourceStringProvider.LookupString(11936)).transform.position = new Vector3 (0.0f, cachedY, 0.0f);
						GameObject.Find(ResourceStringProvider.LookupString(11924)).transform.position = new Vector3 (0.0f, cachedY, 0.0f);				
						
						GameObject.Find(ResourceStringProvider.LookupString(11930)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(12021));
						GameObject.Find(ResourceStringProvider.LookupString(12120)).transform.position = new Vector3 (0.0f, 0.0f, 6.95f);
						GameObject.Find(ResourceStringProvider.LookupString(12120)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(12024));
						
						openedLock = GameObject.Find(ResourceStringProvider.LookupString(12449) + pendingLock);
						openedLock.SetActive(false);
						
						openLock = pendingLock;
						pendingLock = -1;
					}else{
						GameObject.Find(ResourceStringProvider.LookupString(11936)).transform.position = new Vector3 (0.0f, 1000.0f, 0.0f);
						GameObject.Find(ResourceStringProvider.LookupString(12120)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(11990));
						GameObject.Find(ResourceStringProvider.LookupString(11930)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(11969));
						inputBlockedUntil = Time.realtimeSinceStartup + 0.5f;
						
						openedLock.SetActive(true);
						
						openLock = -1;
						pendingLock = -1;
					}
					
					tapReleased = false;
				}
				
				// Cleared every frame so a lock picked by a hold without release doesn't carry
				// into a later tap.
				pendingLock = -1;
				if(tapReleased && tappedIndex!=-1){
					audioSrc.audio.Play();

					selectedSong = tappedIndex;
					// Both values are reset to 0 before opening a row. For pack songs, `StartSong`
					// may write them again from the pack settings file.
					Codec.SetValue (ResourceStringProvider.LookupString(15589), 0);
					Codec.SetValue (ResourceStringProvider.LookupString(14281), 0);

					// A nonzero local best that differs from the remote value is pushed and saved,
					// so the leaderboard check in `ShowSongDetails` sees it.
					int actualScoreInt = Codec.LoadInt (ResourceStringProvider.LookupString(15944) + songList.GetCell (selectedSong, 5) + scoreSuffix);

					if (actualScoreInt != 0 && actualScoreInt != RemoteSave.LoadInt(ResourceStringProvider.LookupString(15944) + songList.GetCell (selectedSong, 5) + scoreSuffix)) {
						RemoteSave.SetValue(ResourceStringProvider.LookupString(15944) + songList.GetCell (selectedSong, 5) + scoreSuffix, actualScoreInt);
						RemoteSave.Save();
					}

					// Column 7 picks the path: "0" opens details at once, "1" goes through
					// `OpenSong` mode 1 and the looked-up value through mode 2.
					if (songList.GetCell (selectedSong, 7) == "0") {
						ShowSongDetails ();
					} else if (songList.GetCell (selectedSong, 7) == "1") {
						OpenSong (int.Parse(songList.GetCell(selectedSong, 5), numberFormat), 1);
					} else if (songList.GetCell (selectedSong, 7) == ResourceStringProvider.LookupString(12637)) {
						OpenSong (int.Parse(songList.GetCell(selectedSong, 5), numberFormat), 2);
					}
				}
			}else{
				if(panelBusy == false){
					if (GameObject.Find(ResourceStringProvider.LookupString(12157)).guiTexture.HitTest(touchStart)) {
						if (!GameObject.Find(ResourceStringProvider.LookupString(12157)).guiTexture.HitTest(touchPos)){
							touchStart = new Vector3 (3000, 3000, 0);
						}

						if (tapReleased) {
							panelBusy = true;
							// `panelBusy` is set before the coroutine starts so a second release
							// during its 0.4 seconds doesn't start another.
							StartCoroutine(unloadSongPanel(false));
						}
					}

					if (GameObject.Find(ResourceStringProvider.LookupString(11825)).guiTexture.HitTest(touchStart)) {
						if (!GameObject.Find(ResourceStringProvider.LookupString(11825)).guiTexture.HitTest(touchPos)){
							touchStart = new Vector3 (3000, 3000, 0);
						}					
						
						if (tapReleased) {
							// Opens an external page with the language code appended, then closes
							// the panel.
							Application.OpenURL(ResourceStringProvider.LookupString(11835) + language);

							StartCoroutine(unloadSongPanel(false));
						}
					}
				}

				if (GameObject.Find(ResourceStringProvider.LookupString(13663)).guiTexture.HitTest(touchStart)) {   
					if (!GameObject.Find(ResourceStringProvider.LookupString(13663)).guiTexture.HitTest(touchPos)){
						touchStart = new Vector3 (3000, 3000, 0);
					}
					if (tapReleased) {
						// This button resets the selection directly, without the coroutine, and
						// reverses the animations of the panel opened from the list.
						selectedSong = 0;
						audioSrc.audio.Play();
						GameObject.Find(ResourceStringProvider.LookupString(13675)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15582));
						GameObject.Find(ResourceStringProvider.LookupString(13587)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15367));
					}
				}
				
				if (GameObject.Find(ResourceStringProvider.LookupString(11777)).guiTexture.HitTest(touchStart)) {   
					if (!GameObject.Find(ResourceStringProvider.LookupString(11777)).guiTexture.HitTest(touchPos)){
						touchStart = new Vector3 (3000, 3000, 0);
					}
					if (tapReleased) {
						tapReleased = false;
						audioSrc.audio.Play();
			
						GameObject.Find(ResourceStringProvider.LookupString(11785)).transform.localPosition = new Vector3(0.6f, 0.67f, 1.21f);
						
						listMode = 1;
						// Switching mode here only repositions existing rows and persists the
						// mode. No rows are rebuilt.
						RepositionList();
						Codec.SetValue(ResourceStringProvider.LookupString(12323), listMode);
					}
				}
				
				if (GameObject.Find(ResourceStringProvider.LookupString(11888)).guiTexture.HitTest(touchStart)) {   
					if (!GameObject.Find(ResourceStringProvider.LookupString(11888)).guiTexture.HitTest(touchPos)){
						touchStart = new Vector3 (3000, 3000, 0);
					}
					if (tapReleased) {
						tapReleased = false;
						audioSrc.audio.Play();
						
						GameObject.Find(ResourceStringProvider.LookupString(11785)).transform.localPosition = new Vector3(0.82f, 0.67f, 1.21f);
						
						listMode = 2;
						RepositionList();
						Codec.SetValue(ResourceStringProvider.LookupString(12323), listMode);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The loop makes one pass. Each mode checks for the file that `getMusData` writes last for
	/// that mode. If it exists, the song opens at once. Otherwise the download starts. An
	/// interrupted download leaves that file missing, so it downloads again next time.
	/// </summary>
	private void OpenSong(int songId, int mode) {
		for (int i=1; i>0; i--) {
			string musId;

			if (mode == 1) {
				musId = Codec.StringToMD5Hash (ResourceStringProvider.LookupString(15944) + songId);
				
				if (FileHelper.FileExists (Application.persistentDataPath + ResourceStringProvider.LookupString(15803) + musId + ResourceStringProvider.LookupString(15780))) {
					ShowSongDetails ();
					
					break;
				} else {
					StartCoroutine(getMusData(songId, mode));
				}
			} else if (mode == 2) {
				musId = Codec.StringToMD5Hash (ResourceStringProvider.LookupString(15944) + songId + ResourceStringProvider.LookupString(11896));
				
				if (FileHelper.FileExists (Application.persistentDataPath + ResourceStringProvider.LookupString(15803) + musId + ResourceStringProvider.LookupString(15780))) {
					StartSong(false, false);
					
					break;
				} else {
					StartCoroutine(getMusData(songId, mode));
				}
			}
		}
		
	}
	
	/// <summary>
	/// Input is blocked for 2 seconds, longer than the 0.6-second wait, so no second purchase can
	/// land before the new rows are built.
	/// </summary>
	private IEnumerator reloadList(){
		GameObject.Find(ResourceStringProvider.LookupString(12496)).GetComponent<Animator>().Play (ResourceStringProvider.LookupString(15561));
		inputBlockedUntil = Time.realtimeSinceStartup + 2f;
		GameObject.Find(ResourceStringProvider.LookupString(9811)).GetComponent<Animator>().Play (ResourceStringProvider.LookupString(14555));

		yield return new WaitForSeconds(0.6f);

		GameObject.Find(ResourceStringProvider.LookupString(12496)).GetComponent<Animator>().Play (ResourceStringProvider.LookupString(15301));
		BuildList(true);
	}
	
	/// <summary>
	/// Persists the mode and blocks input for 1.8 seconds. The scroll margin then grows in 0.1
	/// steps every 0.01 seconds up to 6, re-clamping the list and markers each step. From 3 that
	/// takes about 30 steps.
	/// </summary>
	private IEnumerator changeListMode(int mode){
		GameObject.Find (ResourceStringProvider.LookupString (12130)).GetComponent<Animator>().Play (ResourceStringProvider.LookupString (15561));
		GameObject.Find (ResourceStringProvider.LookupString (12117)).GetComponent<Animator>().Play (ResourceStringProvider.LookupString (15561));
		
		inputBlockedUntil = Time.realtimeSinceStartup + 1.8f;
		
		Codec.SetValue(ResourceStringProvider.LookupString(12323), mode);

		GameObject.Find(ResourceStringProvider.LookupString(12496)).GetComponent<Animator>().Play (ResourceStringProvider.LookupString (15561));
		
		while (scrollMargin < 6.0f) {
			scrollMargin = scrollMargin + 0.1f;
			transform.position = new Vector3 (0, Mathf.Clamp (transform.position.y, 0.0f, (transform.Find(ResourceStringProvider.LookupString(15603)).localPosition.y + scrollMargin) * (-1)), 0.0f);
			GameObject.Find(ResourceStringProvider.LookupString(12296)).transform.position = new Vector3 (0.5f, Mathf.Clamp (transform.position.y, 0.0f, (transform.Find(ResourceStringProvider.LookupString(15603)).localPosition.y + scrollMargin) * (-1)) * 0.1f + 0.74f, 0.0f);
			GameObject.Find(ResourceStringProvider.LookupString(12527)).transform.position = new Vector3 (0.5f, Mathf.Clamp (transform.position.y, 0.0f, (transform.Find(ResourceStringProvider.LookupString(15603)).localPosition.y + scrollMargin) * (-1)) * 0.1f + (-(visibleCount - hiddenOffset) * 0.25f + 0.62f), 0.0f);
			
			if (lockedOffset != 0) {
				GameObject.Find(ResourceStringProvider.LookupString(12520)).transform.position = new Vector3 (0.816f, Mathf.Clamp (transform.position.y, 0.0f, (transform.Find(ResourceStringProvider.LookupString(15603)).localPosition.y + scrollMargin) * (-1)) * 0.1f + ((-lockedOffset) * 0.25f + 0.9f), 0.0f);
			}

			yield return new WaitForSeconds(0.01f);
		}
		// Repeated additions of 0.1 can end a little off 6, so the exact value is set after the
		// loop.
		scrollMargin = 6.0f;
		
		if (mode == 2) {
			GameObject.Find(ResourceStringProvider.LookupString(11785)).transform.localPosition = new Vector3(0.82f, 0.67f, 1.21f);
		}
		
		GameObject.Find(ResourceStringProvider.LookupString(9838)).transform.localPosition = new Vector3(0.25f, 0f, 0.12f);
		GameObject.Find(ResourceStringProvider.LookupString(9799)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15367));
		
		yield return new WaitForSeconds(0.1f);
		
		// Runs after the short wait so the button layout uses the mode set above.
		UpdateUnlockButton();
		GameObject.Find(ResourceStringProvider.LookupString(12496)).GetComponent<Animator>().Play (ResourceStringProvider.LookupString (15301));
		
		yield return new WaitForSeconds(1.0f);		

		GameObject.Find(ResourceStringProvider.LookupString(12351)).transform.localPosition = new Vector3 (1, 0, 0);

		yield break;
	}
	
	/// <summary>
	/// Sets `cancelDownload` so a running `getMusData` stops at its next frame check. It stays set
	/// for about 0.8 seconds, which covers those checks, then clears. `keepSelection` true, as
	/// `ShowSongDetails` passes it, keeps `selectedSong` for `PlaySong`.
	/// </summary>
	private IEnumerator unloadSongPanel(bool keepSelection){
		Screen.sleepTimeout = 60;
		cancelDownload = true;
		
		GameObject.Find(ResourceStringProvider.LookupString(12149)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15582));
		GameObject.Find(ResourceStringProvider.LookupString(12383)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(13386));
		
		GameObject.Find(ResourceStringProvider.LookupString(12157)).GetComponent<Animator>().Play (ResourceStringProvider.LookupString (15561));
		GameObject.Find(ResourceStringProvider.LookupString(11825)).GetComponent<Animator>().Play (ResourceStringProvider.LookupString (15561));
		
		// The progress bar is shrunk to zero so the next download starts empty.
		GameObject.Find(ResourceStringProvider.LookupString(12034)).transform.localScale = new Vector3 (0.00f, 1, 1);
		if (reachability == ResourceStringProvider.LookupString(11427)) {
			GameObject.Find(ResourceStringProvider.LookupString(11396)).GetComponent<Animator>().Play (ResourceStringProvider.LookupString(13386));
		}

		yield return new WaitForSeconds(0.4f);

		panelBusy = false;
		GameObject.Find(ResourceStringProvider.LookupString(12043)).transform.position = new Vector3(1, 0, 0);

		yield return new WaitForSeconds(0.4f);

		if (!keepSelection) {
			selectedSong = 0;
		}
		cancelDownload = false;
	}
	
	/// <summary>
	/// Keeps the screen awake while downloading. Three files are fetched for both modes, then one
	/// more for mode 1 or three more for mode 2. Each step waits frame by frame and checks
	/// `cancelDownload`. An error calls `ShowDownloadError(1)` and a too-small body calls
	/// `ShowDownloadError(2)`. Each file is saved under `persistentDataPath` with a hashed name.
	/// </summary>
	private IEnumerator getMusData(int songId, int mode) {
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		string message = string.Empty;
		
		// With the looked-up reachability value, a localized message and an animation are shown
		// before the download starts.
		if (reachability == ResourceStringProvider.LookupString(11427)) {
			message = ResourceStringProvider.LookupString(9806);
			if (language == ResourceStringProvider.LookupString(15069)) {
				message = ResourceStringProvider.LookupString(11103);
			} else if (language == ResourceStringProvider.LookupString(15284)) {
				message = ResourceStringProvider.LookupString(10307);
			}
			GameObject.Find(ResourceStringProvider.LookupString(11094)).guiText.text = message;
			GameObject.Find(ResourceStringProvider.LookupString(9704)).guiTexture.enabled = true;
			GameObject.Find(ResourceStringProvider.LookupString(11396)).GetComponent<Animator>().Play ("sairShow");		
		}

		// Mode 1 and mode 2 get different localized panel messages.
		if (mode == 1) {
			message = ResourceStringProvider.LookupString(9695);
			if (language == ResourceStringProvider.LookupString(15069)) {
				message = ResourceStringProvider.LookupString(11262);
			} else if (language == ResourceStringProvider.LookupString(15284)) {
				message = ResourceStringProvider.LookupString(10442);
			}
		} else if (mode == 2) {
			message = ResourceStringProvider.LookupString(9520);
			if (language == ResourceStringProvider.LookupString(15069)) {
				message = ResourceStringProvider.LookupString(9499);
			} else if (language == ResourceStringProvider.LookupString(15284)) {
				message = ResourceStringProvider.LookupString(9572);
			}
		}
		
		GameObject.Find(ResourceStringProvider.LookupString(12383)).guiText.text = message;
			
		GameObject.Find(ResourceStringProvider.LookupString(12043)).transform.position = new Vector3 (0, 0, 0);
		GameObject.Find(ResourceStringProvider.LookupString(12149)).GetComponent<Animator>().Play("pauseEsc");
		GameObject.Find(ResourceStringProvider.LookupString(12383)).GetComponent<Animator>().Play("sairShow");
		GameObject.Find(ResourceStringProvider.LookupString(12157)).GetComponent<Animator>().Play (ResourceStringProvider.LookupString (15301));
		
		WWW trackDownload = new WWW (serverUrl + ResourceStringProvider.LookupString(9537) + songId + ResourceStringProvider.LookupString(9386));
		while (!trackDownload.isDone) {
			if (cancelDownload) {
				yield break;
			}
			yield return null;
		}
		if (!string.IsNullOrEmpty (trackDownload.error)) {
			ShowDownloadError (1);
			yield break;
		}
		// Bodies under 2000 bytes are treated as failures, so a short server reply isn't stored as
		// a song file.
		if (trackDownload.bytesDownloaded < 2000) {
			ShowDownloadError (2);
			yield break;
		}
		string trackKey = Codec.StringToMD5Hash (ResourceStringProvider.LookupString(15944) + songId + ResourceStringProvider.LookupString(15827));
		string trackPath = Application.persistentDataPath + ResourceStringProvider.LookupString(15803) + trackKey + ResourceStringProvider.LookupString(15780);
		FileHelper.WriteAllBytes (trackPath, trackDownload.bytes);
		// The progress bar moves in fixed steps: 0.05, 0.1, 0.15 for mode 1 and 0.2, 0.4, 0.6,
		// 0.75, 0.9, 1 for mode 2.
		if (mode == 1) {
			GameObject.Find(ResourceStringProvider.LookupString(12034)).transform.localScale = new Vector3(0.05f, 1f, 1f);
		} else {
			GameObject.Find(ResourceStringProvider.LookupString(12034)).transform.localScale = new Vector3(0.2f, 1f, 1f);
		}

		WWW coverDownload = new WWW (serverUrl + ResourceStringProvider.LookupString(9537) + songId + ResourceStringProvider.LookupString(9364));
		while (!coverDownload.isDone) {
			if (cancelDownload) {
				yield break;
			}
			yield return null;
		}
		if (!string.IsNullOrEmpty (coverDownload.error)) {
			ShowDownloadError (1);
			yield break;
		}
		if (coverDownload.bytesDownloaded < 2000) {
			ShowDownloadError (2);
			yield break;
		}
		string coverKey = Codec.StringToMD5Hash (ResourceStringProvider.LookupString(15944) + songId + ResourceStringProvider.LookupString(15603));
		string coverPath = Application.persistentDataPath + ResourceStringProvider.LookupString(15803) + coverKey + ResourceStringProvider.LookupString(15780);
		FileHelper.WriteAllBytes (coverPath, coverDownload.bytes);
		if (mode == 1) {
			GameObject.Find(ResourceStringProvider.LookupString(12034)).transform.localScale = new Vector3(0.1f, 1f, 1f);
		} else {
			GameObject.Find(ResourceStringProvider.LookupString(12034)).transform.localScale = new Vector3(0.4f, 1f, 1f);
		}

		WWW chartDownload = new WWW (serverUrl + ResourceStringProvider.LookupString(9537) + songId + ResourceStringProvider.LookupString(9374));
		while (!chartDownload.isDone) {
			if (cancelDownload) {
				yield break;
			}
			yield return null;
		}
		if (!string.IsNullOrEmpty (chartDownload.error)) {
			ShowDownloadError (1);
			yield break;
		}
		if (chartDownload.bytesDownloaded < 2000) {
			ShowDownloadError (2);
			yield break;
		}
		string chartKey = Codec.StringToMD5Hash (ResourceStringProvider.LookupString(15944) + songId + "c");
		string chartPath = Application.persistentDataPath + ResourceStringProvider.LookupString(15803) + chartKey + ResourceStringProvider.LookupString(15780);
		FileHelper.WriteAllBytes (chartPath, chartDownload.bytes);
		if (mode == 1) {
			GameObject.Find(ResourceStringProvider.LookupString(12034)).transform.localScale = new Vector3(0.15f, 1f, 1f);
		} else {
			GameObject.Find(ResourceStringProvider.LookupString(12034)).transform.localScale = new Vector3(0.6f, 1f, 1f);
		}

		if (mode == 1) {
			WWW audioDownload = new WWW (serverUrl + ResourceStringProvider.LookupString(9537) + songId + ResourceStringProvider.LookupString(9368));
			while (!audioDownload.isDone) {
				// The bar follows the real progress only above 0.15, so it never shrinks below the
				// step already shown.
				if (audioDownload.progress > 0.15f) {
					GameObject.Find(ResourceStringProvider.LookupString(12034)).transform.localScale = new Vector3(audioDownload.progress, 1f, 1f);
				}
				if (cancelDownload) {
					GameObject.Find(ResourceStringProvider.LookupString(12034)).transform.localScale = new Vector3(0f, 1f, 1f);
					yield break;
				}
				yield return null;
			}
			if (!string.IsNullOrEmpty (audioDownload.error)) {
				ShowDownloadError (1);
				yield break;
			}
			if (audioDownload.bytesDownloaded < 2000) {
				ShowDownloadError (2);
				yield break;
			}
			// This file is written last in mode 1, and `OpenSong` mode 1 checks for this exact
			// name.
			string audioKey = Codec.StringToMD5Hash (ResourceStringProvider.LookupString(15944) + songId);
			string audioPath = Application.persistentDataPath + ResourceStringProvider.LookupString(15803) + audioKey + ResourceStringProvider.LookupString(15780);
			FileHelper.WriteAllBytes (audioPath, audioDownload.bytes);
			// Blocks the panel close buttons while details open. `ShowSongDetails` may start
			// `unloadSongPanel`, which clears it again.
			panelBusy = true;
			ShowSongDetails ();
		} else if (mode == 2) {
			WWW extraDownload = new WWW (serverUrl + ResourceStringProvider.LookupString(9537) + songId + ResourceStringProvider.LookupString(9347));
			while (!extraDownload.isDone) {
				if (cancelDownload) {
					yield break;
				}
				yield return null;
			}
			if (!string.IsNullOrEmpty (extraDownload.error)) {
				ShowDownloadError (1);
				yield break;
			}
			// These two files are accepted from 1000 bytes.
			if (extraDownload.bytesDownloaded < 1000) {
				ShowDownloadError (2);
				yield break;
			}
			string extraKey = Codec.StringToMD5Hash (ResourceStringProvider.LookupString(15944) + songId + ResourceStringProvider.LookupString(9358));
			string extraPath = Application.persistentDataPath + ResourceStringProvider.LookupString(15803) + extraKey + ResourceStringProvider.LookupString(15780);
			FileHelper.WriteAllBytes (extraPath, extraDownload.bytes);
			GameObject.Find(ResourceStringProvider.LookupString(12034)).transform.localScale = new Vector3(0.75f, 1f, 1f);

			WWW extraTwoDownload = new WWW (serverUrl + ResourceStringProvider.LookupString(9537) + songId + ResourceStringProvider.LookupString(9354));
			while (!extraTwoDownload.isDone) {
				if (cancelDownload) {
					yield break;
				}
				yield return null;
			}
			if (!string.IsNullOrEmpty (extraTwoDownload.error)) {
				ShowDownloadError (1);
				yield break;
			}
			if (extraTwoDownload.bytesDownloaded < 1000) {
				ShowDownloadError (2);
				yield break;
			}
			string extraTwoKey = Codec.StringToMD5Hash (ResourceStringProvider.LookupString(15944) + songId + ResourceStringProvider.LookupString(12454));
			string extraTwoPath = Application.persistentDataPath + ResourceStringProvider.LookupString(15803) + extraTwoKey + ResourceStringProvider.LookupString(15780);
			FileHelper.WriteAllBytes (extraTwoPath, extraTwoDownload.bytes);
			GameObject.Find(ResourceStringProvider.LookupString(12034)).transform.localScale = new Vector3(0.9f, 1f, 1f);

			WWW finalDownload = new WWW (serverUrl + ResourceStringProvider.LookupString(9537) + songId + ResourceStringProvider.LookupString(9460));
			while (!finalDownload.isDone) {
				if (cancelDownload) {
					yield break;
				}
				yield return null;
			}
			if (!string.IsNullOrEmpty (finalDownload.error)) {
				ShowDownloadError (1);
				yield break;
			}
			// Its hashed name is the one `OpenSong` mode 2 checks, so this file marks a finished
			// mode-2 download.
			string finalKey = Codec.StringToMD5Hash (ResourceStringProvider.LookupString(15944) + songId + ResourceStringProvider.LookupString(11896));
			string finalPath = Application.persistentDataPath + ResourceStringProvider.LookupString(15803) + finalKey + ResourceStringProvider.LookupString(15780);
			FileHelper.WriteAllBytes (finalPath, finalDownload.bytes);

			GameObject.Find(ResourceStringProvider.LookupString(12034)).transform.localScale = new Vector3(1f, 1f, 1f);
			// `afterDownload` true tells `StartSong` the panel is already on screen.
			StartSong(true, false);
		}
	}
	
	/// <summary>
	/// Type 1 is for a request error and type 2 for a body that was too small. Any other value
	/// writes empty text.
	/// </summary>
	private void ShowDownloadError(int errorType) {
		string strName = string.Empty;

		if (errorType == 1) {
			strName = ResourceStringProvider.LookupString(11875);

			if (language == ResourceStringProvider.LookupString(15069)) {
				strName = ResourceStringProvider.LookupString(11693);
			} else if (language == ResourceStringProvider.LookupString(15284)) {
				strName = ResourceStringProvider.LookupString(11734);
			}
		}else if(errorType == 2) {
			strName = ResourceStringProvider.LookupString(11536);
			if (language == ResourceStringProvider.LookupString(15069)) {
				strName = ResourceStringProvider.LookupString(11536);
			} else if (language == ResourceStringProvider.LookupString(15284)) {
				strName = ResourceStringProvider.LookupString(11629);
			}
		}

		// With the looked-up reachability value, the notice animation started in `getMusData` is
		// played back out.
		if (reachability == ResourceStringProvider.LookupString(11427)) {
			GameObject.Find(ResourceStringProvider.LookupString(11396)).GetComponent<Animator>().Play (ResourceStringProvider.LookupString(13386));
		}

		GameObject.Find(ResourceStringProvider.LookupString(12383)).guiText.text = strName;
	}
	
	/// <summary>
	/// Stores the selected row's id, type and level (columns 5, 7 and 6), resets two values and
	/// keeps column 4 in PlayerPrefs. Only pack rows do more. `selectedSong` must be a valid row
	/// index, since column 5 is parsed without a check.
	/// </summary>
	private void StartSong(bool afterDownload, bool skipDifficulty) {
		string songKeyName = ResourceStringProvider.LookupString(15462);
		int songIdValue = int.Parse(songList.GetCell(selectedSong, 5), numberFormat);
		
		string typeKeyName = ResourceStringProvider.LookupString(15471);
		int typeValue = int.Parse(songList.GetCell(selectedSong, 7), numberFormat);
		
		string levelKeyName = ResourceStringProvider.LookupString(15615);
		int levelValue = int.Parse(songList.GetCell(selectedSong, 6), numberFormat);
		
		Codec.SetValue(songKeyName, songIdValue);
		
		Codec.SetValue(typeKeyName, typeValue);
		Codec.SetValue(levelKeyName, levelValue);
		Codec.SetValue (ResourceStringProvider.LookupString(15589), 0);
		Codec.SetValue (ResourceStringProvider.LookupString(14281), 0);
		
		PlayerPrefs.SetString(ResourceStringProvider.LookupString(12623), songList.GetCell(selectedSong, 4));

		if (songList.GetCell (selectedSong, 7) == ResourceStringProvider.LookupString(12637)) {
			packFolder = songList.GetCell (selectedSong, 0) + ResourceStringProvider.LookupString(15943) + songList.GetCell (selectedSong, 1);
			packFolder = packFolder.Replace (ResourceStringProvider.LookupString(12466), string.Empty);
			packFolder = packFolder.Replace ("/", ResourceStringProvider.LookupString(14385));

			// The pack folder is created if missing, so the search below never runs on a missing
			// directory.
			if (!DirectoryHelper.DirectoryExists (basePath + ResourceStringProvider.LookupString(14302) + packFolder) ) {
				DirectoryHelper.CreateDirectory (basePath + ResourceStringProvider.LookupString(14302) + packFolder);
			}

			string[] mmfiles = DirectoryHelper.GetFiles (basePath + ResourceStringProvider.LookupString(14302) + packFolder + "/", ResourceStringProvider.LookupString(12459));
			// An empty pack folder shows a localized message and returns without starting. The
			// panel is opened here only when a download hasn't already opened it.
			if (mmfiles.Length == 0) {
				string placeholder = ResourceStringProvider.LookupString(11404);

				if (language == ResourceStringProvider.LookupString(15069)) {
					placeholder = ResourceStringProvider.LookupString(11463);
				} else if (language == ResourceStringProvider.LookupString(15284)) {
					placeholder = ResourceStringProvider.LookupString(11295);
				}

				GameObject.Find(ResourceStringProvider.LookupString(12383)).guiText.text = placeholder;
				
				GameObject.Find(ResourceStringProvider.LookupString(12034)).transform.localScale = new Vector3 (0.00f, 1, 1);

				GameObject.Find(ResourceStringProvider.LookupString(11825)).GetComponent<Animator>().Play (ResourceStringProvider.LookupString (15301));
				
				if (!afterDownload) {
					GameObject.Find(ResourceStringProvider.LookupString(12043)).transform.position = new Vector3 (0, 0, 0);
					GameObject.Find(ResourceStringProvider.LookupString(12149)).GetComponent<Animator>().Play("pauseEsc");
					GameObject.Find(ResourceStringProvider.LookupString(12383)).GetComponent<Animator>().Play("sairShow");
					GameObject.Find(ResourceStringProvider.LookupString(12157)).GetComponent<Animator>().Play (ResourceStringProvider.LookupString (15301));
				}
				
				return;
			}
			
			// The first file matching the pattern is the default level file.
			string fPath = Path.GetFileName(mmfiles [0]);

			// Without the pack settings file, or when skipping it, the level path, file name and
			// folder are stored and the scene fades to another level.
			if (!FileHelper.FileExists (basePath + ResourceStringProvider.LookupString(14302) + packFolder + ResourceStringProvider.LookupString(12464)) || skipDifficulty) {
				Codec.SetValue(ResourceStringProvider.LookupString(14294), packFolder + "/" + fPath);

				Codec.SetValue (ResourceStringProvider.LookupString(11373), fPath);
				Codec.SetValue (ResourceStringProvider.LookupString(11345), packFolder);
				clFade.FadeToLevel(ResourceStringProvider.LookupString(13728));

				return;
			}
			
			string diffCont = FileHelper.ReadAllText (basePath + ResourceStringProvider.LookupString(14302) + packFolder + ResourceStringProvider.LookupString(12464));
			
			// The settings text is split into lines on the first character of one looked-up
			// string, and each line into key and value on another. Keys set velocity, acceleration
			// or a file name. For example, a line whose value part is "1.5" under the velocity key
			// sets `dsfVel` to 1.5.
			string[] diffSplitLn = diffCont.Split (ResourceStringProvider.LookupString(11331) [0]);
			
			float dsfVel = 0;
			float dsfAcc = 0;
			string dsfName = string.Empty;
			
			string[] ln;
			for(int i=0; i<diffSplitLn.Length; i++){
				ln = diffSplitLn [i].Split (ResourceStringProvider.LookupString(11329) [0]);
				if(ln[0] == ResourceStringProvider.LookupString(11343)){
					dsfVel = float.Parse(ln[1], numberFormat);
				}
				if(ln[0] == ResourceStringProvider.LookupString(11338)){
					dsfAcc = float.Parse(ln[1], numberFormat);
				}
				if(ln[0] == "name"){
					dsfName = ln[1];
				}
			}
			
			// A named file in the settings replaces the default file found above.
			if(dsfName != fPath && dsfName != String.Empty){
				fPath = dsfName;
			}
			Codec.SetValue(ResourceStringProvider.LookupString(14294), packFolder + "/" + fPath);
			Codec.SetValue(ResourceStringProvider.LookupString(15589), dsfVel);
			Codec.SetValue(ResourceStringProvider.LookupString(14281), dsfAcc);
			
			// Pack rows with settings go through `ShowSongDetails`, which may open the leaderboard
			// before playing.
			ShowSongDetails();
		}
	}
	
	/// <summary>
	/// The picture for the row named `objectName` is read from a local file if present. Otherwise
	/// it is downloaded and saved first. On an error the row keeps its existing texture. The row's
	/// child must still exist by name when the load finishes.
	/// </summary>
	private IEnumerator loadFotoMusCat(string objectName, string songId) {
		string key = Codec.StringToMD5Hash (ResourceStringProvider.LookupString(9471) + songId);
		string lgPath = Application.persistentDataPath + ResourceStringProvider.LookupString(9467) + key + ResourceStringProvider.LookupString(15780);
		
		if (FileHelper.FileExists (lgPath)) {
			WWW www = new WWW (ResourceStringProvider.LookupString(15796) + lgPath);
			while (!www.isDone) {
				yield return null;
			}
			if (string.IsNullOrEmpty (www.error)) {
				GameObject.Find(objectName + ResourceStringProvider.LookupString(9268)).renderer.material.SetTexture (ResourceStringProvider.LookupString(15437), www.texture);
			}
		} else {
			WWW www1 = new WWW (serverUrl + ResourceStringProvider.LookupString(9440) + songId + ResourceStringProvider.LookupString(9347));
			while (!www1.isDone) {
				yield return null;
			}
			if (string.IsNullOrEmpty (www1.error)) {
				FileHelper.WriteAllBytes (lgPath, www1.bytes);
				GameObject.Find(objectName + ResourceStringProvider.LookupString(9268)).renderer.material.SetTexture (ResourceStringProvider.LookupString(15437), www1.texture);
			}
		}
		
		yield break;
	}
	
	/// <summary>
	/// The leaderboard opens only when the stored login flag is "true" and the remote best for this
	/// song is above 0. Otherwise the song starts at once.
	/// </summary>
	private void ShowSongDetails() {
		string songKey = songList.GetCell (selectedSong, 5);
		int bestScore = RemoteSave.LoadInt(ResourceStringProvider.LookupString(15944) + songKey + scoreSuffix);
		bool loggedIn = fbLoggedIn == "true";

		if (loggedIn && bestScore > 0) {
			rankPainelGO.transform.localScale	= new Vector3(1f, 1f, 1f);

			rankPainelGO.GetComponent<Animator>().Play(ResourceStringProvider.LookupString(11188));
			
			GameObject.Find(ResourceStringProvider.LookupString(12571)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15104));

			GameObject.Find(ResourceStringProvider.LookupString(11193)).GetComponent<UnityEngine.UI.Text>().text = songList.GetCell (selectedSong, 0);
			GameObject.Find(ResourceStringProvider.LookupString(11181)).GetComponent<UnityEngine.UI.Text>().text = songList.GetCell (selectedSong, 1);

			rankPanelOpen	= true;
			// Closes the download panel but keeps `selectedSong`, which the Play button needs for
			// `PlaySong`.
			StartCoroutine(unloadSongPanel(true));

			StartCoroutine(LoadRank(songKey, false));
		} else {
			PlaySong();
		}
	}
	
	/// <summary>
	/// Resets the list's layout, rebuilds the rows only when the song changed or `forceRefresh` is
	/// set, then sizes the content to the row count. If the player's local best beats a listed
	/// score, it uploads that score.
	/// </summary>
	private IEnumerator LoadRank(string songKey, bool forceRefresh) {
		ScrollRect scroll = GameObject.Find(ResourceStringProvider.LookupString(9277)).GetComponent<ScrollRect>();
		scroll.vertical = true;

		Transform listTransform = GameObject.Find(ResourceStringProvider.LookupString(9249)).transform;
		listTransform.localPosition = new Vector3(0f, -175f, 0f);
		listTransform.GetComponent<RectTransform>().sizeDelta = new Vector2(250f, 350f);

		// Measured from the view's bottom-left world corner as y / x * 560. Results under 300 go
		// back to 0, so the size code below leaves the list as set above and the next call
		// measures again.
		if (rankPanelHeight == 0) {
			Vector3[] corners = new Vector3[4];
			GameObject.Find(ResourceStringProvider.LookupString(9277)).GetComponent<RectTransform>().GetWorldCorners(corners);
			rankPanelHeight = (int)(corners[0].y / corners[0].x * 560f);
			if (rankPanelHeight < 300) {
				rankPanelHeight = 0;
			}
		}

		bool hasNewEntries = false;

		if (lastRankKey != songKey || forceRefresh) {
			GameObject.Find(ResourceStringProvider.LookupString(10608)).GetComponent<UnityEngine.UI.Text>().enabled = true;
			refreshRankButton.GetComponentInParent<UnityEngine.UI.Image>().enabled = false;

			// `currentRankKey` is set before any photo load starts. `loadFriendPhoto` compares against
			// it so it won't paint a photo from an earlier song's list.
			currentRankKey = songKey;

			string response = string.Empty;
			string cacheFileName = Codec.StringToMD5Hash (ResourceStringProvider.LookupString(14415) + songKey);
			string cacheDirectory = Application.persistentDataPath + ResourceStringProvider.LookupString(14412);

			int localScore = RemoteSave.LoadInt(ResourceStringProvider.LookupString(15944) + songKey + scoreSuffix);
			int playerId = Codec.LoadInt (ResourceStringProvider.LookupString(14581));

			// Old rows are hidden and their photos reset to the default before rebuilding, so a
			// slow load doesn't show the previous song's rows.
			for (int q=0; q<rankRowCount; q++) {
				GameObject.Find(ResourceStringProvider.LookupString(9256) + q).transform.localScale = new Vector3(0f, 0f, 0f);
				GameObject.Find(ResourceStringProvider.LookupString(9256) + q + ResourceStringProvider.LookupString(9232)).GetComponent<UnityEngine.UI.RawImage>().texture = rankFoto;
			}

			int cacheAge = GameStatus.GetCacheAgeMinutes (songKey);
			
			// The cached leaderboard is used only while its age from
			// `GameStatus.GetCacheAgeMinutes` is under 1440 minutes and the caller did not force a
			// refresh. Above 10, the refresh button is shown so the player can request fresh data.
			if (cacheAge < 1440 && !forceRefresh && FileHelper.FileExists (cacheDirectory + cacheFileName + ResourceStringProvider.LookupString(15780))) {
				response = FileHelper.ReadAllText (cacheDirectory + cacheFileName + ResourceStringProvider.LookupString(15780));

				if (cacheAge > 10) {
					refreshRankButton.GetComponentInParent<UnityEngine.UI.Image>().enabled = true;
				}			
			}
			
			// An empty response here means there was no usable cache, so the server is asked, with
			// the friends' ids, or the player's own id, as a field.
			if (response == string.Empty) {
				string friendIds = GameStatus.JoinFriendKeys();
				
				if (friendIds == string.Empty) {
					friendIds = string.Empty + playerId;
				}
				
				WWWForm form = new WWWForm();
				form.AddField (ResourceStringProvider.LookupString(14336), songKey);
				form.AddField (ResourceStringProvider.LookupString(14455), friendIds);
				
				WWW request = new WWW (serverUrl + ResourceStringProvider.LookupString(14461), form);
				
				yield return request;
				// On an error, a cache file of any age is used. Without one, the list becomes a
				// single entry holding the player's own id and local score.
				if (!string.IsNullOrEmpty (request.error)) {

					Debug.Log (request.error);

					if (FileHelper.FileExists (cacheDirectory + cacheFileName + ResourceStringProvider.LookupString(15780))) {
						response = FileHelper.ReadAllText (cacheDirectory + cacheFileName + ResourceStringProvider.LookupString(15780));
					}else{
						response = playerId + ResourceStringProvider.LookupString(14385) + localScore;
					}
				} else {
					response = request.text;
					
					// The response is cached only when the cache directory exists. It is never
					// created here.
					if (DirectoryHelper.DirectoryExists (cacheDirectory)) {
						FileHelper.WriteAllText (cacheDirectory + cacheFileName + ResourceStringProvider.LookupString(15780), response);
					}
				}
			}

			if(response == string.Empty){
				response = playerId + ResourceStringProvider.LookupString(14385) + localScore;
			}

			string friendId = string.Empty;
			
			if(response != string.Empty){
				GameObject.Find(ResourceStringProvider.LookupString(10608)).GetComponent<UnityEngine.UI.Text>().enabled = false;
				// Entries are split on "/" and each entry on a separator into id and score. Each
				// entry needs both parts, since index 1 is read directly.
				string[] entries = response.Split (new string[] {"/"}, StringSplitOptions.None);
				
				int rowIndex = 0;
				bool ownerFound = false;
				for (int q=0; q<entries.Length; q++) {
					string[] entryParts = entries [q].Split (new string[] {ResourceStringProvider.LookupString(14385)}, StringSplitOptions.None);
					
					string entryId = entryParts [0];
					string entryScore = entryParts [1];
					
					// Until the player's own entry is found, the first listed score below the
					// local best is replaced. If it is the player, the score is raised. Otherwise
					// the player is inserted there and `q - 1` makes the loop read the pushed-down
					// entry again. For example, A:500 and B:300 with a local 400 give A 500,
					// player 400, B 300. Later entries with the player's id are then skipped.
					if (!hasNewEntries || (hasNewEntries && entryId != playerId.ToString())) {
						if(!ownerFound){
							int parsedScore = 0;
							if(int.TryParse(entryScore, out parsedScore) && localScore > parsedScore){
								if(entryId == playerId.ToString()){
									entryScore = localScore.ToString();
									hasNewEntries = true;
								}else{
									entryId = playerId.ToString();
									entryScore = localScore.ToString();
									hasNewEntries = true;
									q = q-1;
								}
							}
							if(entryId == playerId.ToString()){
								ownerFound = true;
							}
						}
						
						friendId = GameStatus.friendIdFB(entryId);
						
						// Entries without a friend id are skipped without using a row, so
						// `rowIndex` counts only displayed rows and ranks have no gaps.
						if (friendId != string.Empty && friendId != null) {
							// Row y is `rowIndex * -55 + (height / 2 - 35)`. With the 350 height
							// set above, the first row sits at 140 and the second at 85.
							Vector3 rowPosition = new Vector3 (0, rowIndex * -55f + ((listTransform.GetComponent<RectTransform>().sizeDelta.y / 2f) - 35f), 0);

							if (GameObject.Find (ResourceStringProvider.LookupString(9256) + rowIndex) == null) {
								GameObject rowObject = (GameObject)Instantiate(rankObj, new Vector3(0,0,0), Quaternion.identity);
								rowObject.transform.parent = listTransform;
								rowObject.name = ResourceStringProvider.LookupString(9256) + rowIndex;
								rowObject.transform.localPosition = rowPosition;
								rowObject.transform.localScale = new Vector3(0.85f, 0.85f, 1f);
							} else {
								GameObject.Find(ResourceStringProvider.LookupString(9256) + rowIndex).transform.localScale = new Vector3(0.85f, 0.85f, 1f);
							}

							StartCoroutine(loadFriendPhoto(friendId, cacheDirectory, rowIndex, songKey));

							GameObject.Find(ResourceStringProvider.LookupString(9256) + rowIndex + ResourceStringProvider.LookupString(9223)).GetComponent<UnityEngine.UI.Text>().text = GameStatus.GetFriendValue (friendId);
							GameObject.Find(ResourceStringProvider.LookupString(9256) + rowIndex + ResourceStringProvider.LookupString(9229)).GetComponent<UnityEngine.UI.Text>().text = entryScore;
							
							GameObject.Find(ResourceStringProvider.LookupString(9256) + rowIndex + ResourceStringProvider.LookupString(9332)).GetComponent<UnityEngine.UI.Text>().text = string.Empty + (rowIndex + 1);
							
							// Ranks from 10 up get a smaller font.
							if (rowIndex > 8) {
								GameObject.Find(ResourceStringProvider.LookupString(9256) + rowIndex + ResourceStringProvider.LookupString(9332)).GetComponent<UnityEngine.UI.Text>().fontSize = 23;
							}
							
							rowIndex++;
						}
					}
				}
				
				// Rows left over from a longer previous list are destroyed. `rankRowCount` then
				// holds the count in use.
				if(rankRowCount > rowIndex){
					for (int q=rowIndex; q<rankRowCount; q++) {
						Destroy(GameObject.Find (ResourceStringProvider.LookupString(9256) + q));
					}
				}
				
				rankRowCount = rowIndex;
			}

			lastRankKey = songKey;
		}

		// Content height is rows * 55 + 25. A taller measured panel is filled instead. For
		// example, 4 rows need 245, so a 400 panel gives size 400 at y 200, and 10 rows give 575
		// at y -287 (integer division).
		if (rankPanelHeight > (rankRowCount * 55 + 25)) {
			listTransform.GetComponent<RectTransform>().localPosition = new Vector3(0, rankPanelHeight / 2, 0);
			listTransform.GetComponent<RectTransform>().sizeDelta = new Vector2(250f, rankPanelHeight);
		} else if (rankPanelHeight != 0) {
			listTransform.GetComponent<RectTransform>().localPosition = new Vector3(0, ((rankRowCount * -55) - 25) / 2, 0);
			listTransform.GetComponent<RectTransform>().sizeDelta = new Vector2(250f, rankRowCount * 55 + 25);
		}

		// A score is uploaded only when the local best beat a listed score. The last field is a
		// `Codec.StringToMD5Hash` value over the other fields joined by the separator, so the field
		// order must match the line below.
		if (hasNewEntries) {
			int playerId 	= Codec.LoadInt (ResourceStringProvider.LookupString(14581));
			string playerName 	= Codec.LoadString (ResourceStringProvider.LookupString(14576));
			int bestScore	= Codec.LoadInt (ResourceStringProvider.LookupString(15944) + songKey + scoreSuffix);
			
			WWWForm uploadForm = new WWWForm();
			
			uploadForm.AddField (ResourceStringProvider.LookupString(14581), playerId);
			uploadForm.AddField (ResourceStringProvider.LookupString(14570), playerName);
			uploadForm.AddField (ResourceStringProvider.LookupString(14547), bestScore);
			
			uploadForm.AddField (ResourceStringProvider.LookupString(15944), songKey);
			uploadForm.AddField (ResourceStringProvider.LookupString(14559), scoreSuffix);
			
			uploadForm.AddField (ResourceStringProvider.LookupString(14555), unlockedCount);
			// This joins the values in the same order as the fields added above: id, name, best
			// score, song, suffix, count.
			uploadForm.AddField (ResourceStringProvider.LookupString(14389), Codec.StringToMD5Hash (playerId + ResourceStringProvider.LookupString(14385) + playerName + ResourceStringProvider.LookupString(14385) + bestScore + ResourceStringProvider.LookupString(14385) + songKey + ResourceStringProvider.LookupString(14385) + scoreSuffix + ResourceStringProvider.LookupString(14385) + unlockedCount));
			
			WWW uploadRequest = new WWW (serverUrl + ResourceStringProvider.LookupString(14399), uploadForm);	 
			
			yield return uploadRequest;

			if (!string.IsNullOrEmpty (uploadRequest.error)) {
				Debug.Log (uploadRequest.error);
			}
		}
	}
	
	/// <summary>
	/// Checks the in-memory photo cache first. On a download error, it falls back to a saved file.
	/// The photo is applied only if the row still exists and the leaderboard still shows the same
	/// song. A missing photo uses `rankFoto`.
	/// </summary>
	private IEnumerator loadFriendPhoto(string friendIdFb, string cacheDirectory, int rowIndex, string songKey) {
		if (GameStatus.GetCachedTexture (friendIdFb) == null){
			WWW www = new WWW (serverUrl + ResourceStringProvider.LookupString(9339) + friendIdFb + ResourceStringProvider.LookupString(9300));
			while (!www.isDone) {
				yield return null;
			}

			// A download that finishes after the panel object has been deactivated is dropped.
			if (!rankPainelGO.activeSelf) {
				yield break;
			}

			if (string.IsNullOrEmpty (www.error)) {
				GameStatus.CacheTexture(friendIdFb, www.texture);
				
				FileHelper.WriteAllBytes (cacheDirectory + friendIdFb + ResourceStringProvider.LookupString(9280), www.bytes);
			} else {
				Debug.Log (www.error);

				if (FileHelper.FileExists (cacheDirectory + friendIdFb + ResourceStringProvider.LookupString(9280))) {

					WWW wwwFile = new WWW (ResourceStringProvider.LookupString(15796) + cacheDirectory + friendIdFb + ResourceStringProvider.LookupString(9280));
					
					while (!wwwFile.isDone) {
						yield return null;
					}
					GameStatus.CacheTexture(friendIdFb, wwwFile.texture);
				}
			}
		}

		if (GameObject.Find (ResourceStringProvider.LookupString(9256) + rowIndex + ResourceStringProvider.LookupString(9232)) != null && songKey == currentRankKey) {
			Texture ftx = GameStatus.GetCachedTexture(friendIdFb);
			
			if (ftx == null) {
				ftx = rankFoto;
			}
			
			GameObject.Find(ResourceStringProvider.LookupString(9256) + rowIndex + ResourceStringProvider.LookupString(9232)).GetComponent<UnityEngine.UI.RawImage>().texture = ftx;
		}
	}
	
	/// <summary>
	/// Stores the scroll position, which `loadAppList` restores on return only when above 0. It
	/// also stores the row's id, type, level and column 4 before fading to the game level.
	/// </summary>
	private void PlaySong() {
		PlayerPrefs.SetFloat(ResourceStringProvider.LookupString(12771), transform.position.y);

		Codec.SetValue(ResourceStringProvider.LookupString(15462), int.Parse(songList.GetCell(selectedSong, 5), numberFormat));
		Codec.SetValue(ResourceStringProvider.LookupString(15471), int.Parse(songList.GetCell(selectedSong, 7), numberFormat));
		Codec.SetValue(ResourceStringProvider.LookupString(15615), int.Parse(songList.GetCell(selectedSong, 6), numberFormat));

		PlayerPrefs.SetString(ResourceStringProvider.LookupString(12623), songList.GetCell(selectedSong, 4));

		clFade.FadeToLevel(ResourceStringProvider.LookupString(13918));
	}

	/// <summary>
	/// Plays the hide animations and turns off scrolling, then after 0.4 seconds shrinks the panel,
	/// clears `rankPanelOpen` and sets `selectedSong` to 0 so the list takes taps again.
	/// </summary>
	private IEnumerator HideRankPainel(){
		audioSrc.audio.Play ();
		
		rankPainelGO.GetComponent<Animator>().Play(ResourceStringProvider.LookupString(12565));
		GameObject.Find(ResourceStringProvider.LookupString(12571)).GetComponent<Animator>().Play(ResourceStringProvider.LookupString(15367));
		
		GameObject.Find(ResourceStringProvider.LookupString(9277)).GetComponent<ScrollRect>().vertical = false;
		
		yield return new WaitForSeconds (0.4f);
		rankPainelGO.transform.localScale	= new Vector3(0f, 0f, 0f);	
		rankPanelOpen	= false;
		
		selectedSong	= 0;
		yield break;
	}

	private void OnPlayPressed() {
		audioSrc.audio.Play ();

		// Guards against repeated presses during the fade starting the level twice.
		if (!playStarted) {
			PlaySong ();
			playStarted = true;
		}
	}
	
	/// <summary>
	/// Acts only when logged in. It remembers which landscape side was in use, forces portrait and
	/// sends a request to users who don't use the app yet, with the texts from `ApplyLanguage`.
	/// `convFriendsCB` restores the orientation.
	/// </summary>
	private void FBshare() {
		audioSrc.audio.Play();

		if (FB.IsLoggedIn) {
			clFade.FadeToLevel(ResourceStringProvider.LookupString(14472));

			if (Screen.orientation == ScreenOrientation.LandscapeLeft) {
				wasLandscapeLeft = true;
			} else {
				wasLandscapeLeft = false;
			}
			Screen.orientation = ScreenOrientation.Portrait;

			var message = FBconvida;

			var selectTo = new List<object>();
			selectTo.Add("app_non_users");

			FB.AppRequest(message, null, selectTo, null, default(int?), null, FBconvidaTit, convFriendsCB);
		}
	}

	private void RefreshRank() {
		StartCoroutine(LoadRank(lastRankKey, true));
	}
	
	private void convFriendsCB(FBResult result) {
		
		// Setting the remembered landscape side first puts the screen back on that side before
		// auto-rotation is turned on again.
		if (wasLandscapeLeft) {
			Screen.orientation = ScreenOrientation.LandscapeLeft;
		}else{
			Screen.orientation = ScreenOrientation.LandscapeRight;
		}
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		Screen.orientation = ScreenOrientation.AutoRotation;
		
		// Fades the scene back in after the request finishes.
		clFade.BeginFadeIn ();
	}
	
	/// <summary>
	/// Sets scene texts, the list texture and the request texts for one of two looked-up language
	/// values. Any other value leaves the scene's texts and the field defaults. The parameter hides
	/// the field of the same name, so the comparisons use the argument.
	/// </summary>
	private void ApplyLanguage(string language) {
		bool isSpanish = language == ResourceStringProvider.LookupString(15069);

		if (isSpanish) {
			GameObject.Find(ResourceStringProvider.LookupString(11167)).guiText.text = ResourceStringProvider.LookupString(11142);
			GameObject.Find(ResourceStringProvider.LookupString(12383)).guiText.text = ResourceStringProvider.LookupString(11262);
			GameObject.Find(ResourceStringProvider.LookupString(11228)).guiText.text = ResourceStringProvider.LookupString(11202);
			GameObject.Find(ResourceStringProvider.LookupString(11094)).guiText.text = ResourceStringProvider.LookupString(11103);
			GameObject.Find(ResourceStringProvider.LookupString(11005)).GetComponent<TextMesh>().text = ResourceStringProvider.LookupString(10976);
			GameObject.Find(ResourceStringProvider.LookupString(13268)).guiText.text = ResourceStringProvider.LookupString(13137);
	
			GameObject.Find(ResourceStringProvider.LookupString(10964)).guiText.text = ResourceStringProvider.LookupString(10970);
	
			GameObject.Find(ResourceStringProvider.LookupString(10790)).guiText.text = ResourceStringProvider.LookupString(10798);
			GameObject.Find(ResourceStringProvider.LookupString(10774)).guiText.text = ResourceStringProvider.LookupString(10782);
			GameObject.Find(ResourceStringProvider.LookupString(10758)).guiText.text = ResourceStringProvider.LookupString(10763);
			GameObject.Find(ResourceStringProvider.LookupString(12296)).guiTexture.texture = listaES;
			
			FBconvida = ResourceStringProvider.LookupString(10545);
			FBconvidaTit = ResourceStringProvider.LookupString(10526);
			
			GameObject.Find(ResourceStringProvider.LookupString(10511)).GetComponent<UnityEngine.UI.Text>().text = ResourceStringProvider.LookupString(13074);
			GameObject.Find(ResourceStringProvider.LookupString(10608)).GetComponent<UnityEngine.UI.Text>().text = "Cargando...";

			GameObject.Find(ResourceStringProvider.LookupString(10593)).GetComponent<UnityEngine.UI.Text>().text = ResourceStringProvider.LookupString(10583);
			GameObject.Find(ResourceStringProvider.LookupString(10431)).GetComponent<UnityEngine.UI.Text>().text =  ResourceStringProvider.LookupString(10414);
			GameObject.Find(ResourceStringProvider.LookupString(10399)).guiText.text = ResourceStringProvider.LookupString(10372);
		} else if (language == ResourceStringProvider.LookupString(15284)) {
			GameObject.Find(ResourceStringProvider.LookupString(11167)).guiText.text = ResourceStringProvider.LookupString(10460);
			GameObject.Find(ResourceStringProvider.LookupString(12383)).guiText.text = ResourceStringProvider.LookupString(10442);
			
			GameObject.Find(ResourceStringProvider.LookupString(11228)).guiText.text = ResourceStringProvider.LookupString(10286);
			GameObject.Find(ResourceStringProvider.LookupString(11094)).guiText.text = ResourceStringProvider.LookupString(10307);
			GameObject.Find(ResourceStringProvider.LookupString(11005)).GetComponent<TextMesh>().text = ResourceStringProvider.LookupString(10210);
			GameObject.Find(ResourceStringProvider.LookupString(13268)).guiText.text = ResourceStringProvider.LookupString(12941);
	
			GameObject.Find(ResourceStringProvider.LookupString(10964)).guiText.text = ResourceStringProvider.LookupString(10198);
			
			GameObject.Find(ResourceStringProvider.LookupString(10790)).guiText.text = ResourceStringProvider.LookupString(10185);
			GameObject.Find(ResourceStringProvider.LookupString(10774)).guiText.text = ResourceStringProvider.LookupString(10036);
			GameObject.Find(ResourceStringProvider.LookupString(10758)).guiText.text = ResourceStringProvider.LookupString(10047);
			GameObject.Find(ResourceStringProvider.LookupString(12296)).guiTexture.texture = listaEN;
			
			FBconvida = ResourceStringProvider.LookupString(9867);
			FBconvidaTit = ResourceStringProvider.LookupString(9937);
			
			GameObject.Find(ResourceStringProvider.LookupString(10511)).GetComponent<UnityEngine.UI.Text>().text = ResourceStringProvider.LookupString(13133);
			GameObject.Find(ResourceStringProvider.LookupString(10608)).GetComponent<UnityEngine.UI.Text>().text = "Loading...";

			GameObject.Find(ResourceStringProvider.LookupString(10593)).GetComponent<UnityEngine.UI.Text>().text = ResourceStringProvider.LookupString(9922);
			GameObject.Find(ResourceStringProvider.LookupString(10431)).GetComponent<UnityEngine.UI.Text>().text =  ResourceStringProvider.LookupString(9763);
			GameObject.Find(ResourceStringProvider.LookupString(10399)).guiText.text = ResourceStringProvider.LookupString(9748);
		}
	}
}
