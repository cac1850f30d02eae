/*
 * Fills a UI Image from empty to full at speed per second, then restarts from empty, every frame
 * without any switch.
 */
using UnityEngine;
using UnityEngine.UI;

public class loadingcolorful : MonoBehaviour
{
    RectTransform rectComponent;
    Image imageComp;
    public float speed;
    void Start()
    {
        rectComponent = GetComponent<RectTransform>();
        imageComp = rectComponent.GetComponent<Image>();
        imageComp.fillAmount = 0;
    }

    // Update is called once per frame
    void Update()
    {
        // Because fillAmount is clamped at 1, this test fails once the image is full, and the next
        // frame sets it back to 0.
        if (imageComp.fillAmount != 1)
        {
            imageComp.fillAmount += UnityEngine.Time.deltaTime * speed;
        }
        else
        {
            imageComp.fillAmount = 0;
        }
    }
}
