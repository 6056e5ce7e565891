/*
 * Contract for objects that react to a touch and can be burned.
 */
using UnityEngine;

public interface ITouchableObject{

    void TouchAction();

    void BurnObject();
}
