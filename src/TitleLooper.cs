/*
 * Sets up the title screen: it places three rooms in a scrolling row and fills them with doodads
 * and lights. In web demo mode it resets the saved coins, upgrades and unlocks. Start ends by
 * loading the main menu scene. Until that scene loads, Update scrolls the rooms and backgrounds
 * left, wrapping each room back to the right.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TitleLooper : MonoBehaviour
{
    private GameObject _looper;

    private List<GameObject> _rooms;
    private List<GameObject> _backgrounds;

    // Use this for initialization
    void Start()
    {
        _rooms = new List<GameObject>();
        _rooms.Add(GameObject.Find("GameStage").transform.Find("Room1").gameObject);
        _rooms.Add(GameObject.Find("GameStage").transform.Find("Room2").gameObject);
        _rooms.Add(GameObject.Find("GameStage").transform.Find("Room3").gameObject);

        _backgrounds = new List<GameObject>();
        _backgrounds.Add(GameObject.Find("GameStage").transform.Find("4").gameObject);
        _backgrounds.Add(GameObject.Find("GameStage").transform.Find("5").gameObject);
        _backgrounds.Add(GameObject.Find("GameStage").transform.Find("6").gameObject);

        //looping gameobjs, scroll because come on
        for (int i = 0; i < _rooms.Count; i++)
        {
            // Rooms start at x = -6, 13 and 32, which is 19 units apart.
            _rooms[i].transform.localPosition = new Vector3(-6 + (i * 19), 0, 0);
            // Each room gets a RoomBehaviour with a 16 by 8 size before its doodads and lights are
            // made.
            _rooms[i].AddComponent<RoomBehaviour>().Size = new Vector2(16, 8);
            _rooms[i].GetComponent<RoomBehaviour>().MakeDoodads(true);
            _rooms[i].GetComponent<RoomBehaviour>().MakeLights(); // This is on purpose to add the new alpha on lights
        }

        if(SaveManager.WebDemoMode == true)
        {
            // Takes 999999 coins off and then adds 2000.
            SaveManager.Instance.AddCoins(-999999);
            SaveManager.Instance.AddCoins(2000);
            SaveManager.Instance.ResetUpgrades();
            // For units 0 to 11, upgrade slots 0 to 6 are reset and each unit is marked unlocked.
            for(int i=0; i<12; i++)
            {
                SaveManager.Instance.ResetUpgradeForUnit(i, 0);
                SaveManager.Instance.ResetUpgradeForUnit(i, 1);
                SaveManager.Instance.ResetUpgradeForUnit(i, 2);
                SaveManager.Instance.ResetUpgradeForUnit(i, 3);
                SaveManager.Instance.ResetUpgradeForUnit(i, 4);
                SaveManager.Instance.ResetUpgradeForUnit(i, 5);
                SaveManager.Instance.ResetUpgradeForUnit(i, 6);
                SaveManager.Instance.SetUnitUnlocked(i, true);
            }
        }

        AnalyticsManager.Instance.LogFTUEGeneric("First Screen");

        screenCheck();
    }

    void screenCheck()
    {
        // Loads the main menu at the end of Start, after the setup and logging above.
        SceneManager.LoadScene("AgentAliens/MainMenu");
    }

    // Update is called once per frame
    void Update()
    {
        foreach (GameObject room in _rooms)
        {
            Vector3 roomPos = room.transform.localPosition;
            roomPos.x -= 5.0f * Time.deltaTime;

            // A room that reaches x ≤ -25 jumps to 32. That span of 57 equals three rooms × 19
            // spacing, so the row keeps its gaps.
            if(roomPos.x <= -25)
            {
                roomPos.x = 32;
            }
            room.transform.localPosition = roomPos;
        }

        foreach (GameObject background in _backgrounds)
        {
            Vector3 backgroundPos = background.transform.localPosition;
            // Backgrounds move at the same 5 units per second but never wrap.
            backgroundPos.x -= 5.0f * Time.deltaTime;
            background.transform.localPosition = backgroundPos;
        }
    }
}
