/*
 * Declares an empty class that has no fields and no methods.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStarCounter
{
    
}
