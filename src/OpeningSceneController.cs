/*
 * Declares an empty MonoBehaviour with no fields, methods or behaviour.
 */
using UnityEngine;
using UnityEngine.Playables;

public class OpeningSceneController : MonoBehaviour
{


}
