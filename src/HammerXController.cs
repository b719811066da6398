/*
 * Makes its sprite pulse by moving alpha 0.04 up or down each frame, reversing above 0.7 and below
 * -1.5, while keeping the RGB read in Start.
 */
using UnityEngine;


public class HammerXController : MonoBehaviour
{

    private Color color;
    private float alpha = -0.6f;
    private bool isUp = true;

    private void Start()
    {
        color = GetComponent<SpriteRenderer>().color;
    }

    private void Update()
    {
        if (isUp)
            alpha += 0.04f;
        else
            alpha -= 0.04f;

        if (alpha > 0.7f)
            isUp = false;
        if (alpha < -1.5f)
            isUp = true;

        color = new Color(color.r, color.g, color.b, alpha);
        GetComponent<SpriteRenderer>().color = color;
    }
}
