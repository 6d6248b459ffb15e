/*
 * Turns off auto recording and stops the current recording.
 */
using UnityEngine;

public class ReplayStop : MonoBehaviour
{
    public void DoStop()
    {
        ReplayManager.Instance.AutoRecording = false;
        ReplayManager.Instance.StopRecording();
    }
}
