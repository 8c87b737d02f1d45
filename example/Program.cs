/*
 * Reads its arguments as a script for the machine that SlotScene builds. Leading "pref name value"
 * triples set PlayerPrefs. Each later word is one of a button name, "click x y" at a screen point,
 * "touch", a number of seconds to wait, or anything else, which is echoed as unknown. The scene is
 * held in the static slots field, which Frame and Show also read. One frame runs before the button
 * points and the start state are printed. After each word, Show prints the three face rows, the
 * display texts and whatever win, free spin, effect, GUI, scene or panel state is visible.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

// Does Unity's part for the slot machine: builds the scene, runs the frames and clicks as a player would, and prints what the screen shows.
public static class Program
{
    /// <summary>
    /// Every frame advances time by this much, so a number word runs Math.Round(seconds /
    /// FrameLength) frames: 1.5 runs 75, while 0.01 gives 0.5, which Math.Round takes to the even
    /// 0, so no frame runs; a negative number runs none.
    /// </summary>
    const float FrameLength = 0.02f;
    static VegasSlots slots;

    public static void Main(string[] args)
    {
        slots = SlotScene.Build();
        // Both loops share this index: the pref loop stops on the first word that does not begin a
        // full triple, and the command loop goes on from there.
        int word = 0;
        // A triple needs all three words: "pref coins 500 Spin" sets coins to 500 and leaves word
        // at 3, while a trailing "pref coins" falls to the command loop, which reports both words
        // as unknown.
        for (; word + 2 < args.Length && args[word] == "pref"; word += 3)
            PlayerPrefs.SetInt(args[word + 1], int.Parse(args[word + 2]));
        Frame();
        // Printed so that a later "click x y" can aim at a button.
        Console.WriteLine("buttons at screen points: " + string.Join(", ", slots.buttonInfo.Select(button => button.functionType + " " + Point(Camera.main.WorldToScreenPoint(button.sprite.transform.position)))));
        Show("start");
        for (; word < args.Length; word++)
        {
            string said = args[word];
            // Names must match the enum exactly, case included; a button word clicks that button's
            // object directly, then runs one frame.
            if (Enum.GetNames<ButtonInfo.FunctionType>().Contains(said))
            {
                slots.Click(SlotScene.Button(slots, Enum.Parse<ButtonInfo.FunctionType>(said)));
                Frame();
            }
            else if (said == "click" && word + 2 < args.Length)
            {
                // Takes the next two words as x and y, read with the invariant culture so "960.5"
                // parses on any locale; the guard above makes sure both exist. The point is both
                // pressed on Input and passed to Click, then two frames run.
                Vector3 point = new Vector3(float.Parse(args[++word], CultureInfo.InvariantCulture), float.Parse(args[++word], CultureInfo.InvariantCulture), 0);
                said += " " + Point(point);
                Input.PressMouse(point);
                slots.Click(point);
                Frame();
                Frame();
            }
            else if (said == "touch")
            {
                Input.AddTouch(new Touch { phase = TouchPhase.Began });
                Frame();
            }
            else if (float.TryParse(said, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                for (int frame = 0; frame < Math.Round(seconds / FrameLength); frame++)
                {
                    // Catches the one frame in which the reels come to rest, so the face is
                    // printed at that moment as well as after the wait.
                    bool wasSpinning = slots.spinning;
                    Frame();
                    if (wasSpinning && !slots.spinning)
                        Show("reels stopped");
                }
            else
                said += ": not a word here";
            // Every word is echoed, an unknown one with its note, followed by the state.
            Show(said);
        }
    }

    // One frame; a bonus game, which runs apart from these files, is played by ending it after the frame in which it started.
    static void Frame()
    {
        Host.Frame(FrameLength);
        if (PlayerPrefs.GetInt("bonusInProgress") == 1)
            foreach (GameObject bonusGame in new[] { slots.shipsBonusGame, slots.mapBonusGame, slots.barrelsBonusGame })
            {
                // Only a copy made by Instantiate carries the "(Clone)" suffix, and Find matches
                // active objects only, so the three games named here are never ended themselves.
                GameObject running = GameObject.Find(bonusGame.name + "(Clone)");
                if (!running)
                    continue;
                // The parent's scale shows whether the machine is hidden, and bonusPayout is
                // printed as the machine left it.
                Console.WriteLine("  bonus game " + bonusGame.name + " started, the machine hidden (scale " + slots.transform.parent.localScale.x + "); it ends with bonusPayout " + PlayerPrefs.GetInt("bonusPayout"));
                // Clearing the flag lets the machine finish the bonus on a later frame; the clone
                // is then destroyed so that Find stops returning it.
                PlayerPrefs.SetInt("bonusInProgress", 0);
                UnityEngine.Object.DestroyImmediate(running);
            }
    }

    static void Show(string said)
    {
        Console.WriteLine("> " + said);
        // Row 0 is the top: the face is the last three entries of slotOrder, read from the end, so
        // row 0 uses Length - 1 and row 2 uses Length - 3. Each name is padded to eight characters
        // so the reel columns line up.
        for (int row = 0; row < 3; row++)
            Console.WriteLine("  " + string.Join(" ", slots.reelInfo.Select(reel => reel.slotOrder[reel.slotOrder.Length - 1 - row].sprite.GetComponent<SpriteRenderer>().sprite.name.PadRight(8))));
        string Text(DisplayInfo.FunctionType type) => slots.displayInfo.First(display => display.functionType == type).textObject.text;
        // After a win, the coins text counts toward the stored value, so while the two differ the
        // target is printed too.
        int coins = PlayerPrefs.GetInt("coins");
        Console.WriteLine("  lines " + Text(DisplayInfo.FunctionType.LineCount) + ", bet " + Text(DisplayInfo.FunctionType.BetAmount) + ", total bet " + Text(DisplayInfo.FunctionType.TotalBet)
            + ", win " + Text(DisplayInfo.FunctionType.TotalWin) + ", coins " + slots.coinsText.text + (slots.coinsText.text == coins.ToString() ? "" : " (counting to " + coins + ")")
            + (slots.spinning ? ", spinning" : "") + (slots.spinButton.interactable ? "" : ", buttons dark"));
        // Winning lines are listed only once the reels are still, and each is numbered from 1 in
        // lineInfo order.
        if (!slots.spinning && slots.linesInfo.lineInfo.Any(line => line.winner))
            Console.WriteLine("  winning lines: " + string.Join(", ", slots.linesInfo.lineInfo.Select((line, i) => line.winner ? (i + 1) + " pays " + line.winningValue : null).Where(line => line != null)));
        if (slots.scatterObject.activeSelf)
            Console.WriteLine("  free spins left: " + slots.scatterCountObject.text);
        foreach (GameObject effect in new[] { slots.piratka, slots.pistols, slots.cannons, slots.skulls }.Where(effect => effect.activeSelf))
            Console.WriteLine("  effect showing: " + effect.name);
        if (slots.coinShower.emission.enabled)
            Console.WriteLine("  effect showing: coin shower");
        // GUI rectangles measure y down from the top, but screen points measure it up from the
        // bottom, so a button's centre is flipped: with a height of 1080, a rect at y 100 that is
        // 40 high gives 960.
        foreach (var drawn in GUI.drawn)
            Console.WriteLine("  GUI " + drawn.what + " \"" + drawn.text + "\"" + (drawn.what == "button" ? " at screen point " + Point(new Vector3(drawn.rect.x + drawn.rect.width / 2, Screen.height - drawn.rect.y - drawn.rect.height / 2, 0)) : ""));
        if (SceneManager.loadedScene != null)
            Console.WriteLine("  scene asked for: " + SceneManager.loadedScene);
        // The child indexes follow SlotScene: the autospin button's second child is its "On" sign,
        // and the shop button's first child is its panel.
        Transform autospin = slots.autospinButton.transform, shop = SlotScene.Button(slots, ButtonInfo.FunctionType.GoToShop).transform;
        Console.WriteLine("  autospin " + (autospin.GetChild(1).gameObject.activeSelf ? "on" : "off") + (slots.autospinButton.interactable ? "" : " (button disabled)")
            + (shop.GetChild(0).gameObject.activeSelf ? ", shop panel open" : ""));
    }

    /// <summary>
    /// Points are whole numbers, so a printed point can be typed back as "click x y"; Math.Round
    /// takes a .5 to the even neighbour, so 2.5 becomes 2.
    /// </summary>
    static string Point(Vector3 point) => Math.Round(point.x) + " " + Math.Round(point.y);
}
