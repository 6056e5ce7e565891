/*
 * Animates a resource counter popup: showCounter fills in the current amount, the signed change
 * and the icon, then a coroutine fades the group in, slides the change label, adds it into the
 * shown total, pulses the total and fades out. b_showing stays true from the call until the
 * coroutine finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class ElementCounterAnim : MonoBehaviour
{
    [SerializeField]
    public Text value;
    public Text change_value;
    public Image icon;

    private CanvasGroup canvas_group;

    public bool b_showing = false;

    private void Awake()
    {
        // All three elements start hidden and are revealed by the animation.
        canvas_group = GetComponent<CanvasGroup>();
        value.gameObject.SetActive(false);
        change_value.gameObject.SetActive(false);
        icon.gameObject.SetActive(false);
    }

    public void showCounter(string key, int quantity, int quantity_to_add, Sprite sprite)
    {
        b_showing = true;
        value.text = quantity.ToString();
        change_value.text = quantity_to_add.ToString();
        icon.sprite = sprite;
        // Positive changes get a plus sign; negatives already carry a minus from ToString, and
        // zero shows as 0.
        if (quantity_to_add > 0) //pone signo
        {
            change_value.text = "+" + quantity_to_add.ToString();
        }
        StartCoroutine(showCounterAnimation());
    }

    IEnumerator showCounterAnimation()
    {
        //animacion progress
        canvas_group.alpha = 0f;
        LeanTween.value(this.gameObject, setAlpha, 0f, 1f, 0.3f);
        value.gameObject.SetActive(true);
        icon.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.3f);
        change_value.gameObject.SetActive(true);
        // int.Parse accepts the leading plus sign, so "+5" reads as 5; gains rise from y -35 to
        // -18 and losses fall from -18 to -35.
        if (int.Parse(change_value.text) > 0)
        {
            change_value.GetComponent<RectTransform>().localPosition = new Vector2(101f, -35f);
            LeanTween.move(change_value.GetComponent<RectTransform>(), new Vector2(101f,-18f), 0.5f);
        }
        else
        {
            change_value.GetComponent<RectTransform>().localPosition = new Vector2(101f, -18f);
            LeanTween.move(change_value.GetComponent<RectTransform>(), new Vector2(101f, -35f), 0.5f);
        }
        yield return new WaitForSeconds(0.5f);
        // The total is recomputed from the two label texts, for example 10 and -3 give 7, so both
        // labels must hold plain integers at this point.
        value.text = (int.Parse(value.text) + int.Parse(change_value.text)).ToString();
        change_value.gameObject.SetActive(false);

        // Ping-pong with a loop count of 2 grows the total to 1.2 and back once.
        LeanTween.scale(value.gameObject, new Vector3(1.2f, 1.2f, 1.2f), 0.3f).setLoopPingPong().setLoopCount(2);
        yield return new WaitForSeconds(1f);
        LeanTween.value(this.gameObject, setAlpha, 1f, 0f, 0.3f);
        yield return new WaitForSeconds(0.3f);
        value.gameObject.SetActive(false);
        icon.gameObject.SetActive(false);
        b_showing = false;
    }

    private void setAlpha(float val)
    {
        canvas_group.alpha = val;
    }
}
