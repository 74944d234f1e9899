/*
 * Gives static access to a fixed set of menu view controllers assigned in the inspector. The first
 * referencer to run Awake becomes Instance, and any later one destroys its own GameObject. Every
 * static property reads its field from that one Instance.
 */
using UnityEngine;

/// <summary>
/// A class that gives easy access to specific Viewcontroller.
/// </summary>
public class ViewControllerReferencer : MonoBehaviour
{
   public static ViewControllerReferencer Instance { get; private set; }

   /// <summary>
   /// Each serialized field is read only through its matching static property below.
   /// </summary>
   [SerializeField] private LevelSelectionViewController levelSelectViewController;
   [SerializeField] private MainMenuViewController mainMenuViewController;
   [SerializeField] private PackPreviewViewController packPreviewViewController;
   [SerializeField] private PlayerStatsViewController playerStatsViewController;
   [SerializeField] private PackContentsViewController packContentsViewController;
   [SerializeField] private SelectionViewController selectionViewController;
   [SerializeField] private StoreViewController storeViewController;

   private void Awake()
   {
      if (Instance != null)
      {
         // Removes the whole GameObject, so any other components on a duplicate's object are
         // destroyed with it.
         Destroy(this.gameObject);
      }
      else
      {
         Instance = this;
      }
   }

   #region StaticProperties
   /// <summary>
   /// Reading any of these before a referencer has run Awake throws NullReferenceException, because
   /// Instance is still null.
   /// </summary>
   public static LevelSelectionViewController LevelSelectViewController => ViewControllerReferencer.Instance.levelSelectViewController;
   public static MainMenuViewController MainMenuViewController => ViewControllerReferencer.Instance.mainMenuViewController;
   public static PackPreviewViewController PackPreviewViewController => ViewControllerReferencer.Instance.packPreviewViewController;
   public static PlayerStatsViewController PlayerStatsViewController => ViewControllerReferencer.Instance.playerStatsViewController;
   public static PackContentsViewController PackContentsViewController => ViewControllerReferencer.Instance.packContentsViewController;
   public static SelectionViewController SelectionViewController => ViewControllerReferencer.Instance.selectionViewController;
   public static StoreViewController StoreViewController => ViewControllerReferencer.Instance.storeViewController;
   #endregion
}
