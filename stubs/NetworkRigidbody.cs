// Stand-in for the NetworkRigidbody component of Unity's networking sample, which moves a remote
// car to the states its owner sends. This build plays offline, so no state ever arrives: the
// component is only enabled, disabled and destroyed by the car scripts.
using UnityEngine;

public class NetworkRigidbody : MonoBehaviour { }
