/*
 * Holds the amount a bonus chest pays and whether it shows it.
 */
using UnityEngine;

public class BonusObjectValue : MonoBehaviour
{
    public float Value;
    public bool displayValue;
}
