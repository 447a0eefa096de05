/*
 * Animates a floating damage number that rises, fades and then destroys its own GameObject. The
 * first Update starts a 0.5 s upward move whose completion calls CompleteHandler1. That handler
 * starts a 0.3 s tween from 0 to 1, which feeds UpdateHandler2 every frame and calls
 * CompleteHandler2 at the end to destroy the object. SetGUI switches to a shorter linear rise with
 * plain alpha fades, and it must be called before the first Update to have any effect. Without it,
 * the number also stretches in and squashes out, and it can swap to addShader.
 */
using UnityEngine;

public class DamageFont : MonoBehaviour
{
    private GameObject[] Plus = new GameObject[3];
    public Vector3 scale = Vector3.one;

    private Color topColor = Color.white;
    private Color botColor = Color.white;
    private Color outLineColor = Color.black;
    private bool isStarted;
    private bool isGUI;

    exSpriteFont spriteFont;
    Material mat;
    public Shader addShader;

    void Awake()
    {
        // Caches the exSpriteFont and its starting colours, because the non-GUI fade in
        // UpdateHandler2 works from these saved values rather than from the font's changing ones.
        this.spriteFont = this.gameObject.GetComponent<exSpriteFont>();

        this.topColor = spriteFont.topColor;
        this.botColor = spriteFont.botColor;
        this.outLineColor = spriteFont.outlineColor;

        var ren = this.GetComponent<MeshRenderer>();
        // Renderer.materials returns this renderer's own material instance, so the shader swap in
        // CompleteHandler1 affects only this number.
        mat = ren.materials[0];
    }

    void Start()
    {
    }

    public void SetGUI()
    {
        isGUI = true;
    }

    public void SetupColor(Color btm)
    {
        botColor = btm;
        spriteFont.botColor = botColor;
    }

    public void SetNumber(int num)
    {
        spriteFont.text = num.ToString();
        spriteFont.Commit();
    }

    void Update()
    {
        if (!isStarted)
        {
            isStarted = true;
            if (isGUI)
            {
                iTween.MoveTo(this.gameObject, iTween.Hash("y", this.transform.position.y + 20, "time", 0.5f, "oncomplete", "CompleteHandler1", "easeType", iTween.EaseType.linear));
            }
            else
            {
                iTween.MoveTo(this.gameObject, iTween.Hash("y", this.transform.position.y + 50, "time", 0.5f, "oncomplete", "CompleteHandler1", "easeType", iTween.EaseType.easeOutQuad));
                iTween.ScaleTo(this.gameObject, iTween.Hash("scale", this.scale, "time", 0.2f, "easeType", iTween.EaseType.easeOutQuad));
                // The number starts wide and flat (4 times the width, zero height), so the ScaleTo
                // above grows it into scale over 0.2 s.
                this.transform.localScale = new Vector3(this.scale.x * 4.0f, 0.0f, this.scale.z);
            }
        }
    }

    void CompleteHandler1()
    {
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", 0.3f, "onupdate", "UpdateHandler2", "oncomplete", "CompleteHandler2", "easetype", iTween.EaseType.linear));
        if (!isGUI)
        {
            iTween.ScaleTo(this.gameObject, iTween.Hash("scale", new Vector3(this.scale.x * 4.0f, 0.0f, this.scale.z), "time", 0.2f, "easeType", iTween.EaseType.easeInOutQuad));

            if (( addShader != null) )
            {
                mat.shader = this.addShader;
            }
        }
    }

    void UpdateHandler2(float param)
    {
        float fixP = 1.0f - param;

        if (isGUI)
        {
            // Moves a fixed 3 units per update call, so this extra rise depends on frame rate
            // rather than on time.
            this.transform.localPosition += Vector3.up * 3;

            spriteFont.topColor = new Color(spriteFont.topColor.r, spriteFont.topColor.g, spriteFont.topColor.b, fixP);
            spriteFont.outlineColor = new Color(spriteFont.outlineColor.r, spriteFont.outlineColor.g, spriteFont.outlineColor.b, fixP);
        }
        else
        {
            // Squaring makes the alpha fall faster early: param 0.5 already gives 0.25, while the
            // bottom and outline colours blend toward white.
            fixP *= fixP;
            Color btmColor = Color.Lerp(botColor, Color.white, param);
            btmColor.a = fixP;
            spriteFont.botColor = btmColor;
            spriteFont.topColor = new Color(topColor.r, topColor.g, topColor.b, fixP);

            btmColor = Color.Lerp(outLineColor, Color.white, param);
            btmColor.a = fixP;
            spriteFont.outlineColor = btmColor;
        }
    }

    void CompleteHandler2()
    {
        // dealocate
        UnityEngine.GameObject.Destroy(this.gameObject);
    }
}
