/*
 * A MonoBehaviour with no members, attachable to a scene object as a component.
 */
using UnityEngine;

public class PageController : MonoBehaviour {

}
