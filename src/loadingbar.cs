/*
 * Fills a UI Image from empty at speed per second and loops back to empty, but only while isActive
 * is true. Start sets isActive to false, so other code must turn it on.
 */
using UnityEngine;
using UnityEngine.UI;

public class loadingbar : MonoBehaviour
{
    RectTransform rectComponent;
    Image imageComp;
    public float speed;
    public bool isActive;

    void Start()
    {
        rectComponent = GetComponent<RectTransform>();
        imageComp = rectComponent.GetComponent<Image>();
        imageComp.fillAmount = 0;
        isActive = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (isActive)
        {
            // Unity clamps fillAmount to the range 0 to 1, so it reaches exactly 1 and the next
            // frame resets it to 0.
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
}
