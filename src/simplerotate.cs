/*
 * Turns a UI element in fixed 72-degree clockwise steps, so it cycles through five positions.
 */
using UnityEngine;
using UnityEngine.UI;

public class simplerotate : MonoBehaviour
{
    RectTransform rectComponent;
    Image imageComp;
    public float rotateSpeed = 200f;
    float currentvalue;
    void Start()
    {
        rectComponent = GetComponent<RectTransform>();
        imageComp = rectComponent.GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        currentvalue += Time.deltaTime * rotateSpeed;
        // Casting to int drops the fraction, so the angle jumps in steps. For example, a
        // currentvalue of 2.7 becomes 2, which gives -144 degrees.
        rectComponent.transform.rotation = Quaternion.Euler(0f, 0f, -72f * (int)currentvalue);
    }
}
