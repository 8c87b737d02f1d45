/*
 * Runs a five-reel, three-row slot machine whose coin balance is stored in PlayerPrefs under
 * "coins". A spin takes the total bet, rebuilds every reel strip with new random icons and scores
 * the lines from the faceIcons grid straight away, so the result is fixed before any reel moves.
 * Update then scrolls each reel down to its target, and StopReel settles the round when the fifth
 * reel lands. Settling pays line wins, queues free spins from scatters that EngageScatters plays
 * one by one, and hands off to a bonus prefab through PlayerPrefs flags while the machine is
 * scaled to zero. Buttons and text displays are dispatched by enum name through SendMessage and
 * Invoke.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.VR;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// ExecuteInEditMode makes Update run in the editor as well, so changing iconsPerReel in the
/// Inspector rebuilds the reels there; the HideInInspector fields below are filled by the code.
/// </summary>
[System.Serializable]
[ExecuteInEditMode]
public class VegasSlots : MonoBehaviour
{
    public ParticleSystem coinShower;
    public AudioSource specialAudio;
    public GameObject scatterObject;
    public TextMesh scatterCountObject;
    public Texture2D payTableImage;
    /// <summary>
    /// automatically counts line matches from the first reel and fromRight from the fifth;
    /// WinningSlot, CalculatePayout and the line drawing all branch on this value.
    /// </summary>
    public PayoutOrder payoutOrder;
    /// <summary>
    /// Extra horizontal gap per reel step away from the centre reel, applied in RepositionReel.
    /// </summary>
    public float reelsOffset = 1;
    [Range(3, 100)]
    public int iconsPerReel;
    [Range(3, 20)]
    public int iconsPerReelDifference;
    [Range(0, 5)]
    public float iconSize;
    [Range(50, 200)]
    public float spinSpeed;
    [Range(0, 5)]
    public int reboundAmount;
    [Range(0, 50)]
    public int reboundSpeed;
    [Range(0, 20)]
    public int scatterSize;
    /// <summary>
    /// Last valid index into betAmounts, set in Awake; the bet buttons wrap around at this index.
    /// </summary>
    int maxBet;

    public GameObject piratka;
    public GameObject pistols;
    public GameObject cannons;
    public GameObject skulls;
    public Button spinButton;
    public AudioClip winSound;
    public AudioSource coinsSound;
    public Sprite frameSprite;
    public GameObject shipsBonusGame;
    public GameObject mapBonusGame;
    public GameObject barrelsBonusGame;
    public Transform paytable;
    public GameObject mainUniversalCamera;
    public Transform mask1;
    public Transform mask2;
    public Button autospinButton;
    public Text coinsText;

    /// <summary>
    /// Per-line bet values. currentBet indexes this array, and the total bet is lineCount times the
    /// chosen value.
    /// </summary>
    public int[] betAmounts = new int[] {1, 2, 5, 10, 15, 20, 25, 50, 100, 150, 200, 250, 300, 500, 1000};

    /// <summary>
    /// Indexed by icon ID: slot IDs, faceIcons entries and payout IDs all index this array, and the
    /// pay table starts at entry 1.
    /// </summary>
    public IconInfo[] iconInfo;
    /// <summary>
    /// Read by fixed index: 0 spin start, 1 reel stop (its volume is also set on every reel), 2
    /// scatter award, 4 and 5 bonus start and bonus loop, 6 bonus pick, 7 bonus end.
    /// </summary>
    public AudioInfo[] audioInfo;
    public LinesInfo linesInfo;
    public ButtonInfo[] buttonInfo;
    public DisplayInfo[] displayInfo;
    public BonusInfo bonusInfo;

    public string testBonusGameName;

    /// <summary>
    /// Five reels after UpdateAmountOfReels. Each reel's slotOrder runs from bottom to top, and its
    /// last three slots are the ones on screen once the reel stops.
    /// </summary>
    [HideInInspector] public ReelInfo[] reelInfo;
    [HideInInspector] public GameObject lines;
    
    /// <summary>
    /// World positions of the 15 face cells, indexed reel * 3 + row with row 0 the top; line
    /// drawings pass through these points.
    /// </summary>
    Vector3[] linePositions = new Vector3[15];
    /// <summary>
    /// Bonus icon count from the last scoring, kept only when it reached requiredBonusCount;
    /// StopReel turns it into the number of picks.
    /// </summary>
    [HideInInspector] public int tempBonusState;
    /// <summary>
    /// Free spins earned by the last scoring, moved into scattersLeft when the reels stop.
    /// </summary>
    [HideInInspector] public int tempScatter;
    [HideInInspector] public bool spinning = false;
    bool scatterSpinning = false;
    bool generatingLine = false;
    bool showPayTable = false;
    bool inBonusGame = false;
    /// <summary>
    /// False until the first build in Awake finishes; after that each rebuild copies the previous
    /// face icons into slots 0..2, so a new strip starts out showing the old result.
    /// </summary>
    bool iconsSet = false;
    int prevIconCount = 0;
    /// <summary>
    /// Queued free spins; while above zero, manual spin requests are ignored.
    /// </summary>
    int scattersLeft = 0;
    int bonusWinnings = 0;
    int spinCounter = 0;
    int lineCount = 0;
    /// <summary>
    /// Face grids of icon IDs, indexed reel * 3 + row with row 0 the top slot; faceSprites holds
    /// the matching slot indices.
    /// </summary>
    int[] prevFaceIcons;
    int[] faceIcons;
    int[] faceSprites;
    float curSpinSpeed = 0;
    float scatterTimer = 0;
    float effectsTimer = 0;
    int totalPayout = 0;
    float targetPos;
    /// <summary>
    /// Index into betAmounts, so the first bet is betAmounts[3] = 10 per line.
    /// </summary>
    int currentBet = 3;
    /// <summary>
    /// Target alpha for the bonus fadeObjects: 1 shows the machine and 0 the bonus scene. During a
    /// bonus, the background volume is driven toward 1 - fadeValue.
    /// </summary>
    float fadeValue = 1;
    /// <summary>
    /// Picks left in the pick bonus; clicks are handled only while this is above zero.
    /// </summary>
    int picks = 0;
    bool touching = false;
    ParticleSystem.EmissionModule coinShowerEmission;
    bool displayWinningEffects = false;
    /// <summary>
    /// Parent scale saved in Awake, restored after a bonus has scaled the machine to zero.
    /// </summary>
    float originalScale;

    /// <summary>
    /// Name of the bonus icon counted by the last scoring; it selects the bonus prefab and the
    /// intro effect.
    /// </summary>
    [HideInInspector] public string bonusName;

    int currentBonusCount = 0;
    int requiredBonusCount = 3;

    bool vrEnabled = false;
    bool lowEnd = false;
    bool autospin = false;
    bool wildWinner = false;
    /// <summary>
    /// Count reel builds in the current forced-face cycle; see UpdateIconsPerReel.
    /// </summary>
    int losingCount = 0;
    int maxLosingSpree = 5;

    /// <summary>
    /// Places the machine for the display mode, then builds the reels and parks each one at its
    /// stopped position, so the first frame already shows a full face.
    /// </summary>
    public void Awake()
	{
		originalScale = transform.parent.localScale.x;
		// Both settings default to off when the key has never been saved.
		vrEnabled = PlayerPrefs.GetInt ("vrEnabled", 0) == 1;
		lowEnd = PlayerPrefs.GetInt ("lowEnd", 0) == 1;
		if (vrEnabled)
		{
			if (lowEnd)
			{
				int vrOffset = 18;
				transform.parent.localPosition = new Vector3 (transform.parent.localPosition.x, transform.parent.localPosition.y, vrOffset);
				float vrMaskOffset = 21.15f;
				mask1.localPosition = new Vector3 (mask1.localPosition.x, vrMaskOffset, mask1.localPosition.z);
				vrMaskOffset = -23.15f;
				mask2.localPosition = new Vector3 (mask2.localPosition.x, vrMaskOffset, mask2.localPosition.z);
			}
			else
			{
				int vrOffset = 13;
				transform.parent.localPosition = new Vector3 (transform.parent.localPosition.x, transform.parent.localPosition.y, vrOffset);
				float vrMaskOffset = 19.4f;
				mask1.localPosition = new Vector3 (mask1.localPosition.x, vrMaskOffset, mask1.localPosition.z);
				vrMaskOffset = -22.1f;
				mask2.localPosition = new Vector3 (mask2.localPosition.x, vrMaskOffset, mask2.localPosition.z);
			}
		}
		else
		{
			// An aspect at or below 1.55 (4:3 is about 1.33) uses z 10 and its own mask heights;
			// wider screens such as 16:9 (about 1.78) use z 8.37.
			if (Camera.main.aspect <= 1.55f)
			{
				int offset = 10;
				transform.parent.localPosition = new Vector3 (transform.parent.localPosition.x, transform.parent.localPosition.y, offset);
				float maskOffset = 17.56f;
				mask1.localPosition = new Vector3 (mask1.localPosition.x, maskOffset, mask1.localPosition.z);
				maskOffset = -21;
				mask2.localPosition = new Vector3 (mask2.localPosition.x, maskOffset, mask2.localPosition.z);
			}
			else
			{
				float offset = 8.37f;
				transform.parent.localPosition = new Vector3 (transform.parent.localPosition.x, transform.parent.localPosition.y, offset);
				float maskOffset = 16;
				mask1.localPosition = new Vector3 (mask1.localPosition.x, maskOffset, mask1.localPosition.z);
				maskOffset = -20.1f;
				mask2.localPosition = new Vector3 (mask2.localPosition.x, maskOffset, mask2.localPosition.z);
			}
		}

		scatterObject.SetActive(false);
        bonusInfo.bonusInfoParent.SetActive(false);
        coinShowerEmission = coinShower.emission;
        coinShowerEmission.enabled = false;
        // With the 15 default bet amounts this is 14.
        maxBet = betAmounts.Length - 1;
        GenerateNewReels();
        // Reels start at their targets rather than one pitch low, so the face rows show at once.
        for (int i = 0; i < reelInfo.Length; i++)
			RepositionReel(i, reelInfo[i].targetPosition, reelInfo[0].slotOrder[0].size.x);
        // Reads slot sprite positions, so it has to run after the reels are built and placed.
        GenerateLineInfo();
        // Starts with every line active.
        lineCount = linesInfo.lineInfo.Length;
        UpdateText();
        // Set only after the first build, so that build draws random icons for slots 0..2 instead
        // of copying a previous face.
        iconsSet = true;
        fadeValue = 1;
        coinsText.text = GetCoins().ToString();
    }

    /// <summary>
    /// Row i of the pay table shows iconInfo[i + 1], so icon 0 has no row. Each row needs four Text
    /// children in the order two, three, four and five of a kind, and a two-of-a-kind pay of zero
    /// or less shows "-".
    /// </summary>
    public void UpdatePaytable()
	{
		for (int i = 0; i < paytable.childCount; i++)
			paytable.GetChild(i).GetChild(0).GetComponent<Text>().text = iconInfo[i + 1].xTwo <= 0 ? "-" : iconInfo[i + 1].xTwo.ToString();
		for (int i = 0; i < paytable.childCount; i++)
			paytable.GetChild(i).GetChild(1).GetComponent<Text>().text = iconInfo[i + 1].xThree.ToString();
		for (int i = 0; i < paytable.childCount; i++)
			paytable.GetChild(i).GetChild(2).GetComponent<Text>().text = iconInfo[i + 1].xFour.ToString();
		for (int i = 0; i < paytable.childCount; i++)
			paytable.GetChild(i).GetChild(3).GetComponent<Text>().text = iconInfo[i + 1].xFive.ToString();
	}
    
    public void Update()
    {
        // Also runs in edit mode, so changing iconsPerReel rebuilds every reel.
        if (prevIconCount != iconsPerReel)
			GenerateNewReels();

        if (generatingLine)
			GenerateNewLine();
        
        // Mouse clicks are only used for bonus picks here; ordinary buttons arrive through Click.
        if (Input.GetMouseButtonDown(0))
        {
            if (inBonusGame && picks > 0)
                ClickBonus(Input.mousePosition);
        }

        // In VR, a new first touch spins the total bet when no free spins are queued.
        if (Input.touchCount > 0)
		{
			if (Input.GetTouch (0).phase == TouchPhase.Began && scattersLeft == 0 && vrEnabled)
				gameObject.SendMessage (ButtonInfo.FunctionType.Spin.ToString(), lineCount * betAmounts[currentBet]);
		}
        
        // Moves each fade object's alpha toward fadeValue by up to one unit per second.
        foreach (SpriteRenderer fadeObject in bonusInfo.fadeObjects)
            if (fadeObject.color.a != fadeValue)
            {
				float fade = Mathf.MoveTowards(fadeObject.color.a, fadeValue, Time.deltaTime);
                Color colFade = fadeObject.color;
                colFade.a = fade;
                fadeObject.color = colFade;
            }
        // The bonus music rises as the machine fades out and falls as it fades back in.
        if (inBonusGame)
            if (bonusInfo.bonusBackground.GetComponent<AudioSource>().volume != 1 - fadeValue)
	            bonusInfo.bonusBackground.GetComponent<AudioSource>().volume = Mathf.MoveTowards(bonusInfo.bonusBackground.GetComponent<AudioSource>().volume, 1 - fadeValue, Time.deltaTime);
        
        if (spinning)
        {
			// Lerp by Time.deltaTime eases curSpinSpeed toward spinSpeed, so reels accelerate from
			// the 0 that StopReel leaves.
			curSpinSpeed = Mathf.Lerp (curSpinSpeed, spinSpeed, Time.deltaTime);
			for (int i = 0; i < reelInfo.Length; i++)
            {
                // Each moving reel slides down toward its target minus reboundAmount. MoveTowards
                // lands exactly on that value, which the equality check below relies on.
                if (reelInfo[i].spinning)
                    reelInfo[i].reel.transform.localPosition = new Vector3(reelInfo[i].reel.transform.localPosition.x,
						Mathf.MoveTowards (reelInfo [i].reel.transform.localPosition.y, reelInfo [i].targetPosition - reboundAmount, curSpinSpeed * Time.deltaTime), reelInfo [i].reel.transform.localPosition.z);

				// StopReel clears the reel's spinning flag before its first yield, so it is
				// started only once per reel.
				if (reelInfo[i].reel.transform.localPosition.y == reelInfo[i].targetPosition - reboundAmount && reelInfo[i].spinning)
					StartCoroutine(StopReel(i));
            }
        }
        if (scattersLeft > 0)
        {
            if (scatterCountObject.text != scattersLeft.ToString())
                scatterCountObject.text = scattersLeft.ToString();
			// Free spins wait while a bonus game is running.
			if (!inBonusGame)
				EngageScatters();
        }
        // Rebound: a stopped reel below its target eases up toward it. Lerp only closes part of
        // the gap each frame, so the reel creeps closer over several frames.
        for (int i = 0; i < reelInfo.Length; i++)
			if (!reelInfo[i].spinning)
				if (reelInfo [i].reel.transform.localPosition.y < reelInfo [i].targetPosition)
					reelInfo[i].reel.transform.localPosition = new Vector3(reelInfo[i].reel.transform.localPosition.x,
						Mathf.Lerp(reelInfo[i].reel.transform.localPosition.y, reelInfo[i].targetPosition, reboundSpeed * Time.deltaTime), reelInfo[i].reel.transform.localPosition.z);
    }

    /// <summary>
    /// Cycles through the winning lines for up to 99 passes. Each winning line shows its drawing
    /// and its icon frames in the line colour for one second, about 1.75 s per line including the
    /// waits. Losing line indicators are dimmed to 20% alpha first. HideWinningEffects stops this
    /// by name, so callers start it with the string overload of StartCoroutine.
    /// </summary>
    public IEnumerator DisplayWinningEffects()
    {
		// A second start while this is already running returns at once.
		if (displayWinningEffects)
			yield break;
        displayWinningEffects = true;
        GetComponent<AudioSource>().Stop();
        gameObject.GetComponent<AudioSource>().PlayOneShot(winSound);
        coinShowerEmission = coinShower.emission;
        if (!coinShowerEmission.enabled)
            coinShowerEmission.enabled = true;
        for (int i = 0; i < linesInfo.lineInfo.Length; i++)
            if (!linesInfo.lineInfo[i].winner)
                linesInfo.lineInfo[i].lineIndicator.GetComponent<Image>().color = new Color(1, 1, 1, 0.2f);
        for(int a = 0; a<99; a++)
        {
            for (int i = 0; i < linesInfo.lineInfo.Length; i++)
                if (linesInfo.lineInfo[i].winner)
                {
                    yield return new WaitForSeconds(0.25f);
                    linesInfo.lineInfo[i].lineParent.SetActive(true);
                    yield return new WaitForSeconds(0.5f);
                    for (int j = 0; j < linesInfo.lineInfo[i].winningIconIDs.Length; j++)
                    {
						WinningSlot(linesInfo.lineInfo[i], j).sprite.transform.GetChild(0).GetComponent<SpriteRenderer>().color = linesInfo.lineInfo[i].thisColor;
						WinningSlot(linesInfo.lineInfo[i], j).sprite.transform.GetChild(0).gameObject.SetActive(true);
                    }
                    yield return new WaitForSeconds(1);
                    for (int j = 0; j < linesInfo.lineInfo[i].winningIconIDs.Length; j++)
						WinningSlot(linesInfo.lineInfo[i], j).sprite.transform.GetChild(0).gameObject.SetActive(false);
                    linesInfo.lineInfo[i].lineParent.SetActive(false);
                }
        }
    }

    /// <summary>
    /// Clears the flag so the next DisplayWinningEffects can run, and hides both the line drawings
    /// and the highlight frames.
    /// </summary>
    public void HideWinningEffects()
    {
		if (!displayWinningEffects)
			return;
        StopCoroutine("DisplayWinningEffects");
        HideLines(false);
        displayWinningEffects = false;
    }

    // The slot of a line's jth winning icon: the icons are stored from its first reel, or from the fifth when payouts count from the right.
    SlotInfo WinningSlot(LineInfo line, int j)
    {
        ReelInfo reel = reelInfo[payoutOrder == PayoutOrder.fromRight ? 4 - j : j];
        // winningIconIDs hold row numbers with 0 at the top, while slotOrder counts from the
        // bottom, so row r is slot Length - 1 - r; for example, row 2 on a 20-slot reel is slot
        // 17.
        return reel.slotOrder[reel.slotOrder.Length - 1 - line.winningIconIDs[j]];
    }

    /// <summary>
    /// With onlyLines true, the highlight frames on the icons are left as they are.
    /// </summary>
    public void HideLines(bool onlyLines)
    {
        foreach(LineInfo line in linesInfo.lineInfo)
        {
			if (!onlyLines)
				for (int j = 0; j < line.winningIconIDs.Length; j++)
					WinningSlot(line, j).sprite.transform.GetChild(0).gameObject.SetActive(false);
            line.lineParent.SetActive(false);
            line.lineIndicator.GetComponent<Image>().color = Color.white;
        }
    }

    /// <summary>
    /// Plays the icon's animation frames in slot s of reel r, waiting animatedFramesPerSecond
    /// seconds between frames. After the last frame, while idle, it restores frame 0 and clears
    /// canAnimate, so each win animates once. Once a spin is under way, the remaining frames are
    /// stepped through without waiting.
    /// </summary>
    public IEnumerator CheckForAnimatedIcons(int r, int s)
    {
        SlotInfo info = reelInfo[r].slotOrder[s];
		if (info.canAnimate && iconInfo[info.ID].spriteAnimation.Length > 0)
		{
			for (int i = 0; i < iconInfo [info.ID].spriteAnimation.Length; i++)
			{
				// Null frames are skipped and the previous frame stays on screen.
				if (iconInfo [info.ID].spriteAnimation [i] != null && info.sprite)
					info.sprite.GetComponent<SpriteRenderer> ().sprite = (iconInfo [info.ID].spriteAnimation [i]);
				if (!spinning)
				{
					yield return new WaitForSeconds (iconInfo [info.ID].animatedFramesPerSecond);
					if (!spinning && i == iconInfo [info.ID].spriteAnimation.Length - 1)
					{
						info.sprite.GetComponent<SpriteRenderer> ().sprite = iconInfo [info.ID].spriteAnimation [0];
						info.canAnimate = false;
					}
				}
			}
		}
    }

    /// <summary>
    /// Each display's functionType selects a method named "Update" plus the type, such as
    /// UpdateLineCount or UpdateTotalBet, which receives the display's Text. SendMessage logs an
    /// error when no such method exists.
    /// </summary>
    public void UpdateText()
    {
        foreach (DisplayInfo display in displayInfo)
			gameObject.SendMessage("Update" + display.functionType.ToString(), display.textObject);
    }
    
    public void UpdateLineCount(Text text)
    {
		text.text = lineCount.ToString();
    }

    public void UpdateBetAmount(Text text)
	{
		text.text = betAmounts[currentBet].ToString();
	}

    public void Lobby()
    {
        SceneManager.LoadScene("Lobby");
    }

    public void PayTable()
    {
		showPayTable = true;
    }

    public void UpdateTotalWin(Text text)
    {
		// An empty win field is shown instead of 0.
		if (totalPayout == 0)
			text.text = string.Empty;
		else
			text.text = totalPayout.ToString ();
    }

	public void UpdateTotalBet(Text text)
	{
		// For example, 10 lines at bet index 3 shows 100.
		int total = lineCount * betAmounts [currentBet];
		text.text = total.ToString();
	}

    /// <summary>
    /// Disables every button except pay table, lobby, settings and autospin, which stay usable
    /// during a spin. A button is only touched when its sprite also carries an Image.
    /// </summary>
    public void DarkenButtons()
    {
        foreach (ButtonInfo button in buttonInfo)
            if ((button.functionType != ButtonInfo.FunctionType.PayTable) &&
                (button.functionType != ButtonInfo.FunctionType.Lobby) &&
                (button.functionType != ButtonInfo.FunctionType.Settings) &&
                (button.functionType != ButtonInfo.FunctionType.Autospin))
                if (button.sprite != null)
                    if (button.sprite.GetComponent<Image>())
                        button.sprite.GetComponent<Button>().interactable = false;
    }

    public void LightenButtons()
    {
        foreach (ButtonInfo button in buttonInfo)
            if (button.sprite != null)
                if (button.sprite.GetComponent<Image>())
					button.sprite.GetComponent<Button>().interactable = true;
    }

    /// <summary>
    /// Shrinks the button's first child to zero over 0.25 s, then turns the button through two full
    /// turns. During the first turn each turn's duration falls from 1 s to 0.25 s, so it speeds up;
    /// during the second it rises back, so it slows down. The angle is set to 0 at the end.
    /// </summary>
    public IEnumerator AnimateSpinButton()
    {
		float t = 0;
		while (t < 1)
		{
			spinButton.transform.GetChild (0).localScale = new Vector3 (1 - t, 1 - t, 1 - t);
			yield return null;
			// Dividing by 0.25 makes t reach 1 after a quarter second.
			t += Time.deltaTime / 0.25f;
		}
		spinButton.transform.GetChild (0).localScale = new Vector3 (0, 0, 0);
		float tempTime = 5;
		t = 0;
		while (t < 1)
		{
			float tempAngle = Mathf.Lerp (360, 0, t);
			spinButton.transform.localEulerAngles = new Vector3 (spinButton.transform.localEulerAngles.x, spinButton.transform.localEulerAngles.y, tempAngle);
			// tempTime is the time a whole turn would take at the current pace, so t advances
			// faster as it shrinks.
			tempTime = Mathf.Lerp (1, 0.25f, t);
			yield return null;
			t += Time.deltaTime / tempTime;
		}
		t = 0;
		while (t < 1)
		{
			float tempAngle = Mathf.Lerp (360, 0, t);
			spinButton.transform.localEulerAngles = new Vector3 (spinButton.transform.localEulerAngles.x, spinButton.transform.localEulerAngles.y, tempAngle);
			tempTime = Mathf.Lerp (0.25f, 1, t);
			yield return null;
			t += Time.deltaTime / tempTime;
		}
		spinButton.transform.localEulerAngles = new Vector3 (spinButton.transform.localEulerAngles.x, spinButton.transform.localEulerAngles.y, 0);
    }

    /// <summary>
    /// Casts a ray from the screen point through the main camera and matches the hit transform
    /// against button sprites. Spin sends the total bet, and every other button is invoked by its
    /// enum name with no arguments.
    /// </summary>
    public void Click(Vector3 position)
    {
        Ray ray = Camera.main.ScreenPointToRay(position);
        RaycastHit hit;
        // Shows the ray in the Scene view for 20 seconds.
        Debug.DrawRay(ray.origin, ray.direction, Color.red, 20, true);
        if (Physics.Raycast(ray, out hit, 100000))
        {
			foreach (ButtonInfo button in buttonInfo)
				if (button.sprite != null && hit.transform == button.sprite.transform)
					if (button.functionType == ButtonInfo.FunctionType.Spin)
					{
						if (scattersLeft == 0)
							gameObject.SendMessage(button.functionType.ToString(), lineCount * betAmounts[currentBet]);
					}
					else
						Invoke(button.functionType.ToString(), 0);
        }
    }

    /// <summary>
    /// Invoke cannot pass arguments, so Autospin and GoToShop, which need the button object, are
    /// called directly.
    /// </summary>
    public void Click(GameObject clickedButton)
    {
        foreach (ButtonInfo button in buttonInfo)
			if (button.sprite == clickedButton)
				if (button.functionType == ButtonInfo.FunctionType.Spin)
				{
					if (scattersLeft == 0)
						gameObject.SendMessage(button.functionType.ToString(), lineCount * betAmounts[currentBet]);
				}
				else if (button.functionType == ButtonInfo.FunctionType.Autospin)
					Autospin (button.sprite);
				else if (button.functionType == ButtonInfo.FunctionType.GoToShop)
					GoToShop (button.sprite);
				else
					Invoke(button.functionType.ToString(), 0);
    }

	/// <summary>
	/// Toggles autospin. Turning it on is refused when the coins cannot cover the total bet;
	/// turning it off always works. Child 0 and child 1 of the button show the off and on states.
	/// If the machine is idle and no free spins are queued, the first spin starts at once, and
	/// StopReel chains the ones after it.
	/// </summary>
	public void Autospin(GameObject button)
	{
		if (GetCoins () < lineCount * betAmounts [currentBet] && !autospin)
			return;
		autospin = !autospin;
		button.transform.GetChild (0).gameObject.SetActive (!autospin);
		button.transform.GetChild (1).gameObject.SetActive (autospin);
		if (!spinning && autospin && scattersLeft == 0 && GetCoins () > 0)
			gameObject.SendMessage (ButtonInfo.FunctionType.Spin.ToString(), lineCount * betAmounts [currentBet]);
	}

	public void GoToShop(GameObject button)
	{
		// Clears win effects and line drawings, then shows the button's first child and disables
		// the other controls.
		HideWinningEffects ();
		HideLines (true);
		button.transform.GetChild (0).gameObject.SetActive (true);
		autospinButton.interactable = false;
		DarkenButtons ();
	}

    /// <summary>
    /// Handles one pick in the pick bonus. A ray from the bonus camera, up to 100 units long, has
    /// to hit an object tagged Item, and that item's BonusObjectValue is added to bonusWinnings.
    /// The item is then hidden and its collider disabled, so it cannot be picked twice.
    /// </summary>
    public void ClickBonus(Vector3 position)
    {
        Ray ray = bonusInfo.bonusCamera.ScreenPointToRay(position);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 100))
            if (hit.transform.tag == "Item")
            {
				if (audioInfo.Length > 6 && audioInfo[6].audioClip)
				{
					bonusInfo.bonusCamera.GetComponent<AudioSource> ().volume = audioInfo [6].audioVolume;
					bonusInfo.bonusCamera.GetComponent<AudioSource> ().PlayOneShot (audioInfo [6].audioClip);
				}
                bonusWinnings += (int)hit.collider.GetComponent<BonusObjectValue>().Value;
                hit.collider.GetComponent<BonusObjectValue>().displayValue = true;
                hit.collider.GetComponent<SpriteRenderer>().enabled = false;
                hit.collider.enabled = false;
                // When picks reaches zero, CheckPicks ends the bonus one second later.
                picks--;
                bonusInfo.bonusAmountText.text = picks.ToString();
                StartCoroutine(CheckPicks());
            }
    }

    /// <summary>
    /// Rebuilds the machine in a fixed order. The previous face icons are saved before the old
    /// reels are destroyed, reel objects exist before slots are filled, and faceIcons is read from
    /// the new slots last. Spin calls this on every spin, so each spin's result is drawn here.
    /// </summary>
    public void GenerateNewReels()
    {
        StorePreviousFaceIcons();
        RemovePreviousReels();
        UpdateAmountOfReels();
        UpdateIconsPerReel();
        PopulateFaceIcons(); 
    }

	/// <summary>
	/// Picks the biggest bet index whose cost on every line the coins can cover, switches to all
	/// lines and spins. A result of 1000 from GetLargestBet means even the smallest bet on all
	/// lines is too much.
	/// </summary>
	public void MaxBet()
	{
		if (!spinning && !inBonusGame && !scatterSpinning)
		{
			int possibleMaxBet = GetLargestBet();
			if (possibleMaxBet == 1000)
				return;
			lineCount = linesInfo.lineInfo.Length;
			currentBet = possibleMaxBet;
			Spin(lineCount * betAmounts[currentBet]);
		}
	}

	/// <summary>
	/// Walks from the largest bet down. With 120 coins and 10 lines, index 4 costs 150 and fails,
	/// while index 3 costs 100 and fits, so it returns 3.
	/// </summary>
	public int GetLargestBet()
	{
		for (int i = betAmounts.Length - 1; i >= 0; i--)
		{
			int tempBet = linesInfo.lineInfo.Length * betAmounts[i];
			if (GetCoins() >= tempBet)
				return i;
		}
		// 1000 is past the end of the 15 default amounts and marks that no bet fits.
		return 1000;
	}

	public int GetCoins()
	{
		return PlayerPrefs.GetInt ("coins", 0);
	}

    /// <summary>
    /// Starts a spin costing Deduction coins; free spins pass 0. It is refused while a spin or
    /// bonus is running, and when Deduction is more than the balance. Coins are taken before the
    /// reels are rebuilt and scored, so the payout is known here and paid only in StopReel.
    /// </summary>
    public void Spin(float Deduction)
    {
		// With an empty balance the lines and buttons are cleared first, even though a free spin
		// can still go ahead below.
		if (GetCoins () == 0)
		{
			HideLines (true);
			DarkenButtons ();
		}
		if (!spinning && !inBonusGame && !scatterSpinning)
        {
			PlayerPrefs.SetInt ("StartCoins", GetCoins ());
			if (!(Deduction > GetCoins()))
			{
				StartCoroutine (AnimateSpinButton ());
				effectsTimer = 0;
				totalPayout = 0;
				HideWinningEffects();
				coinShowerEmission = coinShower.emission;
				coinShowerEmission.enabled = false;
				DarkenButtons ();
				UpdateText ();
				if (audioInfo.Length > 0)
					if (audioInfo [0].audioClip)
					{
						GetComponent<AudioSource> ().volume = audioInfo [0].audioVolume;
						GetComponent<AudioSource> ().PlayOneShot (audioInfo [0].audioClip);
					}
				// Writes the reduced balance before the rebuild, so the coin label counts from the
				// new value.
				SetCoins ((int)(GetCoins () - Deduction));
				GenerateNewReels ();
				// CalculatePayout sets winningIconIDs only for winning lines, so every line is
				// cleared first; otherwise stale IDs would reach WinningSlot and HideLines.
				foreach (LineInfo line in linesInfo.lineInfo)
					line.winningIconIDs = new int[0];
				CalculatePayout ();
				// Set after scoring; Update begins moving the reels on its next frame.
				spinning = true;
				for (int i = 0; i < reelInfo.Length; i++)
				{
					reelInfo [i].spinning = true;
					// Reel stop sounds play in 2D at the reel-stop volume.
					reelInfo [i].reel.GetComponent<AudioSource> ().volume = audioInfo [1].audioVolume;
					reelInfo [i].reel.GetComponent<AudioSource> ().rolloffMode = AudioRolloffMode.Linear;
					reelInfo [i].reel.GetComponent<AudioSource> ().spatialBlend = 0;
				}
			}
        }
    }

	/// <summary>
	/// Saves the new balance first, so the label animation finishes on the stored value.
	/// </summary>
	public void SetCoins(int endValue)
	{
		int startValue = GetCoins ();
		PlayerPrefs.SetInt ("coins", endValue);
		StartCoroutine (AnimateCoinsLabel (startValue, endValue));
	}

	/// <summary>
	/// Counts the label up over 2 s only for gains; losses jump straight to the stored balance. A
	/// new spin cuts the count short.
	/// </summary>
	public IEnumerator AnimateCoinsLabel(int startValue, int endValue)
	{
		if (endValue > startValue)
		{
			coinsSound.Play ();
			float t = 0;
			while (t < 1)
			{
				if (spinning)
					break;
				coinsText.text = ((int)Mathf.Lerp (startValue, endValue, t)).ToString ();
				yield return null;
				t += Time.deltaTime / 2;
			}
		}
		coinsText.text = GetCoins ().ToString ();
	}

	/// <summary>
	/// Sizes prevFaceIcons to 15 and, after the first build, takes faceIcons, so UpdateIconsPerReel
	/// can place the last result in slots 0..2.
	/// </summary>
	public void StorePreviousFaceIcons()
	{
		System.Array.Resize<int>(ref prevFaceIcons, reelInfo.Length * 3);
		if (iconsSet)
			prevFaceIcons = faceIcons;
	}

	/// <summary>
	/// Reads the top three slots of each reel into faceIcons, top slot first. With iconsPerReel 20
	/// and a difference of 5, reel 1 has 25 slots and its face is slots 24, 23 and 22.
	/// </summary>
	public void PopulateFaceIcons()
	{
		System.Array.Resize<int>(ref faceIcons, reelInfo.Length * 3);
		System.Array.Resize<int>(ref faceSprites, reelInfo.Length * 3);
		for (int i = 0; i < reelInfo.Length; i++)
		{
			int offsetID = i * iconsPerReelDifference;

			faceIcons[i * 3] = reelInfo[i].slotOrder[iconsPerReel + offsetID - 1].ID;
			faceSprites[i * 3] = iconsPerReel + offsetID - 1;

			faceIcons[i * 3 + 1] = reelInfo[i].slotOrder[iconsPerReel + offsetID - 2].ID;
			faceSprites[i * 3 + 1] = iconsPerReel + offsetID - 2;

			faceIcons[i * 3 + 2] = reelInfo[i].slotOrder[iconsPerReel + offsetID - 3].ID;
			faceSprites[i * 3 + 2] = iconsPerReel + offsetID - 3;
		}
	}

	/// <summary>
	/// Scores the faceIcons grid before the reels move. It counts scatters and same-named bonus
	/// icons, then walks each of the first lineCount lines to find the paying icon and how long its
	/// run is from the counting end. It sets winningValue, winner and winningIconIDs from that
	/// icon's pay for the run times the per-line bet.
	/// </summary>
	public void CalculatePayout()
	{
		// Clears last spin's bonus result and win state, and switches every line drawing off.
		tempBonusState = 0;
		wildWinner = false;
        foreach (LineInfo line in linesInfo.lineInfo)
		{
			line.lineParent.SetActive(false);
			line.lineIndicator.GetComponent<Image>().color = Color.white;
			line.winningValue = 0;
			line.winner = false;
		}
		int scatterCounter = 0;
		int bonusCounter = 0;
		for (int i = 0; i < faceIcons.Length; i++)
		{
			if (iconInfo[faceIcons[i]].iconType == IconInfo.IconType.Scatter)
				scatterCounter++;
			// Free spins are set on the last cell as count * (count - 2), so 3 scatters give 3, 4
			// give 8 and 5 give 15.
			if (i == faceIcons.Length - 1 && scatterCounter >= 3)
			{
				tempScatter = scatterCounter * (scatterCounter - 2);
			}
			// Bonus icons count only when they share the first one's name. A bonus icon with
			// another name stops the scan, and the count reached by then is what gets checked
			// below.
			if (iconInfo[faceIcons[i]].iconType == IconInfo.IconType.Bonus)
			{
				if (bonusCounter == 0)
				{
					bonusName = iconInfo[faceIcons[i]].Name;
					bonusCounter++;
				}
				else
					if (bonusName == iconInfo[faceIcons[i]].Name)
					bonusCounter++;
				else
				{
					tempBonusState = 0;
					break;
				}
			}
		}
		currentBonusCount = bonusCounter;
		if (bonusCounter >= requiredBonusCount)
			tempBonusState = bonusCounter;
		bool wild = false;
		for (int i = 0; i < lineCount; i++)
		{
			wild = false;
			PayoutInfo payout = new PayoutInfo();
			// The paying icon is the first icon unless that is a wild; then it is the first normal
			// icon after the run of wilds. If the wilds reach the last reel, or a bonus or scatter
			// follows them, the wild itself pays.
			if (payoutOrder == PayoutOrder.automatically)
			{
				if (iconInfo[faceIcons[linesInfo.lineInfo[i].lineNumbers[0]]].iconType != IconInfo.IconType.Wild)
					payout.ID = faceIcons[linesInfo.lineInfo[i].lineNumbers[0]];
				if (iconInfo[faceIcons[linesInfo.lineInfo[i].lineNumbers[0]]].iconType == IconInfo.IconType.Wild)
					for (int w = 1; w < 5; w++)
					{
						if (iconInfo[faceIcons[linesInfo.lineInfo[i].lineNumbers[w]]].iconType == IconInfo.IconType.Normal)
						{
							payout.ID = faceIcons[linesInfo.lineInfo[i].lineNumbers[w]];
							break;
						}
						else
							if (w < 4 && iconInfo[faceIcons[linesInfo.lineInfo[i].lineNumbers[w]]].iconType == IconInfo.IconType.Wild)
							continue;
						else
							if (w == 4 && iconInfo[faceIcons[linesInfo.lineInfo[i].lineNumbers[w]]].iconType == IconInfo.IconType.Wild)
						{
							payout.ID = faceIcons[linesInfo.lineInfo[i].lineNumbers[0]];
							break;
						}
						else
							if (iconInfo[faceIcons[linesInfo.lineInfo[i].lineNumbers[w]]].iconType == IconInfo.IconType.Bonus || iconInfo[faceIcons[linesInfo.lineInfo[i].lineNumbers[w]]].iconType == IconInfo.IconType.Scatter)
						{
							payout.ID = faceIcons[linesInfo.lineInfo[i].lineNumbers[0]];
							break;
						}
					}
				// Run length: counting stops before the first icon that is neither the paying icon
				// nor a wild. Wild, A, A, B, A gives ID A and amount 3.
				for (int w = 0; w < 5; w++)
				{
					payout.amount++;
					// A wild inside the counted run marks this line for wildWinner.
					if (iconInfo[faceIcons[linesInfo.lineInfo[i].lineNumbers[w]]].iconType == IconInfo.IconType.Wild)
						wild = true;
					if (payoutOrder == PayoutOrder.automatically && w < 4)
					{
						if (payout.ID != faceIcons[linesInfo.lineInfo[i].lineNumbers[w + 1]])
						{
							if (iconInfo[faceIcons[linesInfo.lineInfo[i].lineNumbers[w + 1]]].iconType != IconInfo.IconType.Wild)
							{
								break;
							}
						}
					}
				}
			}
			// Mirror of the left-hand case, counting from the fifth reel leftward. B, A, A, Wild,
			// A gives ID A and amount 4.
			if (payoutOrder == PayoutOrder.fromRight)
			{
				if (iconInfo[faceIcons[linesInfo.lineInfo[i].lineNumbers[4]]].iconType != IconInfo.IconType.Wild)
					payout.ID = faceIcons[linesInfo.lineInfo[i].lineNumbers[4]];
				if (iconInfo[faceIcons[linesInfo.lineInfo[i].lineNumbers[4]]].iconType == IconInfo.IconType.Wild)
					for (int w = 3; w > -1; w--)
					{
						if (iconInfo[faceIcons[linesInfo.lineInfo[i].lineNumbers[w]]].iconType == IconInfo.IconType.Normal)
						{
							payout.ID = faceIcons[linesInfo.lineInfo[i].lineNumbers[w]];
							break;
						}
						else
							if (w > 0 && iconInfo[faceIcons[linesInfo.lineInfo[i].lineNumbers[w]]].iconType == IconInfo.IconType.Wild)
							continue;
						else
							if (w == 0 && iconInfo[faceIcons[linesInfo.lineInfo[i].lineNumbers[w]]].iconType == IconInfo.IconType.Wild)
						{
							payout.ID = faceIcons[linesInfo.lineInfo[i].lineNumbers[4]];
							break;
						}
						else
							if (iconInfo[faceIcons[linesInfo.lineInfo[i].lineNumbers[w]]].iconType == IconInfo.IconType.Bonus || iconInfo[faceIcons[linesInfo.lineInfo[i].lineNumbers[w]]].iconType == IconInfo.IconType.Scatter)
						{
							payout.ID = faceIcons[linesInfo.lineInfo[i].lineNumbers[4]];
							break;
						}
					}
				for (int w = 4; w > -1; w--)
				{
					payout.amount++;
					if (w > 0)
					{
						if (iconInfo[faceIcons[linesInfo.lineInfo[i].lineNumbers[w]]].iconType == IconInfo.IconType.Wild)
							wild = true;
						if (payout.ID != faceIcons[linesInfo.lineInfo[i].lineNumbers[w - 1]])
						{
							if (iconInfo[faceIcons[linesInfo.lineInfo[i].lineNumbers[w - 1]]].iconType != IconInfo.IconType.Wild)
							{
								break;
							}
						}
					}
				}
			}
			// Two of a kind pays only when the icon's xTwo is positive. Three to five of a normal
			// or wild icon always mark a winner, even when that pay is 0. The value is pay times
			// the per-line bet, so xThree 20 at bet 10 gives 200.
			if (iconInfo[payout.ID].xTwo > 0)
				if (payout.amount == 2)
					if (iconInfo[payout.ID].iconType == IconInfo.IconType.Normal || iconInfo[payout.ID].iconType == IconInfo.IconType.Wild)
					{
						linesInfo.lineInfo[i].winningValue = iconInfo[payout.ID].xTwo * betAmounts[currentBet];
						linesInfo.lineInfo[i].winner = true;
						linesInfo.lineInfo[i].winningIconIDs = new int[2];
						// winningIconIDs hold row numbers in counting order, first reel first for
						// left counting and fifth reel first for right counting; WinningSlot maps
						// them back to reels.
						if (payoutOrder == PayoutOrder.automatically)
						{
							linesInfo.lineInfo[i].winningIconIDs[0] = (int)linesInfo.lineInfo[i].LineNumbers.firstReel;
							linesInfo.lineInfo[i].winningIconIDs[1] = (int)linesInfo.lineInfo[i].LineNumbers.secondReel;
						}
						if (payoutOrder == PayoutOrder.fromRight)
						{
							linesInfo.lineInfo[i].winningIconIDs[0] = (int)linesInfo.lineInfo[i].LineNumbers.fifthReel;
							linesInfo.lineInfo[i].winningIconIDs[1] = (int)linesInfo.lineInfo[i].LineNumbers.forthReel;
						}
					}
			if (payout.amount == 3)
				if (iconInfo[payout.ID].iconType == IconInfo.IconType.Normal || iconInfo[payout.ID].iconType == IconInfo.IconType.Wild)
				{
					linesInfo.lineInfo[i].winningValue = iconInfo[payout.ID].xThree * betAmounts[currentBet];
					linesInfo.lineInfo[i].winner = true;
					linesInfo.lineInfo[i].winningIconIDs = new int[3];
					if (payoutOrder == PayoutOrder.automatically)
					{
						linesInfo.lineInfo[i].winningIconIDs[0] = (int)linesInfo.lineInfo[i].LineNumbers.firstReel;
						linesInfo.lineInfo[i].winningIconIDs[1] = (int)linesInfo.lineInfo[i].LineNumbers.secondReel;
						linesInfo.lineInfo[i].winningIconIDs[2] = (int)linesInfo.lineInfo[i].LineNumbers.thirdReel;
					}
					if (payoutOrder == PayoutOrder.fromRight)
					{
						linesInfo.lineInfo[i].winningIconIDs[0] = (int)linesInfo.lineInfo[i].LineNumbers.fifthReel;
						linesInfo.lineInfo[i].winningIconIDs[1] = (int)linesInfo.lineInfo[i].LineNumbers.forthReel;
						linesInfo.lineInfo[i].winningIconIDs[2] = (int)linesInfo.lineInfo[i].LineNumbers.thirdReel;
					}
				}
			if (payout.amount == 4)
				if (iconInfo[payout.ID].iconType == IconInfo.IconType.Normal || iconInfo[payout.ID].iconType == IconInfo.IconType.Wild)
				{
					linesInfo.lineInfo[i].winningValue = iconInfo[payout.ID].xFour * betAmounts[currentBet];
					linesInfo.lineInfo[i].winner = true;
					linesInfo.lineInfo[i].winningIconIDs = new int[4];
					if (payoutOrder == PayoutOrder.automatically)
					{
						linesInfo.lineInfo[i].winningIconIDs[0] = (int)linesInfo.lineInfo[i].LineNumbers.firstReel;
						linesInfo.lineInfo[i].winningIconIDs[1] = (int)linesInfo.lineInfo[i].LineNumbers.secondReel;
						linesInfo.lineInfo[i].winningIconIDs[2] = (int)linesInfo.lineInfo[i].LineNumbers.thirdReel;
						linesInfo.lineInfo[i].winningIconIDs[3] = (int)linesInfo.lineInfo[i].LineNumbers.forthReel;
					}
					if (payoutOrder == PayoutOrder.fromRight)
					{
						linesInfo.lineInfo[i].winningIconIDs[0] = (int)linesInfo.lineInfo[i].LineNumbers.fifthReel;
						linesInfo.lineInfo[i].winningIconIDs[1] = (int)linesInfo.lineInfo[i].LineNumbers.forthReel;
						linesInfo.lineInfo[i].winningIconIDs[2] = (int)linesInfo.lineInfo[i].LineNumbers.thirdReel;
						linesInfo.lineInfo[i].winningIconIDs[3] = (int)linesInfo.lineInfo[i].LineNumbers.secondReel;
					}
				}
			if (payout.amount == 5)
				if (iconInfo[payout.ID].iconType == IconInfo.IconType.Normal || iconInfo[payout.ID].iconType == IconInfo.IconType.Wild)
				{
					linesInfo.lineInfo[i].winningValue = iconInfo[payout.ID].xFive * betAmounts[currentBet];
					linesInfo.lineInfo[i].winner = true;
					linesInfo.lineInfo[i].winningIconIDs = new int[5];
					if (payoutOrder == PayoutOrder.automatically)
					{
						linesInfo.lineInfo[i].winningIconIDs[0] = (int)linesInfo.lineInfo[i].LineNumbers.firstReel;
						linesInfo.lineInfo[i].winningIconIDs[1] = (int)linesInfo.lineInfo[i].LineNumbers.secondReel;
						linesInfo.lineInfo[i].winningIconIDs[2] = (int)linesInfo.lineInfo[i].LineNumbers.thirdReel;
						linesInfo.lineInfo[i].winningIconIDs[3] = (int)linesInfo.lineInfo[i].LineNumbers.forthReel;
						linesInfo.lineInfo[i].winningIconIDs[4] = (int)linesInfo.lineInfo[i].LineNumbers.fifthReel;
					}
					if (payoutOrder == PayoutOrder.fromRight)
					{
						linesInfo.lineInfo[i].winningIconIDs[0] = (int)linesInfo.lineInfo[i].LineNumbers.fifthReel;
						linesInfo.lineInfo[i].winningIconIDs[1] = (int)linesInfo.lineInfo[i].LineNumbers.forthReel;
						linesInfo.lineInfo[i].winningIconIDs[2] = (int)linesInfo.lineInfo[i].LineNumbers.thirdReel;
						linesInfo.lineInfo[i].winningIconIDs[3] = (int)linesInfo.lineInfo[i].LineNumbers.secondReel;
						linesInfo.lineInfo[i].winningIconIDs[4] = (int)linesInfo.lineInfo[i].LineNumbers.firstReel;
					}
				}
			// Once any winning line has had a wild in its run, wildWinner stays true for the rest
			// of the scoring; ShowEffects reads it.
			if (!wildWinner)
				wildWinner = wild && linesInfo.lineInfo[i].winner;
		}
	}

    /// <summary>
    /// Runs when a reel reaches its overshoot point: it clears the reel's flag and plays the stop
    /// sound. Only the fifth reel, which has the longest strip and stops last, goes on to settle
    /// the round: intro effects, payout, free spins, bonus hand-off, button restore, icon
    /// animations and the next autospin.
    /// </summary>
    public IEnumerator StopReel(int key)
    {
        reelInfo[key].spinning = false;
        if (audioInfo.Length > 1)
			if (audioInfo [1].audioClip)
				reelInfo [key].reel.GetComponent<AudioSource> ().PlayOneShot (audioInfo [1].audioClip);
        if (key == 4)
        {
			GetComponent<AudioSource>().Stop();
            // Waits for the bonus or wild intro to finish before anything is paid.
            yield return StartCoroutine(ShowEffects());
            spinning = false;
            curSpinSpeed = 0;
			float payout = 0;
			int winningLines = 0;
			// Adds up the line wins and marks each winning cell for one animation run.
			foreach (LineInfo line in linesInfo.lineInfo)
			{
				if (line.winningValue > 0)
                    payout += line.winningValue;
				if (line.winner)
				{
					winningLines++;
					int i = 0;
					while (i < line.winningIconIDs.Length)
					{
						WinningSlot(line, i).canAnimate = true;
						i++;
					}
				}
			}
            // Adds this spin's free spins; EngageScatters fires the first one 2 s later. The
            // scatter sound plays only when no bonus was hit as well.
            if (tempScatter > 0)
            {
                scatterTimer = 2;
                scattersLeft += tempScatter;
                tempScatter = 0;
				if (tempBonusState == 0 && specialAudio)
				{
					if (specialAudio.isPlaying)
						specialAudio.Stop();
					specialAudio.volume = audioInfo[2].audioVolume;
					specialAudio.PlayOneShot(audioInfo[2].audioClip);
				}
            }
            // Bonus hand-off: bonusPayout carries the line win, or the total bet when nothing won,
            // to the prefab chosen by bonusName. The machine is scaled to zero and this coroutine
            // waits frame by frame until bonusInProgress is no longer 1. It then restores scale
            // and camera and takes bonusPayout back as the payout.
            if (tempBonusState > 0)
            {
                inBonusGame = true;
                picks = tempBonusState;
				if (payout == 0)
					PlayerPrefs.SetInt ("bonusPayout", lineCount * betAmounts [currentBet]);
				else
					PlayerPrefs.SetInt ("bonusPayout", (int)payout);
                Vector3 camPosition = Camera.main.transform.position;
                Quaternion camRotation = Camera.main.transform.rotation;
                Vector3 camScale = Camera.main.transform.localScale;
                PlayerPrefs.SetInt ("bonusInProgress", 1);
				if (bonusName == "Cannon")
					Instantiate (shipsBonusGame);
				else if (bonusName == "Rapiere")
					Instantiate (mapBonusGame);
				else if (bonusName == "Pistols")
					Instantiate (barrelsBonusGame);
				transform.parent.localScale = new Vector3 (0, 0, 0);
				while (PlayerPrefs.GetInt ("bonusInProgress", 0) == 1)
					yield return null;
				transform.parent.localScale = new Vector3 (originalScale, originalScale, originalScale);
				Camera.main.transform.parent.position = camPosition;
				Camera.main.transform.parent.rotation = camRotation;
				Camera.main.transform.parent.localScale = camScale;
				if (vrEnabled)
					InputTracking.Recenter();
				payout = PlayerPrefs.GetInt ("bonusPayout");
				// Cleared so a later bonus starts from its own value.
				PlayerPrefs.SetInt ("bonusPayout", 0);
                inBonusGame = false;
            }
            // Pays either the line win or the bonus result, starting the effects by name so
            // HideWinningEffects can stop them.
            if (payout > 0)
            {
                AddCoins((int)payout);
                StartCoroutine("DisplayWinningEffects");
            }
			// Buttons come back only when no free spins are queued; the spin button's child grows
			// back over 0.25 s.
			if (scattersLeft == 0)
			{
				LightenButtons();
				float t = 0;
				while (t < 1)
				{
					spinButton.transform.GetChild (0).localScale = new Vector3 (t, t, t);
					yield return null;
					t += Time.deltaTime / 0.25f;
				}
				spinButton.transform.GetChild (0).localScale = new Vector3 (1, 1, 1);
			}
			// Tries every face slot, but only slots marked above that have animation frames
			// actually play.
			for (int i = 0; i < reelInfo.Length; i++)
			{
				StartCoroutine(CheckForAnimatedIcons(i, reelInfo[i].slotOrder.Length - 1));
				StartCoroutine(CheckForAnimatedIcons(i, reelInfo[i].slotOrder.Length - 2));
				StartCoroutine(CheckForAnimatedIcons(i, reelInfo[i].slotOrder.Length - 3));
			}
			UpdateText ();
			// Autospin waits 1.75 s per winning line, so each line is shown once before the next
			// spin. A three-icon bonus with no winning line still waits 1.75 s.
			if (autospin && scattersLeft == 0 && GetCoins () > 0)
			{
				if (tempBonusState == 3 && winningLines == 0)
					winningLines = 1;
				yield return new WaitForSeconds (winningLines * 1.75f);
				if (!spinning)
					gameObject.SendMessage (ButtonInfo.FunctionType.Spin.ToString (), lineCount * betAmounts [currentBet]);
			}
        }
    }

    /// <summary>
    /// Shows the intro object for the bonus that was hit, chosen by name, for its fixed length.
    /// When no bonus reached the required count and a winning line held a wild, it shows the skulls
    /// instead; otherwise it returns at once.
    /// </summary>
    public IEnumerator ShowEffects()
    {
        if (currentBonusCount >= requiredBonusCount)
        {
			if (bonusName == "Rapiere")
			{
				piratka.SetActive (true);
				yield return new WaitForSeconds (4.1f);
				piratka.SetActive (false);
			}
			else
				if (bonusName == "Cannon")
			{
				cannons.SetActive (true);
				yield return new WaitForSeconds (4.5f);
				cannons.SetActive (false);
			}
			else
				if (bonusName == "Pistols")
			{
				pistols.SetActive (true);
				yield return new WaitForSeconds (3.9f);
				pistols.SetActive (false);
			}
        }
        else
			if (wildWinner)
			{
				skulls.SetActive (true);
				yield return new WaitForSeconds (3.5f);
				skulls.SetActive (false);
			}
    }

    /// <summary>
    /// Called every frame from Update while free spins remain and no bonus runs. The timer counts
    /// down only while idle and is held at 3 during a spin, so each free spin starts 3 s after the
    /// previous one stops (2 s for the first). Spin(0) costs nothing, and the counter object is
    /// hidden after the last free spin.
    /// </summary>
    public void EngageScatters()
    {
        if (!scatterObject.activeSelf)
            scatterObject.SetActive(true);
        if (!spinning && !inBonusGame)
            scatterTimer -= Time.deltaTime;
        if (spinning)
            if (scatterTimer != 3)
                scatterTimer = 3;
        if (scatterTimer < 0)
        {
            Spin(0);
            scatterTimer = 3;
            scattersLeft--;
            if (scattersLeft == 0)
                scatterObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Sets up the pick bonus after a one-second pause. It clears win effects, fades the machine
    /// out through fadeValue, hides the reels, starts the bonus animation and looping music, and
    /// sets each item's value to winningAmounts[j] times the per-line bet, so 50 at bet 10 is 500.
    /// winningAmounts needs at least as many entries as bonusItemInfo.
    /// </summary>
    public IEnumerator BonusFade()
    {
        yield return new WaitForSeconds(1);
        tempBonusState = 0;
        HideWinningEffects();
        coinShowerEmission = coinShower.emission;
        coinShowerEmission.enabled = false;
        for (int j = 0; j < linesInfo.lineInfo.Length; j++)
            linesInfo.lineInfo[j].lineParent.SetActive(false);
        fadeValue = 0;
        foreach (ReelInfo reel in reelInfo)
            reel.reel.SetActive(false);
        if (audioInfo.Length > 4)
			specialAudio.PlayOneShot(audioInfo[4].audioClip);
        bonusInfo.bonusBackground.GetComponent<Animation>().Play("BonusStart");
		if (audioInfo.Length > 5)
		{
			bonusInfo.bonusBackground.GetComponent<AudioSource>().loop = true;
			bonusInfo.bonusBackground.GetComponent<AudioSource>().clip = audioInfo [5].audioClip;
			bonusInfo.bonusBackground.GetComponent<AudioSource>().Play ();
		}
        for (int j = 0; j < bonusInfo.bonusItemInfo.Length; j++)
        {
            bonusInfo.bonusItemInfo[j].@object.GetComponent<Renderer>().enabled = true;
            bonusInfo.bonusItemInfo[j].@object.GetComponent<Collider>().enabled = true;
            bonusInfo.bonusItemInfo[j].@object.GetComponent<BonusObjectValue>().Value = bonusInfo.winningAmounts[j] * betAmounts[currentBet];
        }
    }
    
    /// <summary>
    /// Fisher–Yates shuffle in place. Random.Range with ints excludes its upper bound, so i + 1
    /// lets an element stay where it is.
    /// </summary>
    public void RandomArrangement(float[] values)
    {
        for (int i = values.Length - 1; i > 0; i--)
        {
            int randomIndex = Random.Range(0, i + 1);
            float temp = values[i];
            values[i] = values[randomIndex];
            values[randomIndex] = temp;
        }
    }

    public IEnumerator CheckPicks()
    {
        if (picks == 0)
        {
            yield return new WaitForSeconds(1);
            StartCoroutine(EndBonusGame());
        }
    }

    /// <summary>
    /// Shows every item's value for 2 s, then hides them, plays the end animation if it exists,
    /// fades the machine back in and pays bonusWinnings with the win effects. One second later it
    /// stops the bonus music and shows the reels again. picks is zeroed first, so later clicks are
    /// ignored.
    /// </summary>
    public IEnumerator EndBonusGame()
    {
        picks = 0;
        bonusInfo.bonusInfoParent.SetActive(false);
        for (int i = 0; i < bonusInfo.bonusItemInfo.Length; i++)
        {
            bonusInfo.bonusItemInfo[i].@object.GetComponent<Renderer>().enabled = false;
            bonusInfo.bonusItemInfo[i].@object.GetComponent<Collider>().enabled = false;
            bonusInfo.bonusItemInfo[i].@object.GetComponent<BonusObjectValue>().displayValue = true;
        }
        yield return new WaitForSeconds(2);
        for (int i = 0; i < bonusInfo.bonusItemInfo.Length; i++)
        {
            bonusInfo.bonusItemInfo[i].@object.GetComponent<BonusObjectValue>().displayValue = false;
            // Opacity is reset so that OnGUI fades the labels in again next time.
            bonusInfo.bonusItemInfo[i].valueOpacity = 0;
        }
		// The Animation indexer gives null when no clip named BonusEnd exists, so the end
		// animation is skipped.
		if (bonusInfo.bonusBackground.GetComponent<Animation>()["BonusEnd"])
			bonusInfo.bonusBackground.GetComponent<Animation>().Play("BonusEnd");
		if (audioInfo.Length > 7)
			if (audioInfo[7].audioClip)
			{
				specialAudio.GetComponent<AudioSource>().volume = audioInfo[7].audioVolume;
				specialAudio.GetComponent<AudioSource>().PlayOneShot(audioInfo[7].audioClip);
			}
        inBonusGame = false;
        yield return new WaitForSeconds(1);
        fadeValue = 1;
        AddCoins(bonusWinnings);
        StartCoroutine("DisplayWinningEffects");
        bonusWinnings = 0;
        UpdateText();
        yield return new WaitForSeconds(1);
        if (bonusInfo.bonusBackground.GetComponent<AudioSource>().isPlaying)
            bonusInfo.bonusBackground.GetComponent<AudioSource>().Stop();
        foreach (ReelInfo reel in reelInfo)
            reel.reel.SetActive(true);
    }

    /// <summary>
    /// Adds a line, wrapping from all lines back to 1; ignored during a spin or bonus.
    /// </summary>
    public void IncreaseLines()
    {
        if (!spinning && !inBonusGame && !scatterSpinning)
        {
            if(lineCount < linesInfo.lineInfo.Length)
                lineCount ++;
			else
				lineCount = 1;
			UpdateText();
			SetVisuals ();
        }
    }

    /// <summary>
    /// Removes a line, wrapping from 1 to all lines.
    /// </summary>
    public void DecreaseLines()
    {
        if (!spinning && !inBonusGame && !scatterSpinning)
        {
			if (lineCount > 1)
				lineCount--;
			else
				lineCount = linesInfo.lineInfo.Length;
			UpdateText();
			SetVisuals ();
        }
    }

    /// <summary>
    /// Shows the drawings of the first lineCount lines and hides the rest; i counts from 1, so line
    /// i is entry i - 1.
    /// </summary>
    public void SetVisuals()
    {
		HideWinningEffects ();
        for (int i = 1; i < linesInfo.lineInfo.Length + 1; i ++)
        {
            if (i <= lineCount)
                linesInfo.lineInfo[i - 1].lineParent.SetActive(true);
            if (i > lineCount)
                linesInfo.lineInfo[i - 1].lineParent.SetActive(false);
        }
    }

    /// <summary>
    /// Steps the bet index up, wrapping from maxBet to 0.
    /// </summary>
    public void IncreaseBet()
    {
        if (!spinning && !inBonusGame && !scatterSpinning)
        {
            if (currentBet == maxBet)
				currentBet = 0;
			else
				currentBet++;
			UpdateText();
        }
    }

    /// <summary>
    /// Steps the bet index down, wrapping from 0 to maxBet.
    /// </summary>
    public void DecreaseBet()
    {
        if (!spinning && !inBonusGame && !scatterSpinning)
        {
			if (currentBet == 0)
				currentBet = maxBet;
			else
				currentBet--;
			UpdateText();
        }
    }

    /// <summary>
    /// Caches face cell positions, moved half a pitch right and 0.5 toward negative z, and turns
    /// each line's per-reel rows into faceIcons indices. Rows 1, 0, 2, 1, 1 give indices 1, 3, 8,
    /// 10, 13.
    /// </summary>
    public void GenerateLineInfo()
    {
        for (int i = 0; i < reelInfo.Length; i++)
            for (int j = 0; j < 3; j ++)
				linePositions[i * 3 + j] = (reelInfo[i].slotOrder[reelInfo[i].slotOrder.Length - 1 - j].sprite.transform.position + new Vector3(reelInfo[i].slotOrder[reelInfo[i].slotOrder.Length - 1 - j].size.x / 2, 
					0, -0.5f));
        for (int i = 0; i < linesInfo.lineInfo.Length; i ++)
            if (linesInfo.lineInfo[i].lineParent)
            {
                linesInfo.lineInfo[i].lineParent.SetActive(false);
                // Sized to five entries, one per reel, whatever the inspector held.
                System.Array.Resize<int>(ref linesInfo.lineInfo[i].lineNumbers, 5);
                linesInfo.lineInfo[i].lineNumbers[0] = (int)linesInfo.lineInfo[i].LineNumbers.firstReel;
                linesInfo.lineInfo[i].lineNumbers[1] = (int)linesInfo.lineInfo[i].LineNumbers.secondReel + 3;
                linesInfo.lineInfo[i].lineNumbers[2] = (int)linesInfo.lineInfo[i].LineNumbers.thirdReel + 6;
                linesInfo.lineInfo[i].lineNumbers[3] = (int)linesInfo.lineInfo[i].LineNumbers.forthReel + 9;
                linesInfo.lineInfo[i].lineNumbers[4] = (int)linesInfo.lineInfo[i].LineNumbers.fifthReel + 12;
            }
    }

    /// <summary>
    /// Builds one inactive line object with five child LineRenderer segments under a shared
    /// LineManager object, which is made on first use. CreateLine only sets the flag, so this runs
    /// on the next Update.
    /// </summary>
    public void GenerateNewLine()
    {
        if (!lines)
        {
            lines = new GameObject();
            lines.name = "LineManager";
        }
        GameObject newLine = new GameObject();
        newLine.AddComponent<LineRenderer>();
        newLine.name = "NewLine";
        for(int i = 0; i < 5; i ++)
        {
            GameObject newSegment = new GameObject();
            newSegment.AddComponent<LineRenderer>();
            newSegment.name = "Segment " + i.ToString();
            newSegment.transform.parent = newLine.transform;
        }
        newLine.transform.parent = lines.transform;
        newLine.SetActive(false);
        generatingLine = false;
    }

    /// <summary>
    /// Draws line ID from left to right. The parent renderer runs from the line's box to the first
    /// cell, segment i runs from cell i to cell i + 1, and the last segment ends 5 units past the
    /// fifth cell. Each segment takes its material from the one before it, so all of them match the
    /// parent's.
    /// </summary>
    public void LineVisuals(int ID)
    {
        LineRenderer firstLR = linesInfo.lineInfo[ID].lineParent.GetComponent<LineRenderer>();
        firstLR.SetPosition(0, linesInfo.lineInfo[ID].lineBoxPosition + new Vector3(0.5f, 0, -0.5f));
        firstLR.SetPosition(1, linePositions[linesInfo.lineInfo[ID].lineNumbers[0]]);
        firstLR.startWidth = linesInfo.lineWidth;
        firstLR.endWidth = linesInfo.lineWidth;
        Transform parentTransform = linesInfo.lineInfo[ID].lineParent.transform;
        for (int i = 0; i < 5; i++)
        {
            Transform childTransform = linesInfo.lineInfo[ID].lineParent.transform.GetChild(i);
            childTransform.GetComponent<Renderer>().material = parentTransform.gameObject.GetComponent<Renderer>().sharedMaterial;
            LineRenderer tempLR = childTransform.GetComponent<LineRenderer>();
            tempLR.SetPosition(0, linePositions[linesInfo.lineInfo[ID].lineNumbers[i]]);
            tempLR.startWidth = linesInfo.lineWidth;
            tempLR.endWidth = linesInfo.lineWidth;
            if (i < 4)
            {
                tempLR.SetPosition(1, linePositions[linesInfo.lineInfo[ID].lineNumbers[i + 1]]);
            }
            else
            {
                tempLR.SetPosition(1, linePositions[linesInfo.lineInfo[ID].lineNumbers[i]] + new Vector3(5, 0, -0.5f));
            }
            parentTransform = childTransform;
        }
    }

    /// <summary>
    /// Mirror of LineVisuals for right-hand counting: the parent runs from the box to the fifth
    /// cell, segments run leftward, and the last ends 5 units before the first cell.
    /// </summary>
    public void ReverseLineVisuals(int ID)
    {
        LineRenderer firstLR = linesInfo.lineInfo[ID].lineParent.GetComponent<LineRenderer>();
        firstLR.SetPosition(0, linesInfo.lineInfo[ID].lineBoxPosition - new Vector3(0.5f, 0, -0.5f));
        firstLR.SetPosition(1, linePositions[linesInfo.lineInfo[ID].lineNumbers[4]]);
        firstLR.startWidth = linesInfo.lineWidth;
        firstLR.endWidth = linesInfo.lineWidth;
        Transform parentTransform = linesInfo.lineInfo[ID].lineParent.transform;
        for (int i = 4; i > -1; i--)
        {
            Transform childTransform = linesInfo.lineInfo[ID].lineParent.transform.GetChild(i);
            childTransform.GetComponent<Renderer>().sharedMaterial = parentTransform.GetComponent<Renderer>().sharedMaterial;
            LineRenderer tempLR = childTransform.GetComponent<LineRenderer>();
            tempLR.SetPosition(0, linePositions[linesInfo.lineInfo[ID].lineNumbers[i]]);
            tempLR.startWidth = linesInfo.lineWidth;
            tempLR.endWidth = linesInfo.lineWidth;
            if (i > 0)
            {
                tempLR.SetPosition(1, linePositions[linesInfo.lineInfo[ID].lineNumbers[i - 1]]);
            }
            else
            {
                tempLR.SetPosition(1, linePositions[linesInfo.lineInfo[ID].lineNumbers[i]] - new Vector3(5, 0, -0.5f));
            }
            parentTransform = childTransform;
        }
    }

    /// <summary>
    /// Replaces the reel array with five fresh, empty reel objects under the machine's parent, each
    /// with its own AudioSource for the stop sound. RemovePreviousReels has to run first, or the
    /// old objects stay in the scene.
    /// </summary>
    public void UpdateAmountOfReels()
    {
        System.Array.Resize<ReelInfo>(ref reelInfo, 5);
        for (int i = 0; i < reelInfo.Length; i++)
        {
            reelInfo[i] = new ReelInfo();
            reelInfo[i].reel = new GameObject();
            reelInfo[i].reel.name = "Reel " + i;
            reelInfo[i].reel.transform.parent = transform.parent;
            reelInfo[i].reel.transform.localScale = new Vector3(1, 1, 1);
            reelInfo[i].reel.transform.localPosition = new Vector3(0, 0, 0);
            reelInfo[i].reel.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            reelInfo[i].reel.AddComponent<AudioSource>();
            reelInfo[i].reel.GetComponent<AudioSource>().playOnAwake = false;
        }
    }

    /// <summary>
    /// Fills every reel with slot objects and icon IDs, then places each reel one pitch low and
    /// sets its target. The three face slots at the top of each strip decide the result and are
    /// drawn by one of two rules, chosen per build by the losing-spree counter; the other slots are
    /// uniform random icons.
    /// </summary>
    public void UpdateIconsPerReel()
    {
        int extraIcons = 0;
        int extraBonus = -1;
		bool forcedLine = false;
		// Forced builds run while losingCount is below maxLosingSpree. When the count reaches it,
		// one unforced build resets the count and draws a new limit from 4 to 8. Starting at 5,
		// builds 1–5 are forced, build 6 is not, then a new cycle begins.
		if (losingCount < maxLosingSpree)
		{
			forcedLine = true;
			losingCount++;
		}
		else
			if (losingCount != 0)
		{
			losingCount = 0;
			maxLosingSpree = Random.Range (4, 9);
		}
        for (int i = 0; i < reelInfo.Length; i++)
        {
			int offsetID = i * iconsPerReelDifference;
			// Reel i has iconsPerReel + i * iconsPerReelDifference slots; with 20 and 5, reel 4
			// has 40.
			int currentIconsPerReel = iconsPerReel + offsetID;
			System.Array.Resize<SlotInfo>(ref reelInfo[i].slotOrder, currentIconsPerReel);
            // An extra random icon sits one pitch above the top slot, at index n, so something
            // shows there while the reel scrolls. It is a child of the reel and is destroyed with
            // it.
            GameObject sprite = new GameObject();
            sprite.AddComponent<SpriteRenderer>();
            sprite.name = "First Slot";
            sprite.GetComponent<SpriteRenderer>().sprite = iconInfo[Random.Range(0, iconInfo.Length)].sprite;
            sprite.transform.parent = reelInfo[i].reel.transform;
            sprite.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            sprite.transform.localScale = new Vector3(iconSize, iconSize, 1);
            sprite.transform.localPosition = new Vector3(0, reelInfo[i].reel.transform.localPosition.y + (currentIconsPerReel) * (512 * iconSize/ 100), 0);
            // Each reel allows at most one bonus icon in unforced builds.
            int forceBonus = 0;
            for (int j = 0; j < currentIconsPerReel; j++)
            {
                reelInfo[i].slotOrder[j] = new SlotInfo();
                GameObject parentSprite = new GameObject();
                parentSprite.AddComponent<SpriteRenderer>();
                parentSprite.name = "Slot " + j;
                reelInfo[i].slotOrder[j].sprite = parentSprite;
                // Hidden highlight frame; DisplayWinningEffects and HideLines reach it as child 0
                // of the slot.
                GameObject frame = new GameObject();
                frame.AddComponent<SpriteRenderer>();
                frame.GetComponent<SpriteRenderer>().sprite = frameSprite;
                frame.GetComponent<SpriteRenderer>().sortingOrder = 1;
                frame.name = "Frame";
                frame.transform.parent = parentSprite.transform;
                frame.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                frame.transform.localScale = new Vector3(2, 2, 1);
                frame.SetActive(false);
                parentSprite.transform.parent = reelInfo[i].reel.transform;
                reelInfo[i].slotOrder[j].sprite.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                reelInfo[i].slotOrder[j].sprite.transform.localScale = new Vector3(iconSize, iconSize, 1);
                if (iconInfo.Length > 0)
                {
                    int tempID = 0;
                    // Only the top three slots, the face, use the weighted or forced draws.
                    if (j >= currentIconsPerReel - 3)
                    {
                        int rollCount = 0;
						if (forcedLine)
						{
							// Forced rule, reel 0: no wild or bonus icon.
							if (i == 0)
							{
								for (; rollCount < 20; rollCount++)
								{
									tempID = Random.Range (0, iconInfo.Length);
									if (iconInfo [tempID].iconType != IconInfo.IconType.Wild && iconInfo [tempID].iconType != IconInfo.IconType.Bonus)
										break;
								}
							}
							else
								if (i == 1)
							{
								for (; rollCount < 20; rollCount++)
								{
									bool inList = false;
									tempID = Random.Range (0, iconInfo.Length);
									// k covers reel 0's three face slots, so reel 1's face avoids
									// every icon on reel 0's face as well as wilds and bonuses. In
									// left-to-right counting this keeps the first two reels from
									// matching, unless all 20 rolls fail and the last draw is
									// kept.
									for (int k = currentIconsPerReel - offsetID - 3; k < currentIconsPerReel - offsetID; k++)
										if (reelInfo [i - 1].slotOrder [k].ID == tempID)
										{
											inList = true;
											break;
										}
									if (!inList && iconInfo [tempID].iconType != IconInfo.IconType.Wild && iconInfo [tempID].iconType != IconInfo.IconType.Bonus)
										break;
								}
							}
							else
							{
								// Forced rule, reels 2 to 4: anything but a bonus icon.
								for (; rollCount < 20; rollCount++)
								{
									tempID = Random.Range (0, iconInfo.Length);
									if (iconInfo [tempID].iconType != IconInfo.IconType.Bonus)
										break;
								}
							}
						}
						else
						{
							// Unforced rule: a drawn icon is kept with probability 1 / (frequency
							// + 1). Frequency 0 is always kept and frequency 3 one time in four.
							// After 20 rejections the last drawn ID stays.
							while (rollCount < 20)
							{
								tempID = Random.Range (0, iconInfo.Length);
								float prob = iconInfo [tempID].frequency + 1;
								float roll = Random.value;
								if (1 / prob > roll)
								{
									// Every bonus icon in one build uses the first bonus ID drawn.
									// It is rejected on reel 0, after three have been placed, or
									// when this reel already has one.
									if (iconInfo [tempID].iconType == IconInfo.IconType.Bonus)
									{
										if (extraBonus < 0)
											extraBonus = tempID;
										else
											tempID = extraBonus;
										if (i == 0 || extraIcons == 3 || forceBonus == 1)
										{
											rollCount++;
											continue;
										}
										else
										{
											forceBonus++;
											extraIcons++;
											break;
										}
									}
									break;
								}
								else
								{
									rollCount++;
								}
							}
						}
                    }
                    else
                        tempID = Random.Range(0, iconInfo.Length);
                    if (!iconsSet)
                        reelInfo[i].slotOrder[j].ID = tempID;
                    // Slots 0..2 show the previous face with the rows reversed, because slot 0 is
                    // the lowest. Slot 0 takes row 2, slot 1 row 1 and slot 2 row 0, the top.
                    if (iconsSet)
                        if (j < 3)
                        {
                            int faceRow = Mathf.Abs(j - 2);
							reelInfo[i].slotOrder[j].ID = prevFaceIcons[i * 3 + faceRow];
                        }
                        else
                            reelInfo[i].slotOrder[j].ID = tempID;
                    reelInfo[i].slotOrder[j].sprite.GetComponent<SpriteRenderer>().sprite = iconInfo[reelInfo[i].slotOrder[j].ID].sprite;
                    // Square slot size; each slot sits one pitch above the last, with slot j at
                    // height j times the pitch.
                    reelInfo[i].slotOrder[j].size = new Vector2(512 * iconSize / 100, 512 * iconSize / 100);
                    reelInfo[i].slotOrder[j].sprite.transform.localPosition = new Vector3(0, reelInfo[i].reel.transform.localPosition.y + j * reelInfo[i].slotOrder[j].size.y, 0);
                }
            }
			// Starting one pitch low puts slots 0..2 on screen at -pitch, 0 and +pitch.
			RepositionReel(i, -reelInfo[i].slotOrder[0].size.y, reelInfo[0].slotOrder[0].size.x);
			int offsetSlot = iconsPerReel + offsetID - 2;
			// The target is -(n - 2) times the pitch, which brings the top three slots into those
			// same places. With n 30 and pitch 5.12, the target is -143.36.
			reelInfo[i].targetPosition = reelInfo[i].slotOrder[0].size.y * -(offsetSlot);
        }
        prevIconCount = iconsPerReel;
    }

	/// <summary>
	/// Sets the reel's height to yPos and spaces the reels around the centre. With five reels,
	/// iconX 5.12 and reelsOffset 1, reel 0 sits at -14.8 and reel 4 at 9.68.
	/// </summary>
	public void RepositionReel(int ID, float yPos, float iconX)
	{
		reelInfo [ID].reel.transform.localPosition = new Vector3 (reelInfo [ID].reel.transform.localPosition.x, yPos, reelInfo [ID].reel.transform.localPosition.z);
		reelInfo [ID].reel.transform.localPosition = new Vector3 (ID * iconX - iconX * 2.5f + (ID - reelInfo.Length / 2) * (reelsOffset),
			reelInfo [ID].reel.transform.localPosition.y, reelInfo [ID].reel.transform.localPosition.z);
	}

    public void CreateLine()
    {
        generatingLine = true;
    }

    /// <summary>
    /// DestroyImmediate also works in edit mode, where Destroy is not allowed. Destroying a reel
    /// also destroys its children, including the extra top icon.
    /// </summary>
    public void RemovePreviousReels()
    {
        if (reelInfo.Length > 0)
			foreach (ReelInfo reel in reelInfo)
			{
				if (reel.slotOrder.Length > 0)
					for (int j = 0; j < reel.slotOrder.Length; j++)
						DestroyImmediate (reel.slotOrder [j].sprite);
				DestroyImmediate (reel.reel);
			}
    }

	/// <summary>
	/// Credits the balance, animates the label upward and adds the amount to this round's total win
	/// shown by UpdateTotalWin.
	/// </summary>
	public void AddCoins(int amount)
	{
		int startValue = PlayerPrefs.GetInt ("coins", 0);
		PlayerPrefs.SetInt ("coins", startValue + amount);
		StartCoroutine (AnimateCoinsLabel (startValue, startValue + amount));
		totalPayout += amount;
	}

    /// <summary>
    /// During a bonus, draws each revealed item's value as a label that fades in near its screen
    /// position, then draws the pay table window while showPayTable is set.
    /// </summary>
    public void OnGUI()
    {
        if (inBonusGame)
            foreach (BonusItemInfo bonusItem in bonusInfo.bonusItemInfo)
                if (bonusItem.@object)
                {
                    BonusObjectValue objectValue = bonusItem.@object.GetComponent<BonusObjectValue>();
                    if (objectValue.displayValue)
                    {
						Vector3 vector = bonusInfo.bonusCamera.WorldToScreenPoint (bonusItem.@object.transform.localPosition);
                        // Screen points count y from the bottom and GUI from the top, so y is
                        // flipped; the label sits 15 px to the right.
                        Vector2 worldLocation = new Vector2(vector.x + 15, Screen.height - vector.y);
                        bonusItem.valueOpacity = Mathf.Lerp(bonusItem.valueOpacity, 1, Time.deltaTime);
                        GUI.color = new Color(1, 1, 1, bonusItem.valueOpacity);
                        GUI.Label(new Rect(worldLocation.x - 25,
                            worldLocation.y - 15,
							50, 30), objectValue.Value.ToString());
                    }
                }
        GUI.color = Color.white;
        if (showPayTable)
        {
			// A centred 410 by 330 box holding the pay table image and a close button in its
			// top-right corner.
			GUI.BeginGroup(new Rect(Screen.width / 2 - 205, Screen.height / 2 - 165, 410, 330), "PayTable", "Box");
            GUI.DrawTexture(new Rect(5, 25, 400, 300), payTableImage);
            if (GUI.Button(new Rect(380, 2.5f, 25, 20), "X"))
                showPayTable = false;
            GUI.EndGroup();
        }
    }
}
