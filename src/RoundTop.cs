/*
 * Empty MonoBehaviour that declares no fields, methods or Unity messages.
 */
using UnityEngine;

public class RoundTop : MonoBehaviour
{
    
}
