/*
 * Holds a quantity and a string key, the key empty by default.
 */
using UnityEngine;

public class PickableData : MonoBehaviour
{
    public int quantity;

    public string key = string.Empty;
}
