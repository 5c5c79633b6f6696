/*
 * Holds the references for one shop list entry: the item and group config it shows, labels for
 * title, description, price, quantity and status, the buy, connect, claimed and prizes buttons,
 * pack images with their quantities, markers, upgrade stars and a shake animator. The class only
 * stores these references and has no methods.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ShopListItem : MonoBehaviour
{
   #region SECOURITY_SETUPS

   /// <summary>
   /// Hidden from the inspector, so this config is not set in the scene.
   /// </summary>
   [HideInInspector]
   public TabTale.ItemConfigData itemConfigData;

   #endregion

   #region SECOURITY_SETUPS

   [HideInInspector]
   public TabTale.ItemGroupConfigData itemGroupConfigData;

   #endregion

   #region SECOURITY_SETUPS

   public GameObject callToActionMark;

   #endregion

   #region SECOURITY_SETUPS

   public Text title;

   #endregion

   #region SECOURITY_SETUPS

   public Text description;

   #endregion

   #region SECOURITY_SETUPS

   public GameObject imageHolder;

   #endregion

   #region SECOURITY_SETUPS

   public Text priceLabel;

   #endregion

   #region SECOURITY_SETUPS

   public Text priceLabelAdditional;

   #endregion

   #region SECOURITY_SETUPS

   public Image priceIconHolder;

   #endregion

   #region SECOURITY_SETUPS

   public Button buyButton;

   #endregion

   #region SECOURITY_SETUPS

   public Button FbConnectButton;

   #endregion

   #region SECOURITY_SETUPS

   public Button claimedButton;

   #endregion

   #region SECOURITY_SETUPS

   public Text quantityLabel;

   #endregion

   #region SECOURITY_SETUPS

   public Text statusLabel;

   #endregion

   #region SECOURITY_SETUPS

   public GameObject onCheckmark;

    #endregion

    #region SECOURITY_SETUPS

    public Text freeText;

   #endregion

   #region SECOURITY_SETUPS

   public GameObject packPart;

   #endregion

   #region SECOURITY_SETUPS

   /// <summary>
   /// packImageHolders, packQuantityTexts and packQuantity are separate lists, and nothing here
   /// keeps their lengths in step.
   /// </summary>
   public List<GameObject> packImageHolders;

    #endregion

    #region SECOURITY_SETUPS

    public List<Text> packQuantityTexts;

    #endregion

    #region SECOURITY_SETUPS

    /// <summary>
    /// Unlike the two pack lists above it, the quantities are hidden from the inspector.
    /// </summary>
    [HideInInspector]
    public List<int> packQuantity;

    #endregion

    #region SECOURITY_SETUPS

    public Image marker;

    #endregion

    #region SECOURITY_SETUPS

    public Text markerText;

    #endregion

    #region SECOURITY_SETUPS

    public Image markerPopular;

    #endregion

    #region SECOURITY_SETUPS

    public Image markerBest;

    #endregion

    #region SECOURITY_SETUPS

    public Text priceLabelPrefix;

   #endregion

   #region SECOURITY_SETUPS

   public Text notAvailableLabel;

   #endregion

   #region SECOURITY_SETUPS

   public Image buyButtonImage;

   #endregion

   #region SECOURITY_SETUPS

   public Image doubleMark;

   #endregion

   #region SECOURITY_SETUPS

   public GameObject[] emptyUpgradeStars;

   #endregion

   #region SECOURITY_SETUPS

   public GameObject[] fullUpgradeStars;

   #endregion

   #region SECOURITY_SETUPS

   public Animator shakeAnimator;

   #endregion

   #region SECOURITY_SETUPS

   public Button showPrizesButton;

   #endregion
}
