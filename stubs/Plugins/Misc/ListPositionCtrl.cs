// Stands in for the ListPositionCtrl circular list plug-in: a plain state holder of how far the
// list's content was moved; nothing is laid out.
using UnityEngine;

public class ListPositionCtrl : MonoBehaviour
{
	/// <summary>Stand-in: the sum of the units moved by moveContentBy.</summary>
	public int contentMoved;

	public void moveContentBy(int unit) { contentMoved += unit; }
}
