/*
 * Each test builds a fresh scene, through Start or directly, and sets PlayerPrefs before the first
 * frame. Time moves only through Host.Frame in steps of 0.02 seconds, so results depend on how
 * many frames run. The helpers share the slots field, and each Start replaces it, so a test that
 * calls Start twice checks two separate scenes. Land writes a chosen face over whatever the spin
 * produced and pays it at once, which lets a test fix an outcome while the reels still move. Coins
 * reads the stored balance, which can run ahead of the counting coinsText.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Each of the slot machine's jobs through the example's scene and the stand-in's frame loop, then the payout rules under them.
public class VegasSlotsTests
{
    // Face icons by reel then row (top, middle, bottom), as faceIcons holds them. Icons: 0 Skull (wild), 1 Anchor, 2 Compass (pays two),
    // 3 Rum, 4 Hook, 5 Barrel, 6 Chest, 7 Parrot, 8 Coin, 9 Map (scatter), 10 Cannon, 11 Rapiere, 12 Pistols (bonus), 13 Ship.
    static readonly int[] Losing = { 1, 3, 4, 5, 6, 7, 1, 3, 4, 5, 6, 7, 1, 3, 4 };
    static readonly int[] ThreeAnchorsInTheMiddle = { 3, 1, 4, 5, 1, 6, 7, 1, 8, 3, 4, 5, 6, 7, 8 };
    VegasSlots slots;

    /// <summary>
    /// The prefs are set after Build and before the first frame, which is when the machine reads
    /// them.
    /// </summary>
    VegasSlots Start(int coins = 1000, int vrEnabled = 0, int lowEnd = 0)
    {
        slots = SlotScene.Build();
        PlayerPrefs.SetInt("coins", coins);
        PlayerPrefs.SetInt("vrEnabled", vrEnabled);
        PlayerPrefs.SetInt("lowEnd", lowEnd);
        Host.Frame(0.02f);
        return slots;
    }

    /// <summary>
    /// until is checked before every frame, so the run ends on the first frame where it holds, and
    /// seconds is only a cap. The float sum makes the frame count about seconds / 0.02.
    /// </summary>
    static void Run(float seconds, Func<bool> until = null)
    {
        for (float t = 0; t < seconds && (until == null || !until()); t += 0.02f)
            Host.Frame(0.02f);
    }

    /// <summary>
    /// One click on the button's object, then one frame for it to take effect.
    /// </summary>
    void Press(ButtonInfo.FunctionType type)
    {
        slots.Click(SlotScene.Button(slots, type));
        Host.Frame(0.02f);
    }

    string Text(DisplayInfo.FunctionType type) => slots.displayInfo.First(display => display.functionType == type).textObject.text;

    // Sets the face icons through the reels' slots in place of the spin's own, then pays them as Spin does.
    void Land(int[] face, params (int index, int id)[] changes)
    {
        // Copied so that the shared face arrays stay unchanged for later tests.
        face = (int[])face.Clone();
        foreach (var change in changes)
            face[change.index] = change.id;
        // Face index i is reel i / 3 and row i % 3, and row 0 is the last slot: index 7 is reel 2,
        // middle row, slot Length - 2.
        for (int i = 0; i < 15; i++)
            slots.reelInfo[i / 3].slotOrder[slots.reelInfo[i / 3].slotOrder.Length - 1 - i % 3].ID = face[i];
        slots.PopulateFaceIcons();
        // Reset so that each Land counts scatters from zero.
        slots.tempScatter = 0;
        slots.CalculatePayout();
    }

    int Coins => PlayerPrefs.GetInt("coins");

    [Fact]
    public void Start_BuildsFiveReelsOfIconsAndShowsTheTexts()
    {
        // The stored coins show at once in coinsText, with no counting.
        Start(coins: 730);
        Assert.Equal(5, slots.reelInfo.Length);
        foreach (ReelInfo reel in slots.reelInfo)
            for (int row = 1; row <= 3; row++)
            {
                SlotInfo slot = reel.slotOrder[reel.slotOrder.Length - row];
                Assert.Same(slots.iconInfo[slot.ID].sprite, slot.sprite.GetComponent<SpriteRenderer>().sprite);
            }
        // The starting texts: 5 lines, a bet of 10, a total bet of 50 and an empty win.
        Assert.Equal(new[] { "5", "10", "50", "" }, slots.displayInfo.Select(display => display.textObject.text));
        Assert.Equal("730", slots.coinsText.text);
        // Regenerates the reels five times and needs the last icon, Ship, in at least one set.
        Assert.Contains(Enumerable.Range(0, 5).SelectMany(_ => { slots.GenerateNewReels(); return slots.reelInfo.SelectMany(reel => reel.slotOrder).ToArray(); }),
            slot => slot.ID == slots.iconInfo.Length - 1);
    }

    [Theory]
    [InlineData(0, 0, 1920, 1080, 8.37f, 16, -20.1f)]
    [InlineData(0, 0, 1024, 768, 10, 17.56f, -21)]
    [InlineData(1, 0, 1920, 1080, 13, 19.4f, -22.1f)]
    [InlineData(1, 1, 1920, 1080, 18, 21.15f, -23.15f)]
    public void Start_LaysOutTheMachineForVrLowEndAndAspect(int vr, int lowEnd, int width, int height, float z, float mask1, float mask2)
    {
        // Builds without Start, since the screen size must be in place before the first frame lays
        // out the machine.
        slots = SlotScene.Build();
        Screen.width = width;
        Screen.height = height;
        PlayerPrefs.SetInt("vrEnabled", vr);
        PlayerPrefs.SetInt("lowEnd", lowEnd);
        Host.Frame(0.02f);
        Assert.Equal(z, slots.transform.parent.localPosition.z);
        Assert.Equal(mask1, slots.mask1.localPosition.y);
        Assert.Equal(mask2, slots.mask2.localPosition.y);
    }

    [Fact]
    public void Spin_TakesTheBetAndPaysTheWinningLines()
    {
        Start();
        Press(ButtonInfo.FunctionType.Spin);
        Assert.True(slots.spinning);
        // Five lines at 10 take 50 from 1000.
        Assert.Equal(950, Coins);
        Land(ThreeAnchorsInTheMiddle);
        Run(30, () => !slots.spinning);
        Assert.Equal(new[] { 50, 0, 0, 0, 0 }, slots.linesInfo.lineInfo.Select(line => line.winningValue));
        Assert.Equal(1000, Coins);
        Assert.True(slots.coinShower.emission.enabled);
        Run(0.5f);
        // After half a second, the text is still counting from 950 toward the stored 1000.
        Assert.InRange(int.Parse(slots.coinsText.text), 951, 999);
        Run(3);
        Assert.Equal("50", Text(DisplayInfo.FunctionType.TotalWin));
        Assert.Equal("1000", slots.coinsText.text);
    }

    [Fact]
    public void Spin_NeedsTheTotalBetAndDarkensTheButtonsWithNoCoins()
    {
        // 49 is below the total bet of 50, so nothing spins, yet the buttons stay lit; at 0 coins
        // they go dark.
        Start(coins: 49);
        Press(ButtonInfo.FunctionType.Spin);
        Assert.False(slots.spinning);
        Assert.Equal(49, Coins);
        Assert.True(slots.spinButton.interactable);
        Start(coins: 0);
        Press(ButtonInfo.FunctionType.Spin);
        Assert.False(slots.spinning);
        Assert.False(slots.spinButton.interactable);
    }

    [Fact]
    public void Spin_StartsFromARaycastClickAndAVrTouch()
    {
        Start();
        // A screen point on the spin button is enough, through its collider.
        slots.Click(Camera.main.WorldToScreenPoint(SlotScene.Button(slots, ButtonInfo.FunctionType.Spin).transform.position));
        Assert.True(slots.spinning);
        Assert.Equal(950, Coins);
        Start(vrEnabled: 1);
        // With VR on, a touch that begins starts a spin.
        Input.AddTouch(new Touch { phase = TouchPhase.Began });
        Host.Frame(0.02f);
        Assert.True(slots.spinning);
    }

    [Fact]
    public void BetAndLines_StepAndWrapAround()
    {
        Start();
        Press(ButtonInfo.FunctionType.IncreaseLines);
        Assert.Equal("1", Text(DisplayInfo.FunctionType.LineCount));
        Assert.Equal(new[] { true, false, false, false, false }, slots.linesInfo.lineInfo.Select(line => line.lineParent.activeSelf));
        Press(ButtonInfo.FunctionType.DecreaseLines);
        Assert.Equal("5", Text(DisplayInfo.FunctionType.LineCount));
        // Four decreases from 10 end at 1000, and one increase then gives 1, so the bet wraps at
        // both ends; the total is 5 × 1000.
        for (int i = 0; i < 4; i++)
            Press(ButtonInfo.FunctionType.DecreaseBet);
        Assert.Equal("1000", Text(DisplayInfo.FunctionType.BetAmount));
        Assert.Equal("5000", Text(DisplayInfo.FunctionType.TotalBet));
        Press(ButtonInfo.FunctionType.IncreaseBet);
        Assert.Equal("1", Text(DisplayInfo.FunctionType.BetAmount));
    }

    [Fact]
    public void MaxBet_SpinsTheLargestBetAffordableOnAllLines()
    {
        Start(coins: 880);
        // Dropping to 4 lines first shows that MaxBet plays all five again: 150 × 5 = 750 fits in
        // 880 and leaves 130.
        Press(ButtonInfo.FunctionType.DecreaseLines);
        Press(ButtonInfo.FunctionType.MaxBet);
        Assert.True(slots.spinning);
        Assert.Equal(130, Coins);
        Assert.Equal(new[] { "5", "150", "750" }, slots.displayInfo.Take(3).Select(display => display.textObject.text));
        // 4 coins cannot pay even five lines at 1, so nothing spins.
        Start(coins: 4);
        Press(ButtonInfo.FunctionType.DecreaseLines);
        Press(ButtonInfo.FunctionType.MaxBet);
        Assert.False(slots.spinning);
        Assert.Equal(4, Coins);
    }

    [Fact]
    public void Autospin_SpinsAgainAfterEachResultUntilTurnedOff()
    {
        Start();
        // Child 1, the On sign, shows that autospin is on; two losing spins at 50 then leave 900.
        Press(ButtonInfo.FunctionType.Autospin);
        Assert.True(SlotScene.Button(slots, ButtonInfo.FunctionType.Autospin).transform.GetChild(1).gameObject.activeSelf);
        Land(Losing);
        Run(30, () => !slots.spinning);
        Run(5, () => slots.spinning);
        Assert.True(slots.spinning);
        Assert.Equal(900, Coins);
        Land(Losing);
        // Turning autospin off during a spin lets that spin finish but starts no other, so the
        // coins stay at 900.
        Press(ButtonInfo.FunctionType.Autospin);
        Run(30, () => !slots.spinning);
        Run(5);
        Assert.False(slots.spinning);
        Assert.Equal(900, Coins);
    }

    [Fact]
    public void Scatters_GiveFreeSpinsThatTakeNoCoins()
    {
        Start(coins: 50);
        Press(ButtonInfo.FunctionType.Spin);
        // Four Maps on the middle row of reels 1 to 4 set the counter to 8, and the next spin is
        // free: the coins stay at 0 and the counter drops to 7.
        Land(Losing, (1, 9), (4, 9), (7, 9), (10, 9));
        Run(30, () => !slots.spinning);
        Host.Frame(0.02f);
        Assert.True(slots.scatterObject.activeSelf);
        Assert.Equal("8", slots.scatterCountObject.text);
        Run(5, () => slots.spinning);
        Host.Frame(0.02f);
        Assert.True(slots.spinning);
        Assert.Equal(0, Coins);
        Assert.Equal("7", slots.scatterCountObject.text);
    }

    void StartBonus(int bonusIcon, params (int index, int id)[] more)
    {
        Start();
        Press(ButtonInfo.FunctionType.Spin);
        // Three of the chosen bonus icon on the middle row of reels 1 to 3, plus any further
        // changes.
        Land(Losing, new[] { (1, bonusIcon), (4, bonusIcon), (7, bonusIcon) }.Concat(more).ToArray());
        // Waits at most 30 seconds for the machine to raise bonusInProgress.
        Run(30, () => PlayerPrefs.GetInt("bonusInProgress") == 1);
    }

    [Fact]
    public void Bonus_RunsThatBonusGameThenPaysBonusPayoutAndTheFreeSpins()
    {
        // Cannons start the ships game, and three Maps on the bottom row of reels 1 to 3 add free
        // spins; while the game runs, the machine's parent is scaled to 0.
        StartBonus(10, (2, 9), (5, 9), (8, 9));
        Assert.True(GameObject.Find("ShipsBonusGame(Clone)"));
        Assert.Equal(0, slots.transform.parent.localScale.x);
        Assert.Equal(50, PlayerPrefs.GetInt("bonusPayout"));
        // Plays the bonus game's part by setting a payout and clearing the flag; the machine then
        // shows itself again, adds the 120 and moves on to the free spins without taking coins.
        PlayerPrefs.SetInt("bonusPayout", 120);
        PlayerPrefs.SetInt("bonusInProgress", 0);
        Run(1);
        Assert.Equal(1, slots.transform.parent.localScale.x);
        Assert.Equal(950 + 120, Coins);
        Run(5, () => slots.spinning);
        Assert.True(slots.spinning);
        Assert.Equal(950 + 120, Coins);
    }

    [Fact]
    public void Bonus_PicksPayWhatTheItemsHold()
    {
        // Rapieres start the map game.
        StartBonus(11);
        Assert.True(GameObject.Find("MapBonusGame(Clone)"));
        float[] amounts = slots.bonusInfo.winningAmounts;
        // RandomArrangement reorders the array in place and keeps its values.
        slots.RandomArrangement(amounts);
        Assert.Equal(new float[] { 1, 2, 3, 5, 10, 20 }, amounts.OrderBy(amount => amount));
        // Over 40 shuffles of two values, the original order must come up at least once.
        Assert.Contains(Enumerable.Range(0, 40), _ => { float[] pair = { 1, 2 }; slots.RandomArrangement(pair); return pair[0] == 1; });
        slots.StartCoroutine(slots.BonusFade());
        Run(1.1f);
        float picked = 0;
        foreach (BonusItemInfo item in slots.bonusInfo.bonusItemInfo.Take(3))
        {
            BonusObjectValue value = item.@object.GetComponent<BonusObjectValue>();
            // Clicks each of the first three chests at its screen point through the bonus camera;
            // a picked chest shows its value as a GUI label.
            Input.PressMouse(slots.bonusInfo.bonusCamera.WorldToScreenPoint(item.@object.transform.position));
            Host.Frame(0.02f);
            Assert.True(value.displayValue);
            Assert.Contains(GUI.drawn, drawn => drawn.what == "label" && drawn.text == value.Value.ToString());
            picked += value.Value;
        }
        // The first three chests together pay the first three shuffled amounts times the bet of
        // 10.
        Assert.Equal(amounts.Take(3).Sum() * 10, picked);
        Run(5);
        Assert.Equal(950 + picked, Coins);
        PlayerPrefs.SetInt("bonusInProgress", 0);
        Run(1);
        Assert.Equal(950 + picked + 50, Coins);
    }

    [Fact]
    public void PayTable_ShowsTheWindowUntilItsXAndListsThePayouts()
    {
        Start();
        Press(ButtonInfo.FunctionType.PayTable);
        Assert.Contains(GUI.drawn, drawn => drawn.what == "texture" && drawn.text == "PayTable");
        Rect x = GUI.drawn.Single(drawn => drawn.text == "X").rect;
        // Presses the centre of the X button, with y flipped from GUI to screen coordinates; after
        // two frames, nothing is drawn.
        Input.PressMouse(new Vector3(x.x + x.width / 2, Screen.height - x.y - x.height / 2, 0));
        Host.Frame(0.02f);
        Host.Frame(0.02f);
        Assert.Empty(GUI.drawn);
        slots.UpdatePaytable();
        string Row(int row) => string.Join(" ", Enumerable.Range(0, 4).Select(column => slots.paytable.GetChild(row).GetChild(column).GetComponent<Text>().text));
        // Row 0 is Anchor, whose two pays 0 and shows as a dash; row 1 is Compass.
        Assert.Equal("- 5 20 50", Row(0));
        Assert.Equal("2 5 25 100", Row(1));
    }

    [Fact]
    public void LobbyAndShop_AskForTheLobbyAndOpenTheShop()
    {
        Start();
        Press(ButtonInfo.FunctionType.Lobby);
        // The lobby is asked for by name, and opening the shop darkens spin and autospin.
        Assert.Equal("Lobby", SceneManager.loadedScene);
        Press(ButtonInfo.FunctionType.GoToShop);
        Assert.True(SlotScene.Button(slots, ButtonInfo.FunctionType.GoToShop).transform.GetChild(0).gameObject.activeSelf);
        Assert.False(slots.autospinButton.interactable);
        Assert.False(slots.spinButton.interactable);
    }

    [Fact]
    public void LineTools_BuildALineLayItAlongItsRowsAndRebuildTheReels()
    {
        Start();
        // After one frame, CreateLine gives a LineManager whose first line has five children with
        // LineRenderers.
        slots.CreateLine();
        Host.Frame(0.02f);
        Transform newLine = GameObject.Find("LineManager").transform.GetChild(0);
        Assert.Equal(5, newLine.childCount);
        Assert.True(newLine.GetChild(4).GetComponent<LineRenderer>());
        slots.LineVisuals(3);
        Transform topLeft = slots.reelInfo[0].slotOrder[slots.reelInfo[0].slotOrder.Length - 1].sprite.transform;
        Vector3 expected = topLeft.position + new Vector3(slots.reelInfo[0].slotOrder[0].size.x / 2, 0, -0.5f);
        Assert.Equal(expected, slots.linesInfo.lineInfo[3].lineParent.transform.GetChild(0).GetComponent<LineRenderer>().GetPosition(0));
        // A new iconsPerReel rebuilds the reels on the next frame.
        slots.iconsPerReel = 20;
        Host.Frame(0.02f);
        Assert.Equal(20, slots.reelInfo[0].slotOrder.Length);
    }

    [Theory]
    [InlineData(3, 5)]
    [InlineData(4, 20)]
    [InlineData(5, 50)]
    public void Payout_PaysThreeFourAndFiveOfAKindFromTheLeft(int count, int multiplier)
    {
        Start();
        // Puts Anchors on the middle row of the first count reels, at face index reel * 3 + 1; the
        // pay is the multiplier times 10, so four pay 200.
        Land(Losing, Enumerable.Range(0, count).Select(reel => (reel * 3 + 1, 1)).ToArray());
        Assert.Equal(new[] { multiplier * 10, 0, 0, 0, 0 }, slots.linesInfo.lineInfo.Select(line => line.winningValue));
    }

    [Fact]
    public void Payout_PaysOnlyPlayedLines()
    {
        Start();
        Press(ButtonInfo.FunctionType.IncreaseLines);
        Land(Losing, (0, 2), (3, 2), (6, 2));
        Assert.All(slots.linesInfo.lineInfo, line => Assert.False(line.winner));
    }

    [Fact]
    public void Payout_LeadingWildTakesTheNextNormalIcon()
    {
        Start();
        // A Skull first on the middle row, then two Parrots: the wild counts as a Parrot, and
        // three Parrots pay 15 × 10 = 150.
        Land(Losing, (1, 0), (4, 7), (7, 7));
        Assert.Equal(150, slots.linesInfo.lineInfo[0].winningValue);
    }

    [Fact]
    public void Payout_TwoOfAKindPayOnlyWhereXTwoIsSet()
    {
        Start();
        // Compass pays 2 for two, and times 10 that is 20; Anchor's two is 0, so two Anchors do
        // not win.
        Land(Losing, (1, 2), (4, 2));
        Assert.Equal(20, slots.linesInfo.lineInfo[0].winningValue);
        Land(Losing, (1, 1), (4, 1));
        Assert.False(slots.linesInfo.lineInfo[0].winner);
    }

    [Fact]
    public void Payout_FromRightCountsFromTheFifthReel()
    {
        Start();
        // Anchors on reels 3 to 5 pay nothing when counted from the left, but 50 when counted from
        // the right.
        Land(Losing, (7, 1), (10, 1), (13, 1));
        Assert.False(slots.linesInfo.lineInfo[0].winner);
        slots.payoutOrder = PayoutOrder.fromRight;
        Land(Losing, (7, 1), (10, 1), (13, 1));
        Assert.Equal(50, slots.linesInfo.lineInfo[0].winningValue);
        Assert.Equal(new[] { 1, 1, 1 }, slots.linesInfo.lineInfo[0].winningIconIDs);
        slots.StartCoroutine(slots.DisplayWinningEffects());
        Run(0.8f);
        // The winning effects show only on the middle icons of reels 3 to 5, as each icon's child
        // 0.
        Assert.Equal(new[] { false, false, true, true, true }, slots.reelInfo.Select(reel => reel.slotOrder[reel.slotOrder.Length - 2].sprite.transform.GetChild(0).gameObject.activeSelf));
    }

    [Fact]
    public void Payout_CountsScattersAndBonusIconsOfOneName()
    {
        Start();
        // Two Maps count as 0 scatters and three as 3. Three Pistols set the bonus state to 3 and
        // the bonus name, while three different bonus icons set the state to 0.
        Land(Losing, (1, 9), (4, 9));
        Assert.Equal(0, slots.tempScatter);
        Land(Losing, (1, 9), (4, 9), (7, 9));
        Assert.Equal(3, slots.tempScatter);
        Land(Losing, (1, 12), (4, 12), (7, 12));
        Assert.Equal(3, slots.tempBonusState);
        Assert.Equal("Pistols", slots.bonusName);
        Land(Losing, (1, 10), (4, 11), (7, 12));
        Assert.Equal(0, slots.tempBonusState);
    }
}
