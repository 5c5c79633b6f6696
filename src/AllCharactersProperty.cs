/*
 * Holds UI images and texts, lock and unlock description strings, and a visible flag for one
 * character entry; it defines no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class AllCharactersProperty : MonoBehaviour {


    public Image backGround;
    public Image IconImgHolder;
    public Image UnlockImgHolder;

    public Image selectHighlight;
    public Text AmountText;
    public Text TitleText;


    public string unlockDesription;
    public string lockDesription;
    public string unlockAfterLevel;
    public string yearbooknamelocked;
    public string yearbooknameunlocked;

    public bool visible;
}
