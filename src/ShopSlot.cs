/*
 * Repeats a sell or unsell action while the slot is held: after half a second the action fires,
 * then repeats at intervals shrinking by 0.1 s down to 0.1 s. Moving the pointer 5 pixels or more
 * from the press point cancels the hold.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ShopSlot : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
    public GameObject gameobject_slot;
    public ShopGUI shop_GUI;
    public bool seller = true;

    public Button button;
    bool b_pressed = false;
    float last_time = 0;
    float pause_time = 0.5f;
    Vector3 prev_mouse_pos;


    void Awake()
    {
        button = GetComponent<Button>();
    }

    public void OnDown()
    {
        // A second down event while already held is ignored, keeping the original press position
        // and timer.
        if (!b_pressed)
        {
            b_pressed = true;
            pause_time = 0.5f;
            last_time = Time.time;
            prev_mouse_pos = Input.mousePosition;
        }
    }

    public void OnUp()
    {
        b_pressed = false;
        pause_time = 0.5f;
        last_time = Time.time;
    }
    void OnDisable()
    {
        OnUp();
    }

    public void action()
    {
        if (seller)
        {
            shop_GUI.AddProductToSell(gameobject_slot);
        }
        else
        {
            shop_GUI.RemoveSellProduct(gameobject_slot);
        }
    }
    void Update()
    {
        if (b_pressed && button.interactable)
        {
            if (Time.time - last_time > pause_time)
            {
                if (Vector2.Distance(Input.mousePosition, prev_mouse_pos) < 5f)
                {
                    action();
                    pause_time = Mathf.Clamp(pause_time - 0.1f, 0.1f, 0.5f);
                    last_time = Time.time;
                }
                else
                {
                    b_pressed = false;
                }
            }

        }
        else
        {
            // Runs every frame while not held or not interactable, so making the button
            // non-interactable mid-hold stops the repeats and resets the delay.
            OnUp();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        OnDown();
    }


    public void OnPointerUp(PointerEventData eventData)
    {
        OnUp();
    }
}
