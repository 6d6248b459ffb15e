using UnityEngine;

/// <summary>
/// Every member has an empty body, so attaching this has no effect.
/// </summary>
public class CharacterButtonHandler : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {

    }

    // Update is called once per frame
    private void Update()
    {

    }

    private void clickListener()
    {

    }

    public void OnPointerDown()
    {
    }

    private void OnDestroy()
    {
    }
}
