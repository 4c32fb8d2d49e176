/*
 * One lane of the battlefield; units in the same lane share its id.
 */
using UnityEngine;

public class LaneController : MonoBehaviour
{
	public int id;
}
