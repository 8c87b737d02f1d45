/*
 * Declares data-only classes and enums with public fields and no methods, so they hold state but
 * carry no logic of their own. Every class except PayoutInfo is marked [System.Serializable], so
 * Unity can save its fields with a scene or prefab and edit them in the Inspector. The types nest
 * rather than call each other: LinesInfo holds LineInfo entries, each with a LineNumbers; ReelInfo
 * holds SlotInfo entries; and BonusInfo holds BonusItemInfo entries.
 */
using UnityEngine;
using UnityEngine.UI;

public enum PayoutOrder { automatically, fromRight }

[System.Serializable]
public class IconInfo
{
    /// <summary>
    /// Normal is the first member, so it has the value 0, and a new IconInfo has that type until
    /// another is set.
    /// </summary>
    public enum IconType { Normal, Wild, Scatter, Bonus }

    public string Name;
    public Sprite sprite;
    public Sprite[] spriteAnimation;
    public float animatedFramesPerSecond;
    public IconType iconType;
    public int frequency;
    public int xTwo;
    public int xThree;
    public int xFour;
    public int xFive;
}

[System.Serializable]
public class AudioInfo
{
    public AudioClip audioClip;
    public float audioVolume;
}

[System.Serializable]
public class LinesInfo
{
    public LineInfo[] lineInfo;
    public float lineWidth;
}

[System.Serializable]
public class LineNumbers
{
    /// <summary>
    /// The members are numbered top 0, middle 1 and bottom 2, so top is the default for each of the
    /// five reel fields below.
    /// </summary>
    public enum Row { top, middle, bottom }

    public Row firstReel;
    public Row secondReel;
    public Row thirdReel;
    public Row forthReel;
    public Row fifthReel;
}

[System.Serializable]
public class LineInfo
{
    public GameObject lineParent;
    public GameObject lineIndicator;
    public Vector3 lineBoxPosition;
    public Color thisColor;
    public int[] lineNumbers;
    public bool winner;
    public int winningValue;
    public int[] winningIconIDs;
    /// <summary>
    /// This field has the same name as its type, which C# allows.
    /// </summary>
    public LineNumbers LineNumbers;
}

[System.Serializable]
public class ReelInfo
{
    public GameObject reel;
    public SlotInfo[] slotOrder;
    public float targetPosition;
    public bool spinning;
}

[System.Serializable]
public class SlotInfo
{
    public GameObject sprite;
    public int ID;
    public Vector2 size;
    public bool canAnimate;
}

[System.Serializable]
public class ButtonInfo
{
    public enum FunctionType { Spin, IncreaseBet, DecreaseBet, IncreaseLines, DecreaseLines, MaxBet, PayTable, Lobby, Settings, Autospin, GoToShop }

    public GameObject sprite;
    public FunctionType functionType;
}

[System.Serializable]
public class DisplayInfo
{
    public enum FunctionType { LineCount, BetAmount, TotalBet, TotalWin }

    public Text textObject;
    public FunctionType functionType;
}

[System.Serializable]
public class BonusInfo
{
    public GameObject bonusInfoParent;
    public GameObject bonusBackground;
    public SpriteRenderer[] fadeObjects;
    public Camera bonusCamera;
    public TextMesh bonusAmountText;
    public BonusItemInfo[] bonusItemInfo;
    public float[] winningAmounts;
}

[System.Serializable]
public class BonusItemInfo
{
    /// <summary>
    /// The @ prefix lets the keyword object be used as a field name, so the field is named object
    /// itself.
    /// </summary>
    public GameObject @object;
    public float valueOpacity;
}

/// <summary>
/// This is the only class here without [System.Serializable], so Unity neither saves its fields nor
/// shows them in the Inspector when it is used as a field.
/// </summary>
public class PayoutInfo
{
    public int ID;
    public int amount;
}
