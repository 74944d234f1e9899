/*
 * Shows or hides the btnMore object based on SDK query "902". Call902 sends the same code to the
 * SDK.
 */
using UnityEngine;

public class btnMoreCtl : MonoBehaviour {

    public GameObject btnMore;

    void Start () {
        var strArr = UnityCallSDK.U3dCallSDKReturnString("902");
        // Only a first element equal to "1" shows the button; any other value hides it.
        if (strArr[0] == "1")
        {
            btnMore.SetActive(true);
        }
        else
        {
            btnMore.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update () {
		
	}

    public void Call902()
    {
        UnityCallSDK.U3dCallSDK("902");
    }
}
