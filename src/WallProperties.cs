/*
 * Holds a wall's owning room, side, and corner and door flags, with no behaviour.
 */
using UnityEngine;

public class WallProperties : MonoBehaviour
{
    public RoomBehaviour Parent;
    public RoomBehaviour.WallLoc Location = RoomBehaviour.WallLoc.ALL;

    public bool IsCorner;
    public bool IsDoor;

    void Awake()
    {
        
    }
    // Use this for initialization
    void Start ()
	{
	}
}
