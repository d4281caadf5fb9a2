using UnityEngine;

/// <summary>
/// Sits on VRDisplayTracked beside PatternRecognition; nothing calls a member of it.
/// </summary>
public class Fast_Movement_Pattern : MonoBehaviour
{
}
