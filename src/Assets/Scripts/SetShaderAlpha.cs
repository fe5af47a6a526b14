/*
 * Copies a UI Image's effective opacity into its material every frame. A CanvasGroup alpha below 1
 * takes precedence over the image color alpha. With isAutelDiv set, an HSVRangeShader material
 * receives the opacity in the w of _HSVAAdjust; otherwise an HSVShader material receives it in
 * _Alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetShaderAlpha:MonoBehaviour
{
    public bool isAutelDiv = false;
    private Image image;
    CanvasGroup canvasGroup;

    void Awake()
    {
        image = GetComponent<Image>();
        // This is the nearest CanvasGroup on this object or a parent, and it may be null.
        canvasGroup = transform.GetComponentInParent<CanvasGroup>();
    }

    void Start()
    {
    }

    void Update()
    {
        if(isAutelDiv)
        {
            // Skips the work when there is no CanvasGroup, or when the group is fully opaque and
            // the alpha offset is already 0.
            if(canvasGroup == null || (canvasGroup != null && canvasGroup.alpha == 1 && image.material.GetVector("_HSVAAdjust").w == 0))
                return;

           if(gameObject.activeSelf && image.material != null && image.material.shader == Shader.Find("Custom/HSVRangeShader"))
            {
                if(image.color.a != 1f || (canvasGroup != null && canvasGroup.alpha != 1) || image.material.GetVector("_HSVAAdjust").w != 0)
                {
                    // w is alpha minus one: alpha 0.4 gives -0.6, and full opacity gives 0.
                    image.material.SetVector("_HSVAAdjust", new Vector4(0, -1f, -0.2f, (canvasGroup != null && canvasGroup.alpha != 1) ? (-1 + canvasGroup.alpha) : (-1 + image.color.a)));
                }
            }  
        }
        else
        {
            if(image.material == null)
                return;

            if(gameObject.activeSelf && image.material != null && image.material.shader == Shader.Find("Custom/HSVShader"))
            {
                if(image.color.a != 1f || (canvasGroup != null && canvasGroup.alpha != 1) || image.material.GetFloat("_Alpha") != 1f)
                {
                    image.material.SetFloat("_Alpha", (canvasGroup != null && canvasGroup.alpha != 1) ? (canvasGroup.alpha) : image.color.a);
                }
            }   
        }
    }
}
