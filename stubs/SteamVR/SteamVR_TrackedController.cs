// Stand-in for the VR hand controller (a device): the start sets these from its input tokens.
using UnityEngine;

public class SteamVR_TrackedController : MonoBehaviour
{
    public bool gripped, triggerPressed, menuPressed, padPressed;
    public float pad_x;
}
