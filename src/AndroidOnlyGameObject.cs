using UnityEngine;

public class AndroidOnlyGameObject : MonoBehaviour
{
    private void OnEnable()
    {
#if UNITY_IOS
        gameObject.SetActive(false);
#endif
    }
}
