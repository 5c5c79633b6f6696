/*
 * Holds scene references for a patron's status display: emoticon, kissing progress counter,
 * double-points mark, block and alarm icons, and a coins effect. It has no logic.
 */
using UnityEngine;
using UnityEngine.UI;

public class PatronEmoticonState : MonoBehaviour
{
    #region SECOURITY_SETUPS

    public Image EmoticonIcon;

    #endregion

    #region SECOURITY_SETUPS

    public Text KissingProgressCounterText;

    #endregion

    #region SECOURITY_SETUPS

    public GameObject DoublePointsMark;

    #endregion

    #region SECOURITY_SETUPS

    public Image BlockIcon;

    #endregion

    #region SECOURITY_SETUPS

    public GameObject CompletedHaircutCoinsEffect;

    #endregion

    #region SECOURITY_SETUPS

    public Image AlarmIcon;

    #endregion
}
