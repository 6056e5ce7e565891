using UnityEngine;
using UnityEngine.UI;

public class lookAtCamera : MonoBehaviour
{
    Image border_image;

    // Use this for initialization
    void Start()
    {
        // Uses the first child's Image if any, else its own; Update requires one to exist.
        if (transform.childCount > 0)
        {
            border_image = transform.GetChild(0).GetComponent<Image>();
        }
        else
        {
            border_image = GetComponent<Image>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Turns toward the main camera only while that image is shown.
        if (border_image.enabled)
            transform.LookAt(Camera.main.transform);
    }
}
