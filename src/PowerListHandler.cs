/*
 * Shows the buff list of a source object as a horizontal row of icons with ammo text, refreshed
 * every frame. Icons are pooled: the pool only grows, and unused icons are hidden rather than
 * destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PowerListHandler : MonoBehaviour
{
    public GameObject Source;
    public GameObject Prefab;

    private GameObject _list;
    private List<GameObject> _icons;

    // Use this for initialization
    void Start()
    {
        // Clears any Source assigned in the Inspector; the row stays idle until AddSource is
        // called.
        Source = null;
        _list = transform.Find("Text").gameObject;
        _icons = new List<GameObject>();

    }

    public void AddSource(GameObject source)
    {
        Source = source;
    }

    // Update is called once per frame
    private void Update()
    {
        if (Source != null)
        {
            UpdatePowerList();
        }
    }

    public void UpdatePowerList()
    {
        // A null BuffList list skips the whole update.
        var list = Source.GetComponent<BuffList>()._list;
        if (list == null)
            return;

        while (_icons.Count < list.Count)
        {
            var icon = Instantiate(Prefab, Vector3.zero, new Quaternion());
            icon.transform.SetParent(this.gameObject.transform);
            icon.SetScale(1f, 1f, 1f);
            _icons.Add(icon);
        }

        // Icons sit 80 units apart starting at x 0 and z 10, so the third is at x 160.
        var pos = new Vector3(0, 0, 10);
        for (var i = 0; i < list.Count; i++)
        {
            _icons[i].SetActive(true);
            _icons[i].transform.Find("Icon").gameObject.GetComponent<Image>().sprite = list[i].DisplayIcon;
            _icons[i].transform.Find("Ammo").Find("Text").gameObject.GetComponent<Text>().text = list[i].DisplayText;
            _icons[i].GetComponent<RectTransform>().anchoredPosition3D = pos;
            pos.x += 80;
        }
        // Surplus icons left over from a longer earlier list are hidden.
        for (var i = list.Count; i < _icons.Count; i++)
        {
            _icons[i].SetActive(false);
        }
    }
}
