/*
 * Empty component that hosts the ad download coroutine on a persistent object.
 */
using UnityEngine;

public class CustomAdDownloader : MonoBehaviour
{
}
