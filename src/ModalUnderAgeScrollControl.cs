/*
 * Builds a vertical scrolling age picker and keeps one entry centred. Start fills ParentAnch with
 * 204 clones of the item template. Each frame, Update runs whatever is subscribed to the updater
 * delegate, shows or hides the arrow buttons from the content's local y, and steps the content
 * after an arrow click. A drag removes the snap step. Once the drag slows, the step is added back
 * and eases the centre element toward CentarAnch until it has stayed in the snap band for 0.3 s.
 * SelectedYear reads the number from whichever element was last set as the centre element.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ModalUnderAgeScrollControl : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
   #region SECOURITY_SETUPS

   /// <summary>
   /// The three element slots are static, so every instance shares them. They are written only
   /// through the write-only setters below, and OnBeginDrag clears the up and down slots.
   /// </summary>
   private static GameObject upElement;

   #endregion

   #region SECOURITY_SETUPS

   private static GameObject centarElement;

   #endregion

   #region SECOURITY_SETUPS

   private static GameObject downElement;

   #endregion

   #region SECOURITY_SETUPS

   /// <summary>
   /// Points at the most recently awakened instance.
   /// </summary>
   public static ModalUnderAgeScrollControl _control;

   #endregion

   #region SECOURITY_SETUPS

   public ScrollRect scrollView;

   #endregion

   #region SECOURITY_SETUPS

   public GameObject ItemTamplateYear;

   #endregion

   #region SECOURITY_SETUPS

   public RectTransform ParentAnch;

   #endregion

   #region SECOURITY_SETUPS

   public RectTransform UpAnch;

   #endregion

   #region SECOURITY_SETUPS

   public RectTransform CentarAnch;

   #endregion

   #region SECOURITY_SETUPS

   public RectTransform DownAnch;

   #endregion

   #region SECOURITY_SETUPS

   public GameObject ArrowUpButton;

   #endregion

   #region SECOURITY_SETUPS

   public GameObject ArrowDownButton;

   #endregion

   #region SECOURITY_SETUPS

   private int indexElement;

   #endregion

   #region SECOURITY_SETUPS

   private bool scrollMoving;

   #endregion

   #region SECOURITY_SETUPS

   private bool moveUP;

   #endregion

   #region SECOURITY_SETUPS

   private bool moveDOWN;

   #endregion

   #region SECOURITY_SETUPS

   private int numOfPoint;

   #endregion

   #region SECOURITY_SETUPS

   private float centarOffset = 1f;

   #endregion

   #region SECOURITY_SETUPS

   private delegate void Updater();

   #endregion

   #region SECOURITY_SETUPS

   /// <summary>
   /// Update invokes this delegate every frame. Start subscribes Empty first, so the call never
   /// runs on a null delegate, which would throw.
   /// </summary>
   Updater updater;

   #endregion

   #region SECOURITY_SETUPS

   /// <summary>
   /// Together with bottomSnapAreaLimit this forms a world-space y band around CentarAnch. Start
   /// fixes it at the anchor's y ± snapAreaWidth (0.05). A centre element inside the band counts as
   /// snapped.
   /// </summary>
   private float topSnapAreaLimit;

   #endregion

   #region SECOURITY_SETUPS

   private float bottomSnapAreaLimit;

   #endregion

   #region SECOURITY_SETUPS

   private Vector3 newPosSnap = Vector3.zero;

   #endregion

   #region SECOURITY_SETUPS

   private float posDiffSnap;

   #endregion

   #region SECOURITY_SETUPS

   private float snapAreaWidth = 0.05f;

   #endregion

   #region SECOURITY_SETUPS

   /// <summary>
   /// Set when a drag begins. Update waits for the vertical velocity to fall to 20 or below before
   /// adding the snap step again.
   /// </summary>
   private bool subsscribeOnSnapMethod;

   #endregion

   #region SECOURITY_SETUPS

   /// <summary>
   /// Seconds the centre element has spent inside the snap band. It is not reset when the element
   /// leaves the band, only when it reaches 0.3.
   /// </summary>
   private float acumalateToUnsubscribeUpdater;

   #endregion

   #region SECOURITY_SETUPS

   private string ageNum = string.Empty;

   #endregion

   #region SECOURITY_SETUPS

   private Vector3 newAgeNumPos;

   #endregion

   #region SECOURITY_SETUPS

   private Vector3 newAgeNumScale;

   #endregion

   #region SECOURITY_SETUPS

   public static GameObject SetUPElement
   {
      set
      {
         upElement = value;
      }
   }

   #endregion

   #region SECOURITY_SETUPS

   public static GameObject SetCENTARElement
   {
      set
      {
         centarElement = value;
      }
   }

   #endregion

   #region SECOURITY_SETUPS

   public static GameObject SetDOWNElement
   {
      set
      {
         downElement = value;
      }
   }

   #endregion


   /// <summary>
   /// Check is value on the selected element and set it.
   /// </summary>
   public int SelectedYear()
   {
      // Returns 0 when no centre element is set or its text is not an integer, such as the '--'
      // and blank filler entries. A text of '25' gives 25.
      int parsedYear = 0;
      string value = "0";

      if (centarElement != null)
      {
         value = centarElement.gameObject.transform.FindChild("YearNumberText").gameObject.GetComponent<Text>().text;
      }
      bool cp = int.TryParse(value, out parsedYear);

      if (!cp)
      {
         parsedYear = 0;
      }

      return parsedYear;
   }

   #region SECOURITY_SETUPS

   private void Empty()
   {

   }

   #endregion
   #region SECOURITY_SETUPS

   void Awake()
   {
      _control = this;
   }

   #endregion

   #region SECOURITY_SETUPS

   void Start()
   {
      // The scroll starts at its middle before the items are generated.
      scrollView.verticalNormalizedPosition = 0.5f;
      // This must run before the template is destroyed, since it edits the template and clones it.
      MakeMoreYears();
      Destroy(ItemTamplateYear);
      updater += Empty;
      // The band comes from CentarAnch's world position at this moment, so later movement of the
      // anchor does not change it.
      bottomSnapAreaLimit = CentarAnch.gameObject.transform.position.y - snapAreaWidth;
      topSnapAreaLimit = CentarAnch.gameObject.transform.position.y + snapAreaWidth;
   }

   #endregion

   #region SECOURITY_SETUPS

   void SnapElementOnCenter()
   {
      if (centarElement != null)
      {
         // Each frame moves the content by 5 × deltaTime of the remaining gap, an exponential
         // ease. A 10-unit gap at deltaTime 0.02 moves 1 unit and leaves 9.
         posDiffSnap = CentarAnch.gameObject.transform.position.y - centarElement.transform.position.y;
         newPosSnap = ParentAnch.gameObject.transform.position;
         newPosSnap.y = newPosSnap.y + posDiffSnap * 5 * Time.deltaTime;
         ParentAnch.gameObject.transform.position = newPosSnap;
         // Once the element has been between the band limits for an accumulated 0.3 s, the step
         // removes itself from the updater.
         if (centarElement.transform.position.y < topSnapAreaLimit)
         {
            if (centarElement.transform.position.y > bottomSnapAreaLimit)
            {
               acumalateToUnsubscribeUpdater = acumalateToUnsubscribeUpdater + Time.deltaTime;
               if (acumalateToUnsubscribeUpdater >= 0.3f)
               {
                  acumalateToUnsubscribeUpdater = 0f;
                  updater -= SnapElementOnCenter;
               }
            }
         }
      }
   }

   #endregion

   #region SECOURITY_SETUPS

   void Update()
   {
      updater();
      if (subsscribeOnSnapMethod)
      {
         // Removing before adding keeps at most one snap subscription, whatever was subscribed
         // before.
         if (scrollView.velocity.y <= 20)
         {
            updater -= SnapElementOnCenter;
            updater += SnapElementOnCenter;
            subsscribeOnSnapMethod = false;
         }
      }
      // Arrow visibility follows the content's local y. At 180 or below only the down arrow shows,
      // at 20100 or above only the up arrow shows, and between them both show.
      if (ParentAnch.transform.localPosition.y <= 180)
      {
         ArrowUpButton.SetActive(false);
         ArrowDownButton.SetActive(true);
      }
      if (ParentAnch.transform.localPosition.y >= 20100)
      {
         ArrowUpButton.SetActive(true);
         ArrowDownButton.SetActive(false);
      }
      if (ParentAnch.transform.localPosition.y < 20100 && ParentAnch.transform.localPosition.y > 180)
      {
         ArrowUpButton.SetActive(true);
         ArrowDownButton.SetActive(true);
      }
      // An arrow click animates 11 frames (numOfPoint 0 to 10). The up arrow moves the content 12
      // units down per frame, 132 in all. The down arrow moves it 13 up per frame, 143 in all. At
      // count 10 the flag is cleared and the snap step subscribed, but that frame's step still
      // applies.
      if (moveUP && numOfPoint <= 10)
      {
         if (numOfPoint == 10)
         {
            moveUP = false;
            updater -= SnapElementOnCenter;
            updater += SnapElementOnCenter;
            subsscribeOnSnapMethod = false;
         }
         ParentAnch.transform.localPosition -= new Vector3(0, 12, 0);
         numOfPoint++;
      }
      if (moveDOWN && numOfPoint <= 10)
      {
         if (numOfPoint == 10)
         {
            moveDOWN = false;
            updater -= SnapElementOnCenter;
            updater += SnapElementOnCenter;
            subsscribeOnSnapMethod = false;
         }
         ParentAnch.transform.localPosition += new Vector3(0, 13, 0);
         numOfPoint++;
      }
   }

   #endregion

   #region SECOURITY_SETUPS

   /// <summary>
   /// Clicking again mid-move restarts the 11-frame count. Both flags share numOfPoint.
   /// </summary>
   public void OnClickArrowUP()
   {
      moveUP = true;
      numOfPoint = 0;
   }

   #endregion

   #region SECOURITY_SETUPS

   public void OnClickArrowDOWN()
   {
      moveDOWN = true;
      numOfPoint = 0;
   }

   #endregion

   #region SECOURITY_SETUPS

   private void MakeMoreYears()
   {
      ItemTamplateYear.transform.FindChild("YearNumberText").GetComponent<Text>().text = "--";
      // Creates 204 entries for i = -101 to 102. Their texts run: blank, '--', 1 to 99 (100 + i
      // for i = -99 to -1), '--', 1 to 100, blank, blank.
      for (int i = -101; i <= 102; i++)
      {
         GameObject myGO = Instantiate<GameObject>(ItemTamplateYear);
         myGO.name = "item_" + i;
         myGO.transform.parent = ParentAnch.transform;
         // The clone's world position, read after parenting, is written back as its local
         // position, and its scale is set to 0.55.
         newAgeNumPos = myGO.transform.position;
         newAgeNumScale = new Vector3(0.55f, 0.55f, 0.55f);

         if (i == -101 || i == 101 || i == 102)
         {
            ageNum = string.Empty;
         }
         else if (i == 0 || i == -100)
         {
            ageNum = "--";
         }
         else if (i < 0)
         {
            ageNum = (100 + i).ToString();
         }
         else
         {
            ageNum = i.ToString();
         }
         myGO.transform.FindChild("YearNumberText").GetComponent<Text>().text = ageNum;
         myGO.transform.localScale = newAgeNumScale;
         myGO.transform.localPosition = newAgeNumPos;
      }
   }

   #endregion

   #region SECOURITY_SETUPS

   /// <summary>
   /// Stops any running snap while the user drags. Update adds the step back once the drag has
   /// slowed.
   /// </summary>
   public void OnBeginDrag(PointerEventData eventData)
   {
      subsscribeOnSnapMethod = true;
      updater -= SnapElementOnCenter;
      upElement = null;
      downElement = null;
   }

   #endregion

   #region SECOURITY_SETUPS

   public void OnDrag(PointerEventData eventData)
   {
   }

   #endregion

   #region SECOURITY_SETUPS

   public void OnEndDrag(PointerEventData eventData)
   {
   }

   #endregion

}
