/*
 * Shows a floating label that follows a world object on screen, fades in over 0.3 seconds, stays
 * for 2 seconds, fades out over 0.3 seconds and then destroys itself. Start launches the fade
 * coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TimeStatusController : MonoBehaviour {

    public GameObject parent_GO;
    public CanvasGroup canvas_group;



    public Text counter_txt;
    public Vector3 offset = new Vector3(0, 0, 0);



	// Use this for initialization
	void Start () {

        StartCoroutine(destroyCoroutine());
	}
	

    void LateUpdate()
    {
        if(parent_GO != null)
        {
            // Subtracting offset moves the label from the object's screen point; a null parent_GO
            // leaves the label where it is.
            transform.position = Camera.main.WorldToScreenPoint(parent_GO.transform.position) - offset;
        }
    }

    IEnumerator destroyCoroutine()
    {
        LeanTween.value(gameObject, setAlpha, 0f, 1f, .3f);

        yield return new WaitForSeconds(0.3f);
        
        yield return new WaitForSeconds(2f);

        LeanTween.value(gameObject, setAlpha, 1f, 0f, .3f);

        yield return new WaitForSeconds(0.3f);

        Destroy(gameObject);
    }

    void setAlpha(float val)
    {
        canvas_group.alpha = val;
    }
}
