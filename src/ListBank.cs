/*
 * Serves a fixed list of ten integers as strings through a static instance that Awake sets.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListBank : MonoBehaviour {
    public static ListBank Instance;

    private int[] contents = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };

    void Awake() {
        Instance = this;
    }

    /// <summary>
    /// Valid indexes run from 0 to 9.
    /// </summary>
    public string getListContent(int index) {
        return contents[index].ToString();
    }

    public int getListLength() {
        return contents.Length;
    }
}
