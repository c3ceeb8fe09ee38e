using UnityEngine;

/// <summary>
/// One lane of the play screen; cor is the lane's colour, given to the trails spawned in it.
/// </summary>
public class Frets : MonoBehaviour {
	public Material cor;
}
