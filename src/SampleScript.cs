/*
 * Checks the write-external-storage permission at start. If it is missing, it requests the
 * permission and checks again once, one second later, logging whether it was granted.
 */
using UnityEngine;

public class SampleScript : MonoBehaviour
{
    void Start()
    {
        if (UniAndroidPermission.IsPermitted(AndroidPermission.WRITE_EXTERNAL_STORAGE))
        {
            Debug.Log("PERMISSION SUCCESS ALWAYS");
            return;
        }
        
        UniAndroidPermission.RequestPremission(AndroidPermission.WRITE_EXTERNAL_STORAGE, () => { }, () => { });
        // Both request callbacks are empty, so the outcome is found by checking again after a
        // fixed delay.
        LeanTween.delayedCall(gameObject, 1f, () => {
            if (UniAndroidPermission.IsPermitted(AndroidPermission.WRITE_EXTERNAL_STORAGE))
            {
                Debug.Log("PERMISSION SUCCESS");
                return;
            }
            Debug.Log("PERMISSION DENIED");
        });
    }
}
