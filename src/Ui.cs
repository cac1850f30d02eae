/*
 * Runs the game's menu layer by opening and closing panels, mostly by restarting named DOTween
 * tweens and toggling GameObjects, while game state lives in static Constants fields such as
 * status, gameType and the custom-game settings. Menu actions call into MainScript for game logic,
 * into photonScript for multiplayer rooms, and into the IAP manager and ad scripts for purchases
 * and ads. The shop is built from four free pack rows already under ShopContent plus one row per
 * paid store product, and a row's child index doubles as its index into Constants.pegPacks. Ads,
 * music, sound and multiplayer names persist through PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

/// <summary>
/// Its public methods are entry points that UI events or other scripts call; nearly all of them
/// read or write the shared static state in Constants instead of fields on this object.
/// </summary>
public class Ui : MonoBehaviour {
	/// <summary>
	/// Not assigned anywhere in this class, so it holds 0 and SetCanvasPosition puts the status bar
	/// at the top edge when ads are off.
	/// </summary>
	private float screenTopYNoAds;
	/// <summary>
	/// Anchored Y for the status bar while ads can show: 70 units lower than the no-ads position.
	/// </summary>
	private float screenTopYAds = -70;

	public GameObject PausePanel, RulesPanel, GameOverPanel, CustomPanel, MainMenuPanel, CluePanel, DebugPanel, ShopPanel, RoomReadyPanel, MultiplayerPanel, DarkenPanel, SuccessPanel, InGameMenu;
	public GameObject ShopContent;
	public GameObject BackgroundPickerItems, BackgroundPickerItems2;
	public GameObject ButtonMusicOn, ButtonMusicOff, ButtonMusicOnPause, ButtonMusicOffPause;
	public GameObject ButtonSoundOn, ButtonSoundOff, ButtonSoundOnPause, ButtonSoundOffPause;
	public GameObject ButtonCheck;
	public GameObject ButtonBuyNoAds,ButtonRestorePurchases;
	public GameObject ButtonPlayAgain, ButtonMainMenu;
	public Kivo MainScript;
	public PhotonInterface photonScript;
	public UnityAdsScript unityAdsScript;
	public GameObject UIStatus;
	public GameObject UIAdsBanner,UITapToContinue,UIConnecting;
	public Text UIVersion;
	public TMP_Text UIWins, UILosses, UIClues;
	public TMP_Text UIYouHaveClues;
	public TMP_Text TimerTime;
	public GameObject UIResult;
	public GameObject UIShareTime;
	public TMP_Text UISuccessMessage;
	public GameObject UIShareResult;
	/// <summary>
	/// Paid pack products in store order, filled by RetrieveProductsFromStore, which appends
	/// without clearing; packs[i] is shown in shop row i + 4 and maps to Constants.pegPacks[i + 4].
	/// </summary>
	public List<Product> packs = new List<Product>();
	public GameObject PackBuyPanel;
	//setting up slider - start//
	public Slider PegsSlider, SocketsSlider;
	public GameObject PegPrefab, SocketPrefab;

	//The players
	public int playersInRoomQty;
	/// <summary>
	/// Counts taps on the debug trigger. It is reset in Awake and on every OpenMainMenu, so the
	/// seventh tap since the main menu last opened shows the debug panel and later taps do not
	/// reopen it.
	/// </summary>
	private int CounterToOpenDebugMenu;

	/// <summary>
	/// Resources folder names for paid pack thumbnails, indexed by paid-pack position: packs[i]
	/// gets the first sprite in pegPackNames[i], so this array needs at least as many entries as
	/// packs.
	/// </summary>
	private string[] pegPackNames = new string[]{"PackEmoji1","PackEmoji2","PackAnimalFaces1","PackAnimals1","PackSea1","PackBugs1","PackFruit1","PackVeg1","PackFlowers1","PackTransport1","PackTransport2"};

	private void Awake() {
		CounterToOpenDebugMenu = 0;
	}
	// Use this for initialization
	void Start () {
		// Initialised before any DOTween.Restart call by tween id in this class.
		DOTween.Init();

		// These panels are later shown and hidden only through named tweens (ShowGameOver,
		// ShowPause, ShowClueMenu, ShowShop), not SetActive, so they are switched on once here;
		// the rules panel uses SetActive in OpenRules and CloseRules instead.
		GameOverPanel.SetActive(true); 
		PausePanel.SetActive(true); 
		RulesPanel.SetActive(false); 
		CluePanel.SetActive(true); 
		ShopPanel.SetActive(true); 

		print(Application.platform);
	}

	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Called from CloseAllPanelsAndGoToNewGame before each new game, so buying no-ads during play
	/// moves the status bar from the next game on.
	/// </summary>
	public void SetCanvasPosition() {
		if (Constants.NoAds || Constants.testSwitchAllAdsOff) {
			UIStatus.GetComponent<RectTransform>().anchoredPosition = new Vector3(0,screenTopYNoAds,0);
		} else {
			UIStatus.GetComponent<RectTransform>().anchoredPosition = new Vector3(0,screenTopYAds,0);
		}
			
	}

	/// <summary>
	/// Usable from any state: it shows the bottom banner, leaves a multiplayer room and resets
	/// gameType to solo, hides the game-over panel, refreshes the stats and clears the board
	/// objects.
	/// </summary>
	public void OpenMainMenu() {
		unityAdsScript.ShowBannerAdBottom ();//always shows banner ad at bottom when in main menu
		UIAdsBanner.SetActive(false);//hide online ads banner
		// mainMenuOpen marks the main menu; leaving a room only applies to multiplayer games, gameType
		// 1.
		Constants.status = Constants.mainMenuOpen;
		if (Constants.gameType == 1) {
			photonScript.LeaveRoom();
			Constants.gameType = 0;
		}
		// HideGameOver is restarted whether or not the game-over panel is currently shown.
		DOTween.Restart("HideGameOver");
		InGameMenu.SetActive(false);
		ButtonCheck.SetActive(false);
		SuccessPanel.SetActive(false);
		MainMenuPanel.SetActive(true);
		CounterToOpenDebugMenu = 0;
		DisplayVersion();
		// Stats are read from MainScript each time the menu opens, so they reflect the game that
		// just ended.
		UIWins.text = "Wins: "+MainScript.GetWins();
		UILosses.text = "Losses: "+MainScript.GetLosses();
		UIClues.text = "Clues: "+MainScript.GetClues();

		// Board clean-up runs after the panels switch; the Peg and Socket removal methods are
		// reached through the components on the prefab references.
		PegPrefab.GetComponent<Peg> ().RemoveSolutionPegs ();
		SocketPrefab.GetComponent<Socket> ().RemoveSolutionSockets ();
		SocketPrefab.GetComponent<Socket> ().RemoveSockets ();
		PegPrefab.GetComponent<Peg> ().RemovePlayerPegs ();
		PegPrefab.GetComponent<Peg> ().RemoveDroppedPegs ();
		PegPrefab.GetComponent<Peg> ().RemoveVerdicts ();
	}
	public void CloseMainMenu() {
		MainMenuPanel.SetActive(false);
	}

	private void DisplayVersion() {
		// Appends ".1" when no-ads is owned and ".0" otherwise; for a Version of "2.3" with no-ads
		// the label reads "2.3.1".
		UIVersion.text = Constants.Version+"."+(Constants.NoAds?1:0);
	}
		
	/// <summary>
	/// Waits one second, then clears the main menu animator's FadeIn flag.
	/// </summary>
	IEnumerator StopMainMenuFadeIn()
	{
		yield return new WaitForSeconds(1);
		MainMenuPanel.GetComponent<Animator>().SetBool("FadeIn",false);
	}

	public void OpenPause() {
		// reviewingHints sends back-press straight to the main menu; pause only opens from playing,
		// which it moves to paused.
		if (Constants.status == Constants.reviewingHints) { //backpressed while sidescreen completez
			OpenMainMenu();
			return;
		}
		// From any other status, such as paused or menuOpen, this call does nothing.
		if (Constants.status == Constants.playing) {
			Constants.status = Constants.paused;
			DOTween.Restart("ShowPause");
			print("Show");
		}
	}
	public void ClosePause() {
		// Sets playing unconditionally; QuitLevel relies on this to leave the paused state before
		// MainScript.QuitLevel runs.
		Constants.status = Constants.playing;
		print("ClosePause");
		DOTween.Restart("HidePause");
	}
	public void FadePause() {
		DOTween.Restart("FadePause");
	}

	public void OpenCompletedLevel(string title, string message) {
		// ClosePlayAgain also deactivates SuccessPanel, which the next line switches back on, so
		// the net effect is hiding the play-again and main-menu buttons while the message shows.
		ClosePlayAgain();
		SuccessPanel.SetActive(true);
		UISuccessMessage.text = title;
		//dynamic level success title e.g. 'Emoji' etc

		SuccessPanel.transform.Find("GameMode").gameObject.GetComponent<TextMeshProUGUI>().text = "";
		//dynamic level success message details
		UIResult.GetComponent<TextMeshProUGUI>().text = message;
		UIResult.SetActive(true);
		DOTween.Restart("ShowSuccessMessage");
	}
	/// <summary>
	/// Reveals the end-of-game buttons and the share option without changing SuccessPanel.
	/// </summary>
	public void OpenPlayAgain() {
		ButtonPlayAgain.SetActive(true);
		ButtonMainMenu.SetActive(true);
		UIShareResult.SetActive(true);
	}
	public void ClosePlayAgain() {
		ButtonPlayAgain.SetActive(false);
		ButtonMainMenu.SetActive(false);
		SuccessPanel.SetActive(false);
	}

	public void TappedToContinue() {
		print ("TappedToContinue");
		//close any prior overlays - in case we create new ones
		UITapToContinue.SetActive(false);
		UIResult.SetActive(false);
		UIShareTime.SetActive(false);
		//or if solo go back to 'new game completed' screen
		Constants.status = Constants.menuOpen;
		if (Constants.gameType == 0) {
			OpenGameOver ();
		} else {
			OpenMainMenu ();
		}
	}

	public void OpenGameOver() {
		DOTween.Restart("ShowGameOver");
		print("OpenGameOver");
	}
	public void CloseGameOver() {
		print("CloseGameOver");
		DOTween.Restart("HideGameOver");
	}
	public void AwardReward(bool completed, string advertiser) {
		// Only logs the ad outcome; nothing is granted in this method.
		print("AwardReward");
		Debug.Log("Closed rewarded from: "+advertiser+" -> Completed "+completed);
	}
	public void InterstitialClosed() {
		print("InterstitialClosed");
	}
	public void OpenRules() {
		print("openrules");
		RulesPanel.SetActive(true);
	}
	public void CloseRules() {
		RulesPanel.SetActive(false);
	}
	public void QuitLevel() {
		// ClosePause runs first so status is playing again and the pause panel hides before
		// MainScript ends the level.
		ClosePause();
		MainScript.QuitLevel();
	}
	public void TellFriends() {
		print("tell friends");
	}
	public void ReviewHints() {
		CloseGameOver();
		MainScript.ReviewHints();
	}

	public void BuyNoAds() {
		print("BuyNoAds");
		// The test switch picks the consumable no-ads purchase instead of the normal one.
		if (Constants.testNoAdsConsumable) {
			MainScript.iapManager.BuyNoAdsConsumable();
		} else {
			MainScript.iapManager.BuyNoAds();
		}
	}

	public void SetAdsOff() {
		// With the test switch on, nothing changes and no-ads stays off.
		if (!Constants.testResetNoAdsToFalse) {
			PlayerPrefs.SetInt("NoAds",1);
			// Saved at once so the flag survives a crash or kill before Unity's own save on quit.
			PlayerPrefs.Save();
			Constants.NoAds = true;
			Advertisements.Instance.RemoveAds(true);
			DisplayVersion();
			// Uses Unity's object truth test, which is false for an unassigned or destroyed
			// button.
			if (ButtonBuyNoAds) {
				ButtonBuyNoAds.SetActive(false);
			}
			print("SetAdsOff");
		} else {
			print("Constants.testResetNoAdsToFalse is true");
		}
	}

	/// <summary>
	/// Reverses SetAdsOff in full; reached from the debug menu through DebugSetAdsOn.
	/// </summary>
	public void SetAdsOn() {
		PlayerPrefs.SetInt("NoAds",0);
		PlayerPrefs.Save();
		Constants.NoAds = false;
		Advertisements.Instance.RemoveAds(false);
		DisplayVersion();
		if (ButtonBuyNoAds) {
			ButtonBuyNoAds.SetActive(true);
		}
		print("SetAdsOn");
	}

	public void PlayAgain() {
		if (Constants.gameType == 1) {
			TryAnotherMultiplayerGame ();
		} else {
			// The skill label is rebuilt from the current custom settings before each solo replay.
			SetSkillLevel();
			ClosePlayAgain();
			MainScript.NewGame();
		}

	}
	public void NewGameCustom() {
		SetSkillLevel();
		print("play custom"+Constants.skillLevel);
		CloseCustom();
		CloseAllPanelsAndGoToNewGame();
	}
	/// <summary>
	/// Order: close every menu panel, place the status bar for the current ads state, show the
	/// in-game menu, hide the banner only while ads are on, then start the game in MainScript.
	/// </summary>
	private void CloseAllPanelsAndGoToNewGame() {
		CloseRules();
		CloseCustom ();
		CloseMainMenu ();
		SetCanvasPosition ();
		InGameMenu.SetActive (true);
		SuccessPanel.SetActive (false);
		if (!Constants.NoAds) {
			unityAdsScript.HideBannerAd();
		}
		MainScript.NewGame ();
	}

	public void OpenCustom() {
		// Pushes the stored Constants values into the toggles and sliders before showing the menu;
		// each setter also runs the duplicates check, so an inconsistent stored mix is corrected
		// here.
		SetAllowDuplicates(Constants.AllowDuplicates);
		SetAllowEmpties(Constants.AllowEmpties);
		PegsSlider.value = Constants.NumberOfPegs;
		SetNumberOfPegs();
		SocketsSlider.value = Constants.NumberOfSockets;
		SetNumberOfSockets();
		DOTween.Restart("ShowPlayMenu");
		DarkenPanel.SetActive(true);
		// Darkens the background to 75% opacity over one second.
		DarkenPanel.GetComponent<Image>().DOFade(0.75f,1);
	}
	public void CloseCustom() {
		print("CloseCustom");
		DOTween.Restart("HidePlayMenu");
		// The panel is deactivated only once the fade reaches zero, so the fade out stays visible.
		DarkenPanel.GetComponent<Image>().DOFade(0.0f,1).OnComplete(()=> {
			DarkenPanel.SetActive(false);		
		});
	}
	private void SetAllowDuplicates(bool duplicates) {
		// GameObject.Find only returns active objects, so the custom panel must already be active
		// when this runs.
		GameObject.Find("ToggleDuplicates").GetComponent<Toggle>().isOn = duplicates;
		ToggleAllowDuplicates(duplicates);
	}
	public void ToggleAllowDuplicates(bool duplicates) {
		Constants.AllowDuplicates = duplicates;
		//if sockets are more than pegs - this isn't going to work
		if (duplicates == false && Constants.NumberOfSockets > Constants.NumberOfPegs) {
			SocketsSlider.value = PegsSlider.value;
			SetNumberOfSockets ();
		}
	}
	private void SetAllowEmpties(bool empties) {
		GameObject.Find("ToggleEmpties").GetComponent<Toggle>().isOn = empties;
		ToggleAllowEmpties(empties);
	}
	public void ToggleAllowEmpties(bool empties) {
		Constants.AllowEmpties = empties;
	}

	//slider for pegs//
	public void SetNumberOfPegs()
	{
		// The slider value is cast to int; the number label is the "Text" sibling under the
		// slider's parent.
		Constants.NumberOfPegs = (int)PegsSlider.value;
		PegsSlider.transform.parent.Find("Text").gameObject.GetComponent<TextMeshProUGUI>().SetText(Constants.NumberOfPegs.ToString());
		//if sockets are more than pegs - and duplicates not allowed - this isn't going to work so switch duplicates on
		if (Constants.AllowDuplicates == false && Constants.NumberOfSockets > Constants.NumberOfPegs) {
			SetAllowDuplicates (true);
		}
	}
	//slider for sockets//
	public void SetNumberOfSockets()
	{
		// Same rule as SetNumberOfPegs: raising sockets above pegs with duplicates off turns
		// duplicates on rather than capping the slider.
		Constants.NumberOfSockets = (int)SocketsSlider.value;
		SocketsSlider.transform.parent.Find("Text").gameObject.GetComponent<TextMeshProUGUI>().SetText(Constants.NumberOfSockets.ToString());
		//if sockets are more than pegs - and duplicates not allowed - this isn't going to work so switch duplicates on
		if (Constants.AllowDuplicates == false && Constants.NumberOfSockets > Constants.NumberOfPegs) {
			SetAllowDuplicates (true);
		}
	}
	//share the time
	public void ShareTime() {
		print("OpenShareMenu");
		// Both overlays are hidden before the capture so they are not in the screenshot;
		// NativeScreenShot shows them again afterwards.
		UIShareTime.SetActive(false);
		UITapToContinue.SetActive(false);
		StartCoroutine(TakeSSAndShareTime());
	}
	IEnumerator TakeSSAndShareTime() {
		// Screen pixels can only be read after rendering finishes, which WaitForEndOfFrame waits
		// for.
		yield return new WaitForEndOfFrame();
		NativeScreenShot();
	}
	void NativeScreenShot() {
		// A full-screen RGB24 texture without mipmaps that receives the screen read.
		Texture2D screenImage = new Texture2D(Screen.width, Screen.height,TextureFormat.RGB24,false);
		//Get Image from screen
		screenImage.ReadPixels(new Rect(0,0,Screen.width,Screen.height),0,0);
		screenImage.Apply();
		//Convert to png
		byte[] imageBytes = screenImage.EncodeToPNG();
		//Save image to file
		string filePath = Path.Combine(Application.temporaryCachePath, "kivocoloursss.png");
		// The same file name in the temporary cache is overwritten on each share.
		File.WriteAllBytes(filePath, imageBytes);
		// The texture is freed once its PNG bytes are on disk.
		Destroy(screenImage);

		// Assumes the timer text starts as "MM:SS": characters 0-1 are minutes and 3-4 are
		// seconds, so "03:07" gives 3 and 7.
		int min = Convert.ToInt32(TimerTime.text.Substring(0,2));
		int sec = Convert.ToInt32(TimerTime.text.Substring(3,2));
		string message = "Cracked the code in "+min+" minutes and "+sec+" seconds in Kivo Colours ";
		message = message + "\nhttp://elvevel.com/kivocolours";
		message = message + " - can you beat that?";


		new NativeShare().AddFile(filePath)
				.SetSubject( "Kivo Colours" ).SetText(message)
				.Share();

		//Share using native API
		UIShareTime.SetActive(true);
		// The overlays come back once Share returns.
		UITapToContinue.SetActive(true);
	}

	public void SetMusicOn() {
		print ("SetMusicOn");
		ButtonMusicOff.SetActive(false);
		ButtonMusicOn.SetActive(true);
		MainScript.musicAudioSource.Play();
		// Unlike the ads setting, no PlayerPrefs.Save here, so the value is written when Unity
		// next saves prefs.
		PlayerPrefs.SetInt("MusicOn",1);
	}
	public void SetMusicOff() {
		print ("SetMusicOff");
		ButtonMusicOff.SetActive(true);
		ButtonMusicOn.SetActive(false);
		// Pause keeps the playback position, so SetMusicOn resumes where the music stopped.
		MainScript.musicAudioSource.Pause();
		PlayerPrefs.SetInt("MusicOn",0);
	}
	public void SetSoundOn() {
		print ("SetSoundOn");
		ButtonSoundOff.SetActive(false);
		ButtonSoundOn.SetActive(true);
		// Sound is stored as an int flag, 1 for on and 0 for off, both in Constants and in
		// PlayerPrefs.
		Constants.soundOn = 1;
		PlayerPrefs.SetInt("SoundOn",1);
	}
	public void SetSoundOff() {
		print ("SetSoundOff");
		ButtonSoundOff.SetActive(true);
		ButtonSoundOn.SetActive(false);
		Constants.soundOn = 0;
		PlayerPrefs.SetInt("SoundOn",0);
	}
	public void ClickDebugMenu() {
		CounterToOpenDebugMenu++;
		// Equality means only the seventh tap opens the panel; the counter keeps rising
		// afterwards.
		if (CounterToOpenDebugMenu == 7) {
			OpenDebugMenu();
		}
	}
	public void OpenDebugMenu() {
		DebugPanel.SetActive(true);
	}
	public void CloseDebugMenu() {
		DebugPanel.SetActive(false);
	}
	public void DebugSetAdsOn() {
		SetAdsOn();
	}
	public void DebugSetAdsOff() {
		SetAdsOff();
	}
	public void RateApp() {
		// iPhone builds open the iOS store page; every other platform, the editor included, opens
		// the Android store page.
		if(Application.platform == RuntimePlatform.IPhonePlayer) {
			Application.OpenURL("https://itunes.apple.com/us/app/kivocolours/id1452822025?mt=8");
		} else {
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.mibenia.kivocolours");
		}
	}
	public void ClickedVideoAd() {
		print("clicked video ad - open Letter Pressure");
		//opens the link//
		if(Application.platform == RuntimePlatform.IPhonePlayer) {
			Application.OpenURL("https://itunes.apple.com/us/app/letter-pressure/id1457972461?ls=1&mt=8");
		} else {
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.mibenia.letterpressure");
		}
	}
	public void OpenClueMenu() { //open indiv peg-clue
		// The clue menu only opens from playing and also moves it to paused, so pause and clue menus
		// can't both be opened.
		if (Constants.status == Constants.playing) {
			print("OpenClueMenu");
            Constants.status = Constants.paused;
			// The clue count text is refreshed before the tween shows the panel.
			RetrieveAndDisplayCluesInPanel();
			DOTween.Restart("ShowClueMenu");
			print("ShowClue");
		}
	}
	public void RetrieveAndDisplayCluesInPanel() {
		int cluesLeft = MainScript.GetClues();
		// Pluralises by count: 1 gives "You have 1 clue left", 0 or 2 give "You have 0 clues left"
		// and "You have 2 clues left".
		this.UIYouHaveClues.text = "You have "+cluesLeft+" clue";
		if (cluesLeft != 1) {
			this.UIYouHaveClues.text = this.UIYouHaveClues.text+ "s";
		}
		this.UIYouHaveClues.text =this.UIYouHaveClues.text+ " left";
	}
	public void CloseClueMenu() {
		// Sets playing unconditionally, the counterpart of OpenClueMenu's move to paused.
		Constants.status = Constants.playing;
		print("CloseClue");
		DOTween.Restart("HideClueMenu");
	}
	public void UseClue() {
		print("Use clue");
		// With no clues left the clue menu opens instead of a clue being given; that only happens
		// while status is playing.
		if (MainScript.GetClues() < 1) {
			OpenClueMenu ();
		} else {
			MainScript.GiveClue();
		}
	}
	public void GetFreeClue() {
		print("free clue");
		MainScript.unityAdsScript.ShowRewardedVideoAd();
		// The text is refreshed right after the ad call returns.
		RetrieveAndDisplayCluesInPanel();
	}
	public void BuyClues100() {
		print("Buy Clues 100");
		MainScript.iapManager.Buy100Clues();
	}
	public void BuyClues500() {
		print("Buy Clues 500");
		MainScript.iapManager.Buy500Clues();
	}
	public void BuyClues1000() {
		print("Buy Clues 1000");
		MainScript.iapManager.Buy1000Clues();
	}
	public void BuyAllPacks() {
		// Rows at 4 and up in ShopContent must line up with the same indexes in
		// Constants.pegPacks. Each paid row is styled as the selected pack and its prices cleared,
		// and on every pass SetOwnPegPack is called for each paid pack.
		for (int i = 4; i < Constants.pegPacks.Count;i++) {//get just the paid packs - there must be 4 free packs at the start
			print ("BuyingPegPack "+Constants.pegPacks[i]);
			print (ShopContent);
			print (ShopContent.transform.GetChild(i));
			Transform button = ShopContent.transform.GetChild (i).Find("TextPanel");
			// Rows without a TextPanel child are skipped.
			if (button) {
				Transform buttonBuy = button.Find ("ButtonBuyPack");
				SetSelected (buttonBuy, "Selected");
				buttonBuy.Find ("ActionSaved").GetComponent<TMP_Text> ().text = "Select";
				SetPrice (buttonBuy, "");
				SetNormalPrice (buttonBuy, "");
			}
			for (int j = 4; j < Constants.pegPacks.Count;j++) { 
				MainScript.SetOwnPegPack(Constants.pegPacks[j]);
			}
		}

	}
	public void RestorePurchases() {
		MainScript.iapManager.RestorePurchases();
	}
	//show the shop
	public void OpenShop() {
		print("ads:"+Constants.NoAds);
		if (Constants.NoAds) {
			ButtonBuyNoAds.SetActive(false);
		}
		print(Application.platform);
		if(Application.platform == RuntimePlatform.IPhonePlayer) {
			ButtonRestorePurchases.SetActive(true);
		} else {
			ButtonRestorePurchases.SetActive(false);
		}
		DarkenPanel.SetActive(true);
		DarkenPanel.GetComponent<Image>().DOFade(0.75f,1);
		DOTween.Restart("ShowShop");
		ChangeBackground(Constants.background);
	}
	public void CloseShop() {
		DOTween.Restart("HideShop");
		DarkenPanel.GetComponent<Image>().DOFade(0.0f,1).OnComplete(()=> {
			DarkenPanel.SetActive(false);
		});
	}
	public void RetrieveProductsFromStore() {
		print("RetrieveProductsFromStore");
		var products = MainScript.iapManager.RetrieveAllProducts ();
		foreach (Product p in products.all) {
			// A length above 7 guarantees the 8-character Substring is in range. Ids starting with
			// "pack" but not "packfree" are kept: "packsea1" is added, while "packfree1" and ids
			// not starting with "pack" are not.
			if (p.definition.id.Length > 7) {
				if (p.definition.id.Substring (0, 4) == "pack" && p.definition.id.Substring (0, 8) != "packfree") {
					packs.Add (p);
				}
			}
		}
		print(packs.Count);
	}
	//populate the shop with the current available
	public void PopulateShop() {
		print("PopulateShop");
		Vector3 moveDownVector = new Vector3 (0, 00, 0);
		print(ShopContent.transform.childCount + " "+4);
		//put in the amended packs list if packs.
		if (ShopContent.transform.childCount == 4) {//4 free packs are initialised in Kivo.cs
			RetrieveProductsFromStore ();//if not empty this will fail as duplicates occur
			//this is the menu of available packs
			for (int i = 0; i < 4; i++) {
				if (Constants.currentPegPack == Constants.pegPacks[i]) {
					
					SetPackSelected(ShopContent.transform.GetChild (i).Find("TextPanel").Find("ButtonBuyPack"));
				}
			}
			// Runs before any paid row is created, so only the four free rows get the FREE label.
			SetFreePrices ();
			for (int i = 0; i < packs.Count; i++) {//is the number of paid packs downloaded from the store
				//load prefab and set the image inside the prefab

				//position 
				GameObject newButton = Instantiate (PackBuyPanel, moveDownVector, Quaternion.identity, ShopContent.transform);
				Transform buttonParent = newButton.transform.Find ("TextPanel");
				Transform buttonBuy = buttonParent.Find ("ButtonBuyPack");

				Sprite[] thumbnails = Resources.LoadAll<Sprite>(pegPackNames[i]);
				newButton.transform.Find ("Image").GetComponent<Image> ().sprite = thumbnails [0];
				var text = packs [i].definition.id;
				buttonParent.Find ("Id").GetComponent<TMP_Text> ().text = text;
				//get rid of last char (is a space)
				string words = packs [i].metadata.localizedTitle.Split ('(') [0];
				words = words.Substring(0, words.Length - 1);
				// Copied to a fresh local so each listener captures its own value; capturing the
				// loop variable would give every listener the loop's final value.
				int index = i + 4;//4 free packs are initialised before this
				buttonBuy.GetComponent<Button> ().onClick.AddListener (() => SelectOrBuyPegPack (index));//i + 4 is added as there are 4 free packs
				// Owned packs show "Select" with no price; others save their label, show
				// "Purchase" and the store's localized price.
				if (MainScript.iapManager.Bought (packs [i].definition.id)) {
					SetPackBought (buttonBuy);
				} else {
					SetSelectedStart (buttonBuy, "Purchase");
					SetPrice (buttonBuy, packs [i].metadata.localizedPriceString);
				}
				// Requires Constants.pegPacks[i + 4] to be the same pack as packs[i].
				if (Constants.currentPegPack == Constants.pegPacks[i + 4]) {//is 4 for the 4 free packs

					SetPackSelected(buttonBuy);
				}
			}
		}
	}
	//set UI for the shop//
	private void SetPrice(Transform button,string price) {
		// Each buy button has PackPrice, NormalPrice, Action and ActionSaved children: Action is
		// the visible label and ActionSaved the label to restore when another row becomes
		// selected.
		button.Find ("PackPrice").GetComponent<TMP_Text> ().text = price;
	}
	private void SetNormalPrice(Transform button,string price) {
		button.Find ("NormalPrice").GetComponent<TMP_Text>().text = price;
	}
	private void SetAction(Transform button,string action) {
		button.Find ("Action").GetComponent<TMP_Text>().text = action;
	}
	private string GetAction(Transform button) {
		return button.Find ("ActionSaved").GetComponent<TMP_Text>().text;
	}
	private void SetSelectedStart(Transform button, string text) {
		// Like SetSelected but without resetting other rows, used while rows are first built.
		button.Find ("ActionSaved").GetComponent<TMP_Text> ().text = button.Find ("Action").GetComponent<TMP_Text> ().text;
		button.Find ("Action").GetComponent<TMP_Text> ().text = text;
	}
	private void SetSelected(Transform button, string text) {
		print ("action " + button.Find ("Action").GetComponent<TMP_Text> ().text);
		print (button.Find ("ActionSaved").GetComponent<TMP_Text> ().text);
		print (text);
		// Saving before ResetUnselected makes the reset a no-op for this row. Example: row A shows
		// "Selected" with "Select" saved; selecting B restores A to "Select", then B's label
		// becomes "Selected".
		button.Find ("ActionSaved").GetComponent<TMP_Text> ().text = button.Find ("Action").GetComponent<TMP_Text> ().text;		ResetUnselected ();
		button.Find ("Action").GetComponent<TMP_Text> ().text = text;
	}
	private void ResetUnselected() {
		// Every row, free and paid, gets its visible label back from ActionSaved.
		for (int i = 0; i < ShopContent.transform.childCount; i++) {
			Transform button = ShopContent.transform.GetChild (i).Find("TextPanel").Find ("ButtonBuyPack");
			SetAction (button, GetAction(button));
		}
	}
	private void SetFreePrices() {
		// Labels every row currently under ShopContent.
		for (int i = 0; i < ShopContent.transform.childCount; i++) {
			Transform button = ShopContent.transform.GetChild (i).Find("TextPanel").Find ("ButtonBuyPack");
			SetPrice (button,"FREE");
			SetNormalPrice (button,"");
		}
	}
	private string GetPackId(int i) {
		// The pack id is read from the row's hidden Id label.
		return ShopContent.transform.GetChild (i).Find("TextPanel").Find ("Id").GetComponent<TMP_Text>().text;
	}
	private int GetIndexInIAPpacks(string packId) {
		// Linear search by product id; returns -1 when no product matches.
		int index = -1;
		print(packs.Count);
		for (int i = 0; i < packs.Count; i++) {
			if (packs[i].definition.id==packId) {
				index = i;
				break;
			}
		}
		print (index);
		return index;
	}
	public void SelectOrBuyPegPack(int i) {//i is the index in the shop packs panel
		Transform button = ShopContent.transform.GetChild (i).Find("TextPanel").Find ("ButtonBuyPack");
		// A row already showing "Selected" is the current pack, so nothing happens.
		if (button.Find ("Action").GetComponent<TMP_Text>().text == "Selected") {
			return;
		}
		string packId = GetPackId (i);//buy pack button at this row in the panel stores an id
		//look through IAPManager products to get product that has a more complex structure - on Unity IAP
		if (packId.Substring (0, 8) == "packfree") {
			print ("select FREE -" + packId);
			Constants.currentPegPack = packId;
			SetSelected (button, "Selected");
			MainScript.SetOwnPegPack (Constants.currentPegPack);
		} else {
			print ("buy or use paid pack");
			int packIndex = GetIndexInIAPpacks (packId);
			print ("--"+packId+" "+PlayerPrefs.GetInt (packId));
			// PlayerPrefs.GetInt returns 0 for a missing key, so a pack with no receipt and no
			// saved flag goes to purchase.
			if (packs [packIndex].hasReceipt || PlayerPrefs.GetInt(packId)==1) {
				SetPackSelected (ShopContent.transform.GetChild (i).Find ("TextPanel").Find ("ButtonBuyPack"));
				// Uses the shop row index i, not packIndex, since Constants.pegPacks includes the
				// four free packs.
				Constants.currentPegPack = Constants.pegPacks [i];
				print (Constants.currentPegPack);
				MainScript.SetOwnPegPack (Constants.currentPegPack);
			} else {
				MainScript.iapManager.BuyPegPack (packIndex);
			}
		}
	}
	public void BoughtPegPack(int i) {//i is just the index from the shop panel, and not directly attached with the packs query as the free packs also have a presence in the shop panel
		print("BoughtPegPack "+Constants.pegPacks[i]);
		Transform button = ShopContent.transform.GetChild (i).Find("TextPanel");
		if (button) {
			Transform buttonBuy = button.Find ("ButtonBuyPack");
			SetPackSelected (buttonBuy);
		}
		// Selecting the bought pack and recording ownership matches the owned branch of
		// SelectOrBuyPegPack.
		Constants.currentPegPack = Constants.pegPacks [i];
		MainScript.SetOwnPegPack (Constants.currentPegPack);
	}
	private void SetPackSelected(Transform button) {
		print ("SetPackSelected");
		SetSelected (button, "Selected");
		// ActionSaved is forced to "Select" so this row reverts to "Select", not "Purchase", when
		// another pack is chosen.
		button.Find ("ActionSaved").GetComponent<TMP_Text> ().text = "Select";
		SetPrice (button, "");
		SetNormalPrice (button, "");
	}
	private void SetPackBought(Transform button) {
		print ("SetPackBought");
		// Unlike SetPackSelected, other rows' labels are left as they are.
		SetAction (button, "Select");
		button.Find ("ActionSaved").GetComponent<TMP_Text> ().text = "Select";
		SetPrice (button, "");
		SetNormalPrice (button, "");
	}
	public void ChangeBackground(int background) {
		Constants.background = background;
		// Both pickers must hold at least backgroundsQty children; all ticks are cleared first so only the
		// chosen background shows one.
		for (int i=0;i<Constants.backgroundsQty;i++) {
			BackgroundPickerItems.transform.GetChild(i).GetComponentInChildren<TextMeshProUGUI>().text = "";
			BackgroundPickerItems2.transform.GetChild(i).GetComponentInChildren<TextMeshProUGUI>().text = "";
		}
		// Backgrounds are numbered from 1: background 3 marks child index 2 in both pickers.
		BackgroundPickerItems.transform.GetChild(background-1).GetComponentInChildren<TextMeshProUGUI>().text = "<sprite=14>";
		BackgroundPickerItems2.transform.GetChild(background-1).GetComponentInChildren<TextMeshProUGUI>().text = "<sprite=14>";
		//set the background for the game
		MainScript.SetBackground();
	}
	private void TryAnotherMultiplayerGame() {
		CloseGameOver();
		OpenMultiplayerMenu();
	}

	//JOINING A MULTIPLAYER GAME - start
	public void OpenMultiplayerMenu() {
		// Field values are restored from PlayerPrefs; the room name is also copied into Constants,
		// the player name is not.
		RoomReadyPanel.SetActive(false);
		UIConnecting.SetActive(false);
		if (PlayerPrefs.HasKey("MyName")) {
			GameObject.Find("InputMyName").GetComponent<InputField>().text = PlayerPrefs.GetString("MyName");
		}
		if (PlayerPrefs.HasKey("RoomName")) {
			GameObject.Find("InputRoomName").GetComponent<InputField>().text = PlayerPrefs.GetString("RoomName");
			Constants.roomName = PlayerPrefs.GetString("RoomName");
		}
		DOTween.Restart("MultiplayerOpen");
	}
	public void MoveCaretToRoomName() {
		print ("MoveCaretToRoomName");
		GameObject.Find("InputRoomName").GetComponent<InputField>().Select();
	}
	public void CloseMultiplayerMenu() {
		print ("CloseMultiplayerMenu");
		RoomReadyPanel.SetActive(false);
		UIConnecting.SetActive(true);
		// Skips the close tween when the panel's world Y is -100 or lower.
		if (MultiplayerPanel.transform.position.y > -100) {
			print ("tween multiplayer off");
			DOTween.Restart("MultiplayerClose");
		}
	}
	public void ConnectAndCreateRoom() {
		UIConnecting.SetActive(true);
		UIConnecting.GetComponentInChildren<loadingbar> ().isActive = true;
		// The typed text is read from the InputField's "Input" child Text and lower-cased, so
		// "Room" and "room" give the same name.
		string roomName = GameObject.Find ("InputRoomName").transform.Find("Input").GetComponent<Text> ().text.ToLower();
		string myName = GameObject.Find ("InputMyName").transform.Find("Input").GetComponent<Text> ().text.ToLower();
		// Names shorter than 3 characters stop the connect and take the connecting overlay down.
		if (roomName == "" || roomName.Length < 3) {
			UIConnecting.SetActive(false);
			return;
		}
		if (myName == "" || myName.Length < 3) {
			UIConnecting.SetActive(false);
			return;
		}
		// Both names are stored and saved only after passing the length checks.
		Constants.roomName = roomName;
		Constants.myName = myName;
		PlayerPrefs.SetString("RoomName",roomName);
		PlayerPrefs.SetString("MyName",myName);
		PlayerPrefs.Save();
		// joinedRoom stays false and the counter at zero until OnPlayerJoinedRoom runs.
		Constants.joinedRoom = false;
		playersInRoomQty = 0;
		photonScript.ConnectAndCreateRoom();
	}
	//pass details to facebook and share this room//
	public void InviteFriendsToRoom() {
		print (Constants.roomName);
		StartCoroutine(InviteFriendsToRoomAsync());
	}
	/// <summary>
	/// Blits the texture into a temporary linear render target and reads it back into a new
	/// readable texture, so EncodeToPNG works on a texture that isn't readable. The previous active
	/// render target is restored and the temporary one released; the caller owns the returned
	/// texture.
	/// </summary>
	public Texture2D DeCompress(Texture2D source) {
		RenderTexture renderTex = RenderTexture.GetTemporary(
			source.width,
			source.height,
			0,
			RenderTextureFormat.Default,
			RenderTextureReadWrite.Linear);
		Graphics.Blit(source, renderTex);
		RenderTexture previous = RenderTexture.active;
		RenderTexture.active = renderTex;
		Texture2D readableTexture = new Texture2D(source.width, source.height);
		readableTexture.ReadPixels(new Rect(0, 0, renderTex.width, renderTex.height), 0, 0);
		readableTexture.Apply();
		RenderTexture.active = previous;
		RenderTexture.ReleaseTemporary(renderTex);
		return readableTexture;
	}
	IEnumerator InviteFriendsToRoomAsync() {
		yield return new WaitForEndOfFrame();
		// The loaded asset is replaced in tex by the readable copy made next.
		Texture2D tex = Resources.Load<Texture2D>("Promo1");
		//THIS IS FOR iOS but also used for Android
		tex = DeCompress (tex);
		//Convert to png
		byte[] imageBytes = tex.EncodeToPNG();
		//Save image to file
		string filePath = Path.Combine(Application.temporaryCachePath, "kivocolourschallenge.png");
		File.WriteAllBytes(filePath, imageBytes);
		// Destroys only the readable copy created by DeCompress.
		Destroy(tex);
		// The current room name goes into the invite text so friends can join the same room.
		string message = "Challenge me to a game of Mastermind?\nSee you in room '"+Constants.roomName+"'!";
		message = message + "\nhttp://elvevel.com/kivocolours";
		print (message);
		new NativeShare().AddFile(filePath)
			.SetSubject( "Kivo Colours Challenge" ).SetText(message)
			.Share();
	}
	private void DisplayPlayersInRoom() {
		string playerString = "";
		// One line per player, with " (host)" after the server's name: players p1 and p2 with
		// server p1 give "p1 (host)\np2\n".
		foreach (KPlayer player in Constants.kPlayers) {
			playerString += player.Name;
			if (player.Name == Constants.serverName) {
				playerString += " (host)";
			}
			playerString += "\n";
		}
		print ("DisplayPlayersInRoom playerstring "+playerString+" qty + "+Constants.kPlayers.Count);
		GameObject.Find("PlayersInRoom").GetComponent<TMP_Text>().text = playerString;
	}
	public void GetPlayersInRoom() {
		photonScript.GetPlayersInRoom ();
	}
	public void OnPlayerJoinedRoom(string playerName) {//room has been created - click "Start Game" button
		// Counts every call, one per join notification handled here.
		playersInRoomQty++;
		print ("on OnPlayerJoinedRoom room in ui " + playersInRoomQty + Constants.isServer + Constants.serverName);
		GetPlayersInRoom ();
		// The host is taken to be the first entry in kPlayers, so the list must be non-empty by
		// this point.
		Constants.serverName = Constants.kPlayers [0].Name;
		print (Constants.serverName);
		Constants.joinedRoom = true;
		if (UIConnecting.activeSelf) {
			UIConnecting.GetComponentInChildren<loadingbar> ().isActive = false;
			
		}
		RoomReadyPanel.SetActive (true);
		UIConnecting.SetActive (false);
		RoomReadyPanel.transform.Find ("YouAreNowIn").GetComponent<TMP_Text> ().text = "You are now in the " + Constants.roomName + " room!";
		// Only the host gets the Start button; other players see a waiting line naming the host.
		if (Constants.isServer) {
			RoomReadyPanel.transform.Find ("StartMultiplayerGame").gameObject.SetActive (true);
			RoomReadyPanel.transform.Find ("AwaitingPlayer").gameObject.SetActive (false);
		} else {
			RoomReadyPanel.transform.Find ("StartMultiplayerGame").gameObject.SetActive (false);
			RoomReadyPanel.transform.Find ("AwaitingPlayer").gameObject.SetActive (true);
			RoomReadyPanel.transform.Find ("AwaitingPlayer").GetComponent<TMP_Text> ().text = "Awaiting " + Constants.serverName + "...";
		}
		DisplayPlayersInRoom ();
	}
	public void StartMultiplayerGame() {
		print(Constants.kPlayers.Count);
		// Start is ignored below the minimum player count in Constants.
		if (Constants.kPlayers.Count < Constants.minNumberPlayersToStartMultiplayer) {
			return;
		}
		SetSkillLevel ();
		print ("StartMultiplayerGame server?? " + Constants.myName + " " + Constants.isServer+" "+Constants.serverName);
		photonScript.SendMsgGameStart();
	}
	public void SetSkillLevel() {
		// The "Custom" default is always overwritten: duplicates with empties give Expert,
		// duplicates alone Hard, empties alone Pro, neither Classic.
		string level="Custom";
		if (Constants.AllowDuplicates) {
			level = "Hard";
			if (Constants.AllowEmpties) {
				level = "Expert";
			}
		} else {
			if (Constants.AllowEmpties) {
				level = "Pro";
			} else {
				level = "Classic";
			}
		}
		// String concatenation of the two counts: Classic with 4 pegs and 6 sockets becomes
		// "Classic46".
		level = level+Constants.NumberOfPegs+Constants.NumberOfSockets;
		Constants.skillLevel = level;
	}
	public void StartMultiplayerGameFromPhoton(string name) {
		// The name argument is only logged.
		print ("StartMultiplayerGameFromPhoton by (server) " + name + " " + Constants.isServer+" myname is: "+Constants.myName);
		//close any prior overlays - in case we create new ones
		UITapToContinue.SetActive(false);
		UIResult.SetActive(false);
		UIShareTime.SetActive(false);
		CloseCustom ();
		CloseMultiplayerMenu ();
		// gameType is set to multiplayer before the new game starts, so NewGame and later
		// PlayAgain, TappedToContinue and OpenMainMenu take their multiplayer branches.
		Constants.gameType = 1;
		CloseAllPanelsAndGoToNewGame ();
	}

}
