using UnityEngine;

// An animated decoration of the map (a MapObject keeps a list of them). No animation is run by the code:
// it only marks the object.
public class MapAnimation : MonoBehaviour
{
}
