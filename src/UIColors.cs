/*
 * Shared button palette as static colors built from 0–255 byte channels; UIBasicButton reads them
 * for its color block and outline fades.
 */
using UnityEngine;

public class UIColors : MonoBehaviour {

	public static readonly Color buttonHover = new Color32(0x1F, 0x9B, 0xD9, 0xFF);
	public static readonly Color buttonBG = new Color32(0x1B, 0x5D, 0x93, 0xFF);
    public static readonly Color buttonPress = new Color32(0x6C, 0xD4, 0xC3, 0xFF);
    public static readonly Color navyOutline = new Color32(0x09, 0x30, 0x5E, 0xFF);
}
