/*
 * Build calls Host.Clear, then creates the camera, the machine object with its VegasSlots
 * component, and every object, asset and value that component reads. It returns the component
 * without running a frame, so callers run Host.Frame themselves. Button finds a button's object by
 * its function and is also used by Program and the tests. Make names, parents and places each
 * child. The icon, line, button and display arrays are built in table or enum order, and readers
 * index by that order, as they do by creation order for button children and paytable rows.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The scene that Unity loads for the slot machine, every field filled as its inspector holds it. Art is blank placeholders with a name only.
public static class SlotScene
{
    public static VegasSlots Build()
    {
        Host.Clear();
        // Tagged MainCamera so that Camera.main returns it; Program and the tests use it to find
        // button screen points.
        GameObject mainCamera = Make("Main Camera", new Vector3(0, 0, -10), new GameObject("Camera Rig"));
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>().orthographicSize = 12;
        // VegasSlots moves and scales the machine's parent: the tests read its z for the layout,
        // and its scale is 0 while a bonus game runs. The masks and the frame hang from it.
        GameObject machineParent = new GameObject("Machine");
        GameObject machine = Make("Slot Machine", new Vector3(0, 0, 0), machineParent);
        machine.AddComponent<AudioSource>();
        VegasSlots slots = machine.AddComponent<VegasSlots>();
        // These are starting heights only; the layout test shows them moved per screen size and VR
        // setting, for example to 16 and -20.1 at 1920 by 1080 without VR.
        slots.mask1 = Make("Mask 1", new Vector3(0, 16, 0), machineParent).transform;
        slots.mask2 = Make("Mask 2", new Vector3(0, -20, 0), machineParent).transform;
        // iconsPerReel is the length of each reel's slotOrder; changing it rebuilds the reels on
        // the next frame.
        slots.iconsPerReel = 12;
        slots.iconsPerReelDifference = 4;
        slots.iconSize = 1;
        slots.spinSpeed = 100;
        slots.reboundAmount = 1;
        slots.reboundSpeed = 10;
        // Three is the fewest scatters that count: two leave tempScatter at 0 in the payout test.
        slots.scatterSize = 3;
        // Left empty here; the five reels are made by VegasSlots on its first frame.
        slots.reelInfo = new ReelInfo[0];

        // An icon's position in this table is its ID, from 0 Skull to 13 Ship. The last four
        // numbers are the pay per line for two to five in a row, times the bet: Anchor's three is
        // 5, so three Anchors at the starting bet of 10 pay 50. A 0 pays nothing, which is why two
        // Anchors lose while two Compasses pay 20.
        var icons = new (string name, IconInfo.IconType type, int frequency, int two, int three, int four, int five)[]
        {
            ("Skull", IconInfo.IconType.Wild, 2, 0, 10, 50, 200), ("Anchor", IconInfo.IconType.Normal, 0, 0, 5, 20, 50),
            ("Compass", IconInfo.IconType.Normal, 0, 2, 5, 25, 100), ("Rum", IconInfo.IconType.Normal, 0, 0, 5, 25, 100),
            ("Hook", IconInfo.IconType.Normal, 0, 0, 8, 30, 120), ("Barrel", IconInfo.IconType.Normal, 1, 0, 8, 30, 120),
            ("Chest", IconInfo.IconType.Normal, 1, 0, 10, 40, 150), ("Parrot", IconInfo.IconType.Normal, 1, 0, 15, 60, 250),
            ("Coin", IconInfo.IconType.Normal, 1, 0, 15, 60, 250), ("Map", IconInfo.IconType.Scatter, 1, 0, 0, 0, 0),
            ("Cannon", IconInfo.IconType.Bonus, 1, 0, 0, 0, 0), ("Rapiere", IconInfo.IconType.Bonus, 1, 0, 0, 0, 0),
            ("Pistols", IconInfo.IconType.Bonus, 1, 0, 0, 0, 0), ("Ship", IconInfo.IconType.Normal, 2, 0, 20, 80, 400)
        };
        // Each sprite is named after its icon, and that name is what Program prints for the face.
        slots.iconInfo = icons.Select(icon => new IconInfo { Name = icon.name, sprite = new Sprite { name = icon.name }, spriteAnimation = new Sprite[0],
            animatedFramesPerSecond = 0.1f, iconType = icon.type, frequency = icon.frequency, xTwo = icon.two, xThree = icon.three, xFour = icon.four, xFive = icon.five }).ToArray();

        LineNumbers.Row top = LineNumbers.Row.top, middle = LineNumbers.Row.middle, bottom = LineNumbers.Row.bottom;
        // Line order is line number: 1 is the middle, 2 the top, 3 the bottom, 4 a V from the top
        // corners and 5 the same upside down; winningValue and the line count follow this order.
        LineNumbers.Row[][] rows = { new[] { middle, middle, middle, middle, middle }, new[] { top, top, top, top, top },
            new[] { bottom, bottom, bottom, bottom, bottom }, new[] { top, middle, bottom, middle, top }, new[] { bottom, middle, top, middle, bottom } };
        slots.linesInfo = new LinesInfo { lineWidth = 0.2f, lineInfo = rows.Select((line, i) =>
        {
            GameObject lineParent = new GameObject("Line " + (i + 1));
            lineParent.AddComponent<LineRenderer>().sharedMaterial = new Material { name = "Line" };
            // Five segment renderers, one per reel; LineVisuals sets their points, and the line
            // tools test reads them from the first.
            for (int segment = 0; segment < 5; segment++)
                Make("Segment " + segment, new Vector3(0, 0, 0), lineParent).AddComponent<LineRenderer>();
            GameObject indicator = new GameObject("Line Indicator " + (i + 1));
            indicator.AddComponent<Image>();
            return new LineInfo { lineParent = lineParent, lineIndicator = indicator, lineBoxPosition = new Vector3(-20, 6 - 3 * i, 0), thisColor = new Color(1, 0.2f * i, 0, 1),
                lineNumbers = new int[0], winningIconIDs = new int[0],
                LineNumbers = new LineNumbers { firstReel = line[0], secondReel = line[1], thirdReel = line[2], forthReel = line[3], fifthReel = line[4] } };
        }).ToArray() };

        // One button per FunctionType in enum order, 3.6 units apart from x -18: the first at -18,
        // the second at -14.4. The collider is what a click at a screen point hits.
        slots.buttonInfo = Enum.GetValues<ButtonInfo.FunctionType>().Select((type, i) =>
        {
            GameObject button = Make(type.ToString(), new Vector3(-18 + i * 3.6f, -10, 0), null);
            button.transform.localScale = new Vector3(3, 1.5f, 1);
            button.AddComponent<Image>();
            button.AddComponent<Button>();
            button.AddComponent<Collider>();
            return new ButtonInfo { sprite = button, functionType = type };
        }).ToArray();
        slots.spinButton = Button(slots, ButtonInfo.FunctionType.Spin).GetComponent<Button>();
        Make("Spin Icon", new Vector3(0, 0, 0), Button(slots, ButtonInfo.FunctionType.Spin));
        slots.autospinButton = Button(slots, ButtonInfo.FunctionType.Autospin).GetComponent<Button>();
        // Off is child 0 and On is child 1, shown only while autospin is on; Program and the tests
        // read child 1 for the state.
        Make("Autospin Off", new Vector3(0, 0, 0), Button(slots, ButtonInfo.FunctionType.Autospin));
        Make("Autospin On", new Vector3(0, 0, 0), Button(slots, ButtonInfo.FunctionType.Autospin)).SetActive(false);
        // Child 0 of the shop button, hidden until the shop opens.
        Make("Shop Panel", new Vector3(0, 12, 0), Button(slots, ButtonInfo.FunctionType.GoToShop)).SetActive(false);
        slots.coinsText = new GameObject("Coins").AddComponent<Text>();
        // One text per DisplayInfo.FunctionType in enum order; a test reads the first three by
        // position as line count, bet and total bet.
        slots.displayInfo = Enum.GetValues<DisplayInfo.FunctionType>().Select(type => new DisplayInfo { functionType = type, textObject = new GameObject(type.ToString()).AddComponent<Text>() }).ToArray();

        string[] sounds = { "Spin", "Reel Stop", "Scatter", "Win", "Bonus Start", "Bonus Music", "Pick", "Bonus End" };
        slots.audioInfo = sounds.Select(sound => new AudioInfo { audioClip = new AudioClip { name = sound }, audioVolume = 0.8f }).ToArray();
        slots.coinShower = new GameObject("Coin Shower").AddComponent<ParticleSystem>();
        slots.specialAudio = new GameObject("Special Audio").AddComponent<AudioSource>();
        slots.coinsSound = new GameObject("Coins Sound").AddComponent<AudioSource>();
        slots.winSound = new AudioClip { name = "Win" };
        slots.frameSprite = new Sprite { name = "Frame" };
        slots.scatterObject = new GameObject("Free Spins");
        // This TextMesh shows the free spins left while scatterObject is active.
        slots.scatterCountObject = slots.scatterObject.AddComponent<TextMesh>();

        GameObject background = new GameObject("Bonus Background");
        background.AddComponent<AudioSource>();
        Animation animation = background.AddComponent<Animation>();
        // Each clip is added under its own name.
        foreach (string clip in new[] { "BonusStart", "BonusEnd" })
            animation.AddClip(new AnimationClip { name = clip }, clip);
        // Placed at x 100, among the chests laid out below.
        GameObject bonusCamera = Make("Bonus Camera", new Vector3(100, 0, -10), null);
        bonusCamera.AddComponent<Camera>();
        bonusCamera.AddComponent<AudioSource>();
        // Only the machine frame fades. The winning amounts are shuffled and handed to the chests
        // times the bet: in the pick test, the first three chests together pay the first three
        // shuffled amounts times 10.
        slots.bonusInfo = new BonusInfo { bonusInfoParent = new GameObject("Bonus Info"), bonusBackground = background, bonusCamera = bonusCamera.GetComponent<Camera>(),
            fadeObjects = new[] { Make("Machine Frame", new Vector3(0, 0, 1), machineParent).AddComponent<SpriteRenderer>() },
            bonusAmountText = new GameObject("Picks Left").AddComponent<TextMesh>(), winningAmounts = new float[] { 1, 2, 3, 5, 10, 20 },
            bonusItemInfo = Enumerable.Range(0, 6).Select(i =>
            {
                // Two rows of three: i % 3 * 4 gives x 96, 100 and 104, the first three sit at y 2
                // and the rest at -2. The background stays at the origin, so these are also world
                // positions.
                GameObject item = Make("Chest " + i, new Vector3(96 + i % 3 * 4, i < 3 ? 2 : -2, 0), background);
                item.transform.localScale = new Vector3(2, 2, 1);
                item.tag = "Item";
                // Renderer and collider start disabled; BonusObjectValue holds the value that a
                // pick shows.
                item.AddComponent<SpriteRenderer>().enabled = false;
                item.AddComponent<Collider>().enabled = false;
                item.AddComponent<BonusObjectValue>();
                return new BonusItemInfo { @object = item };
            }).ToArray() };

        slots.piratka = Make("Piratka", new Vector3(0, 0, -1), null);
        slots.pistols = Make("Pistols Effect", new Vector3(0, 0, -1), null);
        slots.cannons = Make("Cannons Effect", new Vector3(0, 0, -1), null);
        slots.skulls = Make("Skulls Effect", new Vector3(0, 0, -1), null);
        // All effects start hidden; Show prints any that a win turns on.
        foreach (GameObject effect in new[] { slots.piratka, slots.pistols, slots.cannons, slots.skulls })
            effect.SetActive(false);
        // Left unparented; a started bonus game is an Instantiate copy named with "(Clone)", which
        // is how Program and the tests tell it apart from these.
        slots.shipsBonusGame = new GameObject("ShipsBonusGame");
        slots.mapBonusGame = new GameObject("MapBonusGame");
        slots.barrelsBonusGame = new GameObject("BarrelsBonusGame");
        slots.paytable = new GameObject("Paytable").transform;
        // Rows 1 to 8 of the icon table, Anchor to Coin, each with text columns x2 to x5.
        // UpdatePaytable fills them with a dash where the pay is 0, so Anchor reads "- 5 20 50".
        for (int row = 1; row < 9; row++)
        {
            GameObject paytableRow = Make(icons[row].name, new Vector3(0, 0, 0), slots.paytable.gameObject);
            for (int column = 2; column < 6; column++)
                Make("x" + column, new Vector3(0, 0, 0), paytableRow).AddComponent<Text>();
        }
        // PayTable is the name the pay table window is drawn under.
        slots.payTableImage = new Texture2D { name = "PayTable" };
        return slots;
    }

    // The button that the scene holds for that function.
    public static GameObject Button(VegasSlots slots, ButtonInfo.FunctionType type) => slots.buttonInfo.First(button => button.functionType == type).sprite;

    static GameObject Make(string name, Vector3 localPosition, GameObject parent)
    {
        GameObject made = new GameObject(name);
        // The implicit bool turns a null parent into a root object.
        made.transform.parent = parent ? parent.transform : null;
        made.transform.localPosition = localPosition;
        return made;
    }
}
